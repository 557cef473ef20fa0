/*
 * Drives the Title, Assembly and Score screens with clicks, presses, typed text and axis values.
 * It reads back their texts, colours, saved preferences and which screen is up. PlayerPrefs is
 * cleared and seeded before a ranking is read, so each run starts from known scores. Play.Part and
 * Play.Row step the Assembly selection one part or one row, and a negative argument steps
 * backward.
 */
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The Title, Assembly and Score screens.</summary>
public class ScreenTests
{
    [Fact]
    public void TitleShowsTheRankingOfADifficultyAndOpensAssembly()
    {
        Play.Start();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("NORMAL1", 5000);
        PlayerPrefs.SetString("NameNORMAL1", "Ace/Jinrai");
        // Only NORMAL1 has a saved entry, so rank 2 falls back to a default of 1000 with a default
        // name.
        Play.Run("click RankDif 2");
        Assert.Equal("5000", Play.Text("Canvas/Score1"));
        Assert.Equal("Ace/Jinrai", Play.Text("Canvas/Name1"));
        Assert.Equal("1000", Play.Text("Canvas/Score2"));
        Assert.Equal("試験者１号/試験機【迅雷】", Play.Text("Canvas/Name2"));
        Assert.Equal("◁　Difficulty : NORMAL　▷", Play.Text("Canvas/Difficulty"));

        Play.Run("click ChangeSelect 2");
        Assert.Null(Shell.Find("Canvas/Cursor0"));
        Assert.NotNull(Shell.Find("Canvas/Cursor2"));

        // GoAssemble 3 records difficulty 3, and the Assembly screen appears after a frame.
        Play.Run("click GoAssemble 3", "frames 1");
        Assert.Equal(3, Title.Difficulty);
        Assert.NotNull(Shell.Find("Assemble"));
    }

    [Fact]
    public void AssemblyBuildsTheRobotFromPartsColoursAndNames()
    {
        Play.Start();
        Play.Run("click GoAssemble 1", "frames 1");
        Play.Part();
        Assert.Equal("弐号大型拳銃", Play.Text("Canvas/Buttons/Row0/Part"));
        Assert.Contains("単発威力：180", Play.Text("Canvas/Setumei/Stats"));
        Assert.StartsWith("携行性と単発威力を重視したセミオート式大口径拳銃。弾数", Play.Text("Canvas/Setumei/Description"));

        Play.Row();
        Play.Row();
        Play.Part();
        Play.Part();
        Assert.Equal("標準二脚Ⅰ型", Play.Text("Canvas/Buttons/Row2/Part"));
        Assert.Contains("耐久力：1800", Play.Text("Canvas/Setumei/Stats"));
        // Only the model of the chosen legs, here legs 1, is built.
        Assert.Null(Shell.Find("Legs/Leg0"));
        Assert.NotNull(Shell.Find("Legs/Leg1"));

        Play.Row();
        Play.Row();
        Play.Run("press 1pBoost", "press 1pJump");
        Assert.Equal(new Color(0, 0.2f, 0, 1), Shell.Find("Canvas/Color1").GetComponent<Image>().color);
        // After Boost and Jump, colour 1 stands at 0.2 green and colour 2 at 0.2 red.
        Assert.Equal(new Color(0.2f, 0, 0, 1), Shell.Find("Canvas/Color2").GetComponent<Image>().color);

        Play.Row();
        // Five Row steps from row 0 reach the pilot name field, row 5. Row 6 takes the robot name
        // and row 7 submits.
        Assert.Equal("PilotName", EventSystem.current.currentSelectedGameObject.name);
        Play.Run("type Ace");
        Play.Row();
        Play.Run("type Jinrai");
        Play.Row();
        Play.Run("press Submit", "frames 1");
        // The two typed names are joined with a slash.
        Assert.Equal("Ace/Jinrai", Assemble.Names);
        // ID holds one choice per row for the first six rows, with rows 0 and 2 at the 1 and 2
        // stepped to above.
        Assert.Equal(new[] { 1, 0, 2, 0, 2, 1 }, Assemble.ID);
        Assert.NotNull(Shell.Find("HUD"));
    }

