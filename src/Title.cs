/*
 * Drives the title screen: buttons move a cursor between entries, pick a difficulty and load the
 * Assembly scene, and switch the high-score table between difficulties. Difficulty is a static
 * field, so the value set here remains after the scene change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class Title : MonoBehaviour
{
    public static int Difficulty;
    private int select;

    [SerializeField]
    private GameObject[] CursorImage;

    [SerializeField]
    private Text[] Score;
    [SerializeField]
    private Text[] Name;

    [SerializeField]
    private Text Dif;

    // Start is called before the first frame update
    void Start()
    {
        select = 0;
        Difficulty = 1;
        Debug.Log(PlayerPrefs.GetInt("HARD" + 1).ToString());
    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log(Difficulty);
    }

    public void GoAssemble(int i)
    {
        Difficulty = i;
        SceneManager.LoadScene("Assembly");
    }
    public void ChangeSelect(int i)
    {
        // The old cursor is hidden before select changes, so only the chosen entry shows a cursor.
        CursorImage[select].SetActive(false);
        select = i;
        CursorImage[select].SetActive(true);
    }
    public void RankDif(int i)
    {
        Difficulty = i;
        SetRank();
         // EASY has no left arrow and HARD has no right arrow, marking the ends of the range 1 to
         // 3.
         switch (Difficulty)
        {
            case 1:
                Dif.text = "  Difficulty : EASY　▷";
                break;
            case 2:
                Dif.text = "◁　Difficulty : NORMAL　▷";
                break;
            case 3:
                Dif.text = "◁　Difficulty : HARD  ";
                break;
        }
    }
    public void SetRank()
    {
        string str = "";
        switch (Difficulty)
        {
            case 1:
                str = "EASY";
                break;
            case 2:
                str = "NORMAL";
                break;
            case 3:
                str = "HARD";
                break;
        }
        for (int i =0;i< 5; i++)
        {
            // Keys are the difficulty name plus the rank 1 to 5, such as HARD3 for the score and
            // NameHARD3 for its name; a missing score reads as 1000.
            Score[i].text = PlayerPrefs.GetInt(str + (i + 1), 1000).ToString();
            Name[i].text = PlayerPrefs.GetString("Name"+ str + (i + 1), "試験者１号/試験機【迅雷】");
        }
        
    }
}
