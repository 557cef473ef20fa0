/*
 * Drives an assembly menu of eight rows under Buttons. The vertical stick moves the highlighted
 * row, and the horizontal stick cycles the part in rows 0–3. Rows 4–7 handle two colour buttons,
 * two name fields, and Submit, which loads "Stage1". The choices live in static ID and Names, so
 * they outlast the scene change. ChangeParts hides the old model, wraps the index against Parts,
 * refreshes the description panel through SetumeiReset, and then shows the new model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Assemble : MonoBehaviour
{
    [SerializeField] GameObject[] Legs;
    [SerializeField] GameObject[] LWeapons;
    [SerializeField] GameObject[] RWeapons;
    [SerializeField] LegsData[] Legdata;
    [SerializeField] Weapon0[] Weapondata;
    [SerializeField] Armor[] Armordata;
    [SerializeField] Transform Buttons;
    [SerializeField] Transform SetumeiP;
    [SerializeField] Slider[] Parameter;
    int Nowcolumn;
    [SerializeField] Material[] materials;
    [SerializeField] Image[] Matimage;
    [SerializeField] InputField[] Name;
    /// <summary>
    /// Palette of eight colours that ChangeColor cycles through.
    /// </summary>
    Color[] Colors = {new Color(0, 0, 0, 1),new Color(0.2f,0,0, 1), new Color(0, 0.2f, 0, 1), new Color(0, 0, 0.2f, 1) ,
        new Color(0.2f, 0.2f, 0, 1), new Color(0.2f, 0, 0.2f, 1), new Color(0, 0.2f, 0.2f, 1), new Color(0.8f, 0.8f, 0.8f,1) };
    /// <summary>
    /// Indices 0 and 1 are the right and left weapon, 2 is the legs, 3 is the armor, and 4 and 5
    /// are the colour indices for materials 0 and 1.
    /// </summary>
    public static int[] ID;
    public static string Names;

    /// <summary>
    /// Highest allowed index for rows 0–3, taken from the description counts: 6 for each weapon
    /// row, 9 for legs and 2 for armor.
    /// </summary>
    int[] Parts;
    /// <summary>
    /// Maps a part index to a model index, so several parts share one model. Entry 0 (ten items) is
    /// for legs: legs part 3 shows Legs[1]. Entry 1 is for weapons: weapon part 5 shows model 3.
    /// </summary>
    List<int[]> ModelID;
    List<string[]> Setumei;
    Text[] SetumeiT;
    /// <summary>
    /// Edge latches that allow one row move (AxisH) or one part change (AxisV) per push past 0.9. A
    /// latch is rearmed only when the stick falls back inside that threshold on its dominant axis.
    /// </summary>
    bool AxisH, AxisV;
    // Start is called before the first frame update
    void Start()
    {
        AxisH = true;
        AxisV = true; 
        ModelID = new List<int[]>();
        ModelID.Add(new int[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 });
        ModelID.Add(new int[] { 0, 0, 1, 1, 2, 3, 3 });
        SetumeiT = SetumeiP.GetComponentsInChildren<Text>();
        AddSetumei();
        Nowcolumn = 0;
        // Must follow AddSetumei, because the bounds are read from the description arrays.
        Parts = new int[] { Setumei[0].Length - 1, Setumei[0].Length - 1, Setumei[1].Length - 1, Setumei[2].Length - 1 };
        // ChangeColor increments before it applies a colour, so the calls below turn ID[4] from 0
        // into 1 and ID[5] from 7 into 8, which wraps to 0.
        ID = new int[] { 0, 0, 0, 0, 0, 7 };
        Names = "";
        SetumeiReset();
        ChangeColor(0);
        ChangeColor(1);
        
    }
    void AddSetumei()
    {
        Setumei = new List<string[]>();
        Setumei.Add(new string[]{"携行性と単発威力を重視したセミオート式大口径拳銃。反動も少なく使い勝手の良い兵装。", "携行性と単発威力を重視したセミオート式大口径拳銃。弾数と反動を犠牲にして威力を向上させた。", 
            "壱号大型拳銃をベースに開発されたマシンピストル。有効射程と装弾数を犠牲に火力に特化した兵装。", "壱号短機関銃を発展させたマシンピストルの試作型。さらなる火力を得たが反動は劣悪で評判は良くない。",
            "壱号大型拳銃をベースに開発された散弾銃。短機関銃より高い瞬間火力を持つが反動や有効射程も悪化している。","専用に開発された自動小銃。程よい威力と連射性から扱いやすいとされ標準兵装として開発が進められている。",
        "専用に開発された自動小銃。連射力とに威力を向上させたが、反動と弾の消費も激しくなった。"});
        Setumei.Add(new string[] {"良好な機動性を確保できるが、他の性能は全般的にやや低めになっている", "Ⅰ型よりさらに高い機動性を誇るが、耐久性を初めとした他の性能もさらに低下した。熟練兵向けに調整された脚部",
            "機動性より耐久性と積載量に重点を置いた脚部パーツ。新兵向けの標準装備として開発された。", "Ⅰ型よりさらに耐久性を増強させた脚部。反面機動性などは低下したが新兵からの評判は良い。",
            "高い跳躍機動性を持つ脚部パーツ。積載量と耐久性はやや低い。","Ⅰ型を軽量化させ機動力を強化した脚部。反面安定性と耐久力はさらに低下したため被弾には注意が必要。",
        "機動性は低いが二脚にはない積載量と耐久性を誇る。多少の被弾をものともせぬため初心者からも評判は良い。",
        "Ⅰ型より装甲を強化したため随一の耐久性・積載量・安定性を持つ。反面機動性は最低であり注意が必要とされる。",
        "やや特殊な特性を持つものの高い地上機動性と積載量を持つ脚部。意外と使いやすいと評判。",
        "Ⅰ型の地上機動性をさらに強化した脚部。引き換えに耐久力と積載量が少し悪化した。"});
        Setumei.Add(new string[] { "標準的な装甲。基本的にはこの装甲をベースとした調整がされている。", "材料を変更しさらに積層化したことで重量と引き換えに耐久性が向上した。",
           "材料を変更し一部をハニカム化することで軽量化に成功したが耐久性は低下した。"});
    }

    /// <summary>
    /// Always steps forward by one and wraps to 0 past the last palette entry. It then colours both
    /// the material and its preview image with the new entry.
    /// </summary>
    void ChangeColor(int Mat)
    {
        ID[Mat+4]++;
        if(ID[Mat+4] < 0)
        {
            ID[Mat+4] = Colors.Length-1;
        }
        if(ID[Mat + 4] >= Colors.Length)
        {
            ID[Mat+4] = 0;
        }
        materials[Mat].color = Colors[ID[Mat + 4]];
        Matimage[Mat].color = Colors[ID[Mat + 4]];
    }
    /// <summary>
    /// Joins the two name fields with "/" into the static Names, which ScoreManager stores next to
    /// a ranking entry.
    /// </summary>
    void GoStage()
    {
        Names = Name[0].text + "/" + Name[1].text;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Stage1");
    }
    // Update is called once per frame
    void Update()
    {
        switch (Nowcolumn)
        {
            case 4:
                if (Input.GetButtonDown("1pBoost"))
                {
                    ChangeColor(0);
                }
                if (Input.GetButtonDown("1pJump"))
                {
                    ChangeColor(1);
                }
                break;
            case 5:
                // Keeps focus on the first name field while its row is highlighted, so typed text
                // goes into it.
                if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != Name[0].gameObject)
                {
                    Name[0].Select();
                }
                
                break;
            case 6:
                if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != Name[1].gameObject)
                {
                    Name[1].Select();
                }
                break;
            case 7:
                if (Input.GetButtonDown("Submit"))
                {
                    GoStage();
                }
                break;
        }
        
        // Only the dominant axis acts in a frame. For example, vertical 0.95 with horizontal 0.3
        // moves down one row and changes no part. Positive vertical input moves to the next row
        // index.
        if (Mathf.Abs(Input.GetAxis("Vertical")) > Mathf.Abs(Input.GetAxis("Horizontal")))
        {
            if(Input.GetAxis("Vertical") > 0.9)
            {
                if (AxisH)
                {
                    MoveColumn(1);
                    AxisH = false;
                }
            }
            else if (Input.GetAxis("Vertical") < -0.9)
            {
                if (AxisH)
                {
                    MoveColumn(-1);
                    AxisH = false;
                }
            }
            else
            {
                AxisH = true;
            }
        }
        else
        {
            if (Input.GetAxis("Horizontal") > 0.9)
            {
                if (AxisV)
                {
                    ChangeParts(1);
                    AxisV = false;
                }
            }
            else if (Input.GetAxis("Horizontal") < -0.9)
            {
                if (AxisV)
                {
                    ChangeParts(-1);
                    AxisV = false;
                }
            }
            else
            {
                AxisV = true;
            }

        }
    }
    /// <summary>
    /// Restores the old row to white with dark text and wraps the new index within 0–7 (row 7 plus
    /// 1 gives 0). It then inverts the colours of the new row and refreshes the panel. Buttons
    /// needs at least eight children.
    /// </summary>
    void MoveColumn(int num)
    {
        
        Buttons.GetChild(Nowcolumn).GetComponent<Image>().color = new Color(1, 1, 1, 0.8f);
        foreach (Text txt in Buttons.GetChild(Nowcolumn).GetComponentsInChildren<Text>())
        {
            txt.color = new Color(0, 0, 0, 0.8f);
        }
        if (0 > Nowcolumn + num)
        {
            Nowcolumn = 7;
        }else if(Nowcolumn + num > 7)
        {
            Nowcolumn = 0;
        }
        else
        {
            Nowcolumn += num;
        }
        Buttons.GetChild(Nowcolumn).GetComponent<Image>().color = new Color(0, 0, 0, 0.8f);
        foreach (Text txt in Buttons.GetChild(Nowcolumn).GetComponentsInChildren<Text>())
        {
            txt.color = new Color(1, 1, 1, 0.8f);
        }
        SetumeiReset();
    }
    /// <summary>
    /// Fills SetumeiT[0] with the name, [1] with the description and [2] with the stats, and also
    /// writes the part name into the row button's second child. Rows 4–7 leave the panel as it was.
    /// </summary>
    void SetumeiReset()
    {
        switch(Nowcolumn)
        {
            case 0:
            case 1:
                SetumeiT[0].text = Weapondata[ID[Nowcolumn]].Name;
                SetumeiT[2].text = ("単発威力：" + Weapondata[ID[Nowcolumn]].Damage + "\r\n発射速度：" + Weapondata[ID[Nowcolumn]].cycle.ToString("F0")
                    + "\r\n有効射程：" + Weapondata[ID[Nowcolumn]].range + "\r\n装弾数：" + Weapondata[ID[Nowcolumn]].Magagine 
                    + "\r\n装填時間：" + Weapondata[ID[Nowcolumn]].Relord + "\r\n重量：" + Weapondata[ID[Nowcolumn]].Weight);
                SetumeiT[1].text = Setumei[0][ID[Nowcolumn]];
                Buttons.GetChild(Nowcolumn).GetChild(1).GetComponent<Text>().text = Weapondata[ID[Nowcolumn]].Name; break;
            case 2:
                SetumeiT[0].text = Legdata[ID[Nowcolumn]].Name;
                // Mobility is the sum of the air speed, ground speed and jump values divided by
                // three, printed without decimals.
                SetumeiT[2].text = ("耐久力：" + Legdata[ID[Nowcolumn]].HP + "\r\n防御力：" + Legdata[ID[Nowcolumn]].Defence + "\r\n安定性："
                    + Legdata[ID[Nowcolumn]].Balnance + "\r\n機動性：" + ((Legdata[ID[Nowcolumn]].ASpeed + Legdata[ID[Nowcolumn]].GSpeed + Legdata[ID[Nowcolumn]].Jump) / 3).ToString("F0") +
                    "\r\n積載量：" + Legdata[ID[Nowcolumn]].Cap + "\r\n重量：" + Legdata[ID[Nowcolumn]].Weight);
                SetumeiT[1].text = Setumei[1][ID[Nowcolumn]];
                Buttons.GetChild(Nowcolumn).GetChild(1).GetComponent<Text>().text = Legdata[ID[Nowcolumn]].Name;
                break;                                                                
            case 3:                                                                   
                SetumeiT[0].text = Armordata[ID[Nowcolumn]].Name;                     
                // Multipliers are printed as percentages, so an xHP of 1.2 shows as "120％". The
                // dash lines pad this panel to six lines like the other rows.
                SetumeiT[2].text = ("耐久補正倍率：" + (100 * Armordata[ID[Nowcolumn]].xHP).ToString("F0") + "％\r\n防御補正倍率：" + (100 * Armordata[ID[Nowcolumn]].xDif).ToString("F0")+ "％\r\n重量補正倍率：" + (100 * Armordata[ID[Nowcolumn]].xWeight).ToString("F0") + "％\r\n-----\r\n-----\r\n-----");
                SetumeiT[1].text = Setumei[2][ID[Nowcolumn]];
                Buttons.GetChild(Nowcolumn).GetChild(1).GetComponent<Text>().text = Armordata[ID[Nowcolumn]].Name;
                break;                                                               
            case 4:break;
            case 5:break;
            case 6:break;
            case 7:break;
        }
    }
    /// <summary>
    /// Rows 4 and above return at once with nothing changed. The armor row cycles its index but has
    /// no model to toggle. For example, legs index 9 plus 1 wraps to 0, and weapon index 0 minus 1
    /// wraps to 6.
    /// </summary>
    void ChangeParts(int num)
    {
        switch (Nowcolumn)
        {
            case 0: RWeapons[ModelID[1][ID[Nowcolumn]]].SetActive(false); break;
            case 1: LWeapons[ModelID[1][ID[Nowcolumn]]].SetActive(false); break;
            case 2: Legs[ModelID[0][ID[Nowcolumn]]].SetActive(false); break;
            case 3: break;
            default: return;
        }
        if (0 > ID[Nowcolumn] + num)
        {
            ID[Nowcolumn] = Parts[Nowcolumn];
        }
        else if (ID[Nowcolumn] + num > Parts[Nowcolumn])
        {
            ID[Nowcolumn] = 0;
        }
        else
        {
            ID[Nowcolumn] += num;
        }
        if (Nowcolumn < 5)
        {
            SetumeiReset();
        }
        // Shows the model for the updated index, so exactly one model per row stays active.
        switch (Nowcolumn)
        {
            case 0: RWeapons[ModelID[1][ID[Nowcolumn]]].SetActive(true); break;
            case 1: LWeapons[ModelID[1][ID[Nowcolumn]]].SetActive(true); break;
            case 2: Legs[ModelID[0][ID[Nowcolumn]]].SetActive(true); break;
            case 3: break;
        }
    }
}
