using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScoreManager : MonoBehaviour
{
    public static int defeatedEnemy;

    public static float hitRate;

    public static float timer;

    public static int score;

    public Text defeatedText;
    public Text defeatedScore;
    public Text hitRateText;
    public Text hitrateScore;
    public Text timeText;
    public Text timeScore;
    public Text scoreText;

    bool isClear;
    [SerializeField]
    GameObject[] GameText;
    string key = "key";
    int[] rate = { 1, 2, 3 };
    int MaxEnemy;
    bool save;
    // Start is called before the first frame update
    void Start()
    {
        save = false;
        score = 0;
        switch (Title.Difficulty)
        {
            case 1:
                key = "EASY";
                MaxEnemy = 6;
                break;
            case 2:
                key = "NORMAL";
                MaxEnemy = 11;
                break;
            case 3:
                key = "HARD";
                MaxEnemy = 21;
                break;
        }
        // A clear needs the full kill target and time remaining.
        if (defeatedEnemy < MaxEnemy || timer <= 0)
        {
            isClear = false;
        }
        else
        {
            isClear = true;
        }
        if (isClear)
        {
            GameText[0].SetActive(true);
        }
        else
        {
            GameText[1].SetActive(true);
        }
        // Multiplying before the integer division keeps precision: 5 of 11 kills gives 20000 / 11
        // = 1818. On NORMAL, 11 kills, a hitRate of 0.25 and 450 seconds left give 4000 + 3000 +
        // 1000 = 8000.
        score += 4000 * defeatedEnemy / MaxEnemy;
        score += (int)(4000 * (1 - hitRate));
        Debug.Log(score);
        score += (int)(2000 * timer / 900);
        StartCoroutine(SetScore());
    }
    public void Init()
    {
        defeatedEnemy = 0;
        hitRate = 0;
        timer = 0;
        score = 0;
    }
    IEnumerator SetScore()
    {
        RankCheck(key);
        yield return new WaitForSeconds(0.2f);
        defeatedText.text = defeatedEnemy + "/" + MaxEnemy;
        yield return new WaitForSeconds(0.2f);
        defeatedScore.text = (4000 * defeatedEnemy / MaxEnemy).ToString();
        yield return new WaitForSeconds(0.2f);
        hitRateText.text = ((1 - hitRate) * 100).ToString("0") + "%";
        yield return new WaitForSeconds(0.2f);
        hitrateScore.text = (4000 * (1 - hitRate)).ToString("0");
        yield return new WaitForSeconds(0.2f);
        timeText.text = (int)(timer / 60) + ":" + (int)(timer % 60) + "/ 15:00";
        yield return new WaitForSeconds(0.2f);
        timeScore.text = (2000 * timer / 900).ToString("0");
        yield return new WaitForSeconds(0.2f);
        scoreText.text = score.ToString();
        save = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (save && Input.GetButtonDown("Submit"))
        {
            Init();
            SceneManager.LoadScene(0);
        }
    }
    public void Save(int _score)
    {
        PlayerPrefs.SetInt(key, _score);
        PlayerPrefs.Save();
        Init();
    }
    /// <summary>
    /// Walks ranks 1–5 and stops at the first stored score not above the current one. RankSet
    /// pushes the lower ranks down, and this score is written there with Assemble.Names. Unset keys
    /// read as 0, so the first result in an empty table lands at rank 1.
    /// </summary>
    int RankCheck(string Dif)
    {
        for (int i = 0; i < 5; i++)
        {
            if (PlayerPrefs.GetInt(key + (i+1)) <= score)
            {
                Debug.Log(score + "Roaded" + i);
                RankSet(i + 1);
                PlayerPrefs.SetInt(key + (i + 1), score);
                PlayerPrefs.SetString("Name" + key + (i + 1), Assemble.Names);
                break;

            }
        }
        return 0;
    }
    /// <summary>
    /// Copies rank i-1 into rank i from the bottom upward, so each entry moves before it is
    /// overwritten. Missing entries fall back to 1000 and a fixed name.
    /// </summary>
    void RankSet(int n)
    {
        for (int i = 5; i >= n; i--)
        {
            PlayerPrefs.SetInt(key + i, PlayerPrefs.GetInt(key + (i - 1), 1000));
            PlayerPrefs.SetString("Name" + key + i, PlayerPrefs.GetString("Name" + key + (i - 1), "ぼく"));
        }
    }
}