    [Fact]
    public void RowsAndPartsWrapAtBothEndsAndAHeldStickMovesOnce()
    {
        Play.Start();
        Play.Run("click GoAssemble 1", "frames 1");
        // Stepping back from the first part wraps to the last, and stepping forward again wraps to
        // the first.
        Play.Part(-1);
        Assert.Equal("弐号自動小銃", Play.Text("Canvas/Buttons/Row0/Part"));
        Play.Part();
        Assert.Equal("壱号大型拳銃", Play.Text("Canvas/Buttons/Row0/Part"));

        // Stepping back from row 0 wraps to row 7, where Submit leaves Assembly.
        Play.Row(-1);
        Play.Run("press Submit", "frames 1");
        Assert.Null(Shell.Find("Assemble"));

        Play.Start();
        // A stick held at 1 for five frames, then eased to 0.5, moves the selection only once, to
        // row 1.
        Play.Run("click GoAssemble 1", "frames 1", "axis Vertical 1", "frames 5", "axis Vertical 0.5", "frames 1", "axis Vertical 0");
        // The selected row is dark and the others white, both at 0.8 alpha.
        Assert.Equal(new Color(0, 0, 0, 0.8f), Shell.Find("Canvas/Buttons/Row1").GetComponent<Image>().color);
        Assert.Equal(new Color(1, 1, 1, 0.8f), Shell.Find("Canvas/Buttons/Row2").GetComponent<Image>().color);
        Play.Row();
        Play.Row();
        Play.Row();
        Play.Row();
        Play.Row();
        Play.Row();
        Play.Row();
        // Seven more steps from row 1 come back to row 0, so there are eight rows.
        Assert.Equal(new Color(0, 0, 0, 0.8f), Shell.Find("Canvas/Buttons/Row0").GetComponent<Image>().color);
    }

    [Fact]
    public void ScoreRanksTheRunAndGoesBackToTitle()
    {
        Play.Start();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("NORMAL1", 9000);
        PlayerPrefs.SetInt("NORMAL2", 5999);
        PlayerPrefs.SetString("NameNORMAL2", "Old/One");
        Play.Stage(2);
        Play.Run("scene Score");
        Play.Seconds(1.5f);
        Assert.NotNull(Shell.Find("Canvas/Failure"));
        Assert.Null(Shell.Find("Canvas/Clear"));
        Assert.Equal("0/11", Play.Text("Canvas/Defeated"));
        Assert.Equal("100%", Play.Text("Canvas/HitRate"));
        Assert.Equal("4000", Play.Text("Canvas/HitRateScore"));
        Assert.Equal("14:59/ 15:00", Play.Text("Canvas/Time"));
        Assert.Equal("5999", Play.Text("Canvas/Score"));

        // A tie places the new entry above the old one, and the lower ones move down.
        Assert.Equal(9000, PlayerPrefs.GetInt("NORMAL1"));
        Assert.Equal(5999, PlayerPrefs.GetInt("NORMAL2"));
        // This run's names were never typed, so the new entry is saved as a lone slash.
        Assert.Equal("/", PlayerPrefs.GetString("NameNORMAL2", ""));
        Assert.Equal(5999, PlayerPrefs.GetInt("NORMAL3"));
        Assert.Equal("Old/One", PlayerPrefs.GetString("NameNORMAL3", ""));
        // The default 1000 that stood at rank 3 moves down to rank 4.
        Assert.Equal(1000, PlayerPrefs.GetInt("NORMAL4"));

        // Save writes the score under the difficulty's name alone.
        Play.Run("click Save 5999");
        Assert.Equal(5999, PlayerPrefs.GetInt("NORMAL"));
        Play.Run("press Submit", "frames 1");
        // Submit returns to Title after a frame.
        Assert.NotNull(Shell.Find("Title"));
    }
}
