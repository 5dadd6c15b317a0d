// The game's jobs, played through the host's scenes and the stand-in frame loop as a player plays them.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every one: prefs go to a
    /// temporary file and are cleared in memory, the seed repeats every Random result, and Start
    /// reloads the menu over the last test's scene.
    /// </summary>
    public GameTests()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "jump-game-tests.txt"));
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        Host.quit = false;
        Host.Start();
    }

    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Sees only active objects, so Shown is false for anything hidden as well as absent.
    /// </summary>
    static GameObject Find(string name) => Object.FindObjectsOfType<GameObject>().FirstOrDefault(o => o.name == name);
    static bool Shown(params string[] names) => names.All(n => Find(n) != null);
    static string Text(string name) => Find(name).GetComponent<Text>().text;
    static Transform Player => Object.FindObjectsOfType<Rigidbody>().FirstOrDefault()?.transform;
    /// <summary>
    /// The newest active platform, since objects keep creation order: the one the player jumps to
    /// next.
    /// </summary>
    static Transform Next => Object.FindObjectsOfType<BoxCollider>().Last(b => b.CompareTag("Stage")).transform;
    /// <summary>
    /// Order follows the buttons, not the scenes: level2 opens the Level3 scene.
    /// </summary>
    static bool[] Unlocked => new[] { "level1", "level2", "level3" }.Select(n => Find(n).GetComponent<Button>().interactable).ToArray();

    static void Saved(int score, int index)
    {
        PlayerPrefs.SetInt("Score", score);
        PlayerPrefs.SetInt("LevelIndex", index);
    }

    /// <summary>
    /// The load happens at the end of the first frame; the remaining 49 frames let Awake, Start and
    /// the first Updates run.
    /// </summary>
    static void Open(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Run(0.5f);
    }

    static void Click(string name) => Host.Do("click " + name);
    static void Jump(float seconds) => Host.Do("jump " + seconds.ToString(CultureInfo.InvariantCulture));

    // A jump covers about four times the hold, counted from the player's centre to the landing point's.
    static void JumpTo(Vector3 target) => Jump(Vector3.Distance(Player.position, target) / 4f);

    // A point on the next platform's line from the player, this far past its centre.
    static Vector3 PastNext(float offset)
    {
        // The height difference is dropped so the offset runs flat; example: Next at (1.6, 0, 0)
        // and the player at the origin give (1.78, 0, 0) for 0.18.
        var d = Next.position - Player.position;
        d.y = 0;
        return Next.position + d.normalized * offset;
    }

    [Fact]
    public void NewGameClearsTheSaveAndHidesTheOverlay()
    {
        Saved(5, 1);
        Click("newGame");
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("LevelIndex")));
        Assert.False(Shown("image") || Shown("continueGame") || Shown("newGame"));
        Assert.Equal("Menu", Scene);
    }

    [Theory]
    [InlineData(1, "Level1")]
    [InlineData(2, "Level3")]
    [InlineData(3, "Level2")]
    public void ContinueOpensTheSavedLevelWithItsScore(int index, string scene)
    {
        Saved(3, index);
        Click("continueGame");
        Assert.Equal((scene, "得分：3/100"), (Scene, Text("ScoreText")));
    }

    [Fact]
    public void ContinueWithoutASaveShowsTips()
    {
        Click("continueGame");
        Assert.Equal("Menu", Scene);
        Assert.True(Shown("Tips"));
    }

    [Theory]
    [InlineData("Menu", "start", "Menu1")]
    [InlineData("Menu1", "level1", "Level1")]
    [InlineData("Menu1", "level2", "Level3")]
    [InlineData("Menu1", "level3", "Level2")]
    [InlineData("Menu1", "back", "Menu")]
    [InlineData("Level1", "SaveBack", "Menu")]
    [InlineData("Level1", "Back", "Menu1")]
    [InlineData("Level3", "Back2", "Menu1")]
    [InlineData("Level1", "NextButton", "Level3")]
    [InlineData("Level3", "NextButton", "Level2")]
    [InlineData("Level2", "RestartButton2", "Level2")]
    public void EveryLoadButtonOpensItsScene(string from, string button, string to)
    {
        // With 2 stored, all three level buttons are open, so the level2 and level3 cases can
        // click.
        PlayerPrefs.SetInt("unlockedLevel", 2);
        Open(from);
        // A level's buttons that show later are pressed through the fields that they fill.
        var script = Player?.GetComponent<MonoBehaviour>();
        (Find(button)?.GetComponent<Button>() ?? (Button)script.GetType().GetField(button).GetValue(script)).onClick.Invoke();
        // One frame applies the pending load that the button's LoadScene recorded.
        Engine.Frame();
        Assert.Equal(to, Scene);
    }

    [Theory]
    [InlineData(0, false, false)]
    [InlineData(1, true, false)]
    [InlineData(2, true, true)]
    public void LevelSelectOpensTheStoredLevels(int stored, bool second, bool third)
    {
        PlayerPrefs.SetInt("unlockedLevel", stored);
        Open("Menu1");
        // Level1 is always open; 1 stored opens the second button, 2 the third as well.
        Assert.Equal(new[] { true, second, third }, Unlocked);
    }

    [Fact]
    public void Level1JumpScoresSpawnsTheNextPlatformAndMovesTheCamera()
    {
        Open("Level1");
        var camera = Camera.main.transform.position - Player.position;
        var landed = Next;
        JumpTo(landed.position);
        Engine.Run(0.5f);
        Assert.Equal("得分：2/100", Text("ScoreText"));
        Assert.NotEqual(landed, Next);
        Assert.InRange(Vector3.Distance(landed.position, Next.position), 1.2f, 2f);
        Assert.InRange(Vector3.Distance(camera, Camera.main.transform.position - Player.position), 0, 0.001f);
    }

    [Fact]
    public void CentreHitsDoubleAndAnOffCentreLandingResets()
    {
        Open("Level1");
        // Select is lazy: the four jumps run only when Assert.Equal enumerates scores, in order,
        // and enumerating again would jump again. Centre landings give +2 then +4, the off-centre
        // one +1, the next centre +2: 2, 6, 7, 9.
        var scores = new[] { 0f, 0f, 0.18f, 0f }.Select(offset =>
        {
            JumpTo(PastNext(offset));
            return Text("ScoreText");
        });
        Assert.Equal(new[] { "得分：2/100", "得分：6/100", "得分：7/100", "得分：9/100" }, scores);
    }

    [Fact]
    public void LandingBackOnTheSamePlatformScoresNothing()
    {
        Open("Level1");
        var next = Next;
        // By the four-times rule 0.05 s covers about 0.2, so the player lands back on its own
        // 1-wide platform and no new platform appears.
        Jump(0.05f);
        Assert.Equal(("得分：0/100", next), (Text("ScoreText"), Next));
        JumpTo(Next.position);
        Assert.Equal("得分：2/100", Text("ScoreText"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AMissOnTheGroundOrAnEdgeEndsTheGameAndClearsTheSave(bool edge)
    {
        Saved(5, 1);
        Open("Level1");
        // Edge case: the point lies 0.1 past the far edge along x, yet the 0.3-wide player still
        // overlaps the platform by 0.05 and rests on it; the other case lands 1.5 past the centre,
        // on the ground.
        JumpTo(edge ? PastNext(Next.lossyScale.x / 2 + 0.1f) : PastNext(1.5f));
        Assert.True(Shown("GameOver", "RestartButton", "Back", "FinalScore"));
        Assert.False(Shown("returnButton"));
        // The final score is the saved 5, loaded at the start of the level.
        Assert.Equal("最终得分：5", Text("FinalScore"));
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("LevelIndex")));
        Click("RestartButton");
        Assert.Equal(("Level1", "得分：0/100", false), (Scene, Text("ScoreText"), Shown("GameOver")));
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(2, 2)]
    public void ClearingLevel1AtTenRaisesTheUnlockOnly(int stored, int after)
    {
        PlayerPrefs.SetInt("unlockedLevel", stored);
        // The saved 9 plus 2 for a centre landing reaches the level's goal; the unlock rises to 1
        // without lowering a higher value: 0 gives 1, 2 stays 2.
        Saved(9, 1);
        Open("Level1");
        JumpTo(Next.position);
        Assert.True(Shown("SuccessText", "NextButton", "RestartButton2", "Back2"));
        Assert.Equal(after, PlayerPrefs.GetInt("unlockedLevel"));
        var at = Player.position;
        // After the clear, input no longer moves the player.
        Jump(0.4f);
        Assert.Equal(at, Player.position);
        Open("Menu1");
        Assert.Equal(new[] { true, true, after == 2 }, Unlocked);
    }

    [Fact]
    public void Level3HasNarrowPlatformsAndClearsAtSixUnlockingTheLastLevel()
    {
        PlayerPrefs.SetInt("unlockedLevel", 1);
        // Saved 5 plus 2 clears Level3 and raises the unlock from 1 to 2.
        Saved(5, 2);
        Open("Level3");
        Assert.InRange(Next.lossyScale.x, 0.2f, 0.6f);
        JumpTo(Next.position);
        Assert.True(Shown("SuccessText", "NextButton", "RestartButton2", "Back2"));
        Assert.Equal(2, PlayerPrefs.GetInt("unlockedLevel"));
    }

    [Fact]
    public void Level2HasWideGapsAndShowsWinAtSix()
    {
        Saved(5, 3);
        Open("Level2");
        Assert.InRange(Vector3.Distance(Vector3.zero, Next.position), 2.2f, 4f);
        JumpTo(Next.position);
        Assert.True(Shown("win", "RestartButton2", "Back2"));
        Assert.Equal(0, PlayerPrefs.GetInt("unlockedLevel"));
    }

    [Theory]
    [InlineData("Level1")]
    [InlineData("Level3")]
    [InlineData("Level2")]
    public void PauseStopsInputAndSaveIsResumedByContinue(string scene)
    {
        Open(scene);
        JumpTo(Next.position);
        var (score, at) = (Text("ScoreText"), Player.position);
        // The pause overlay blocks jumps: the position checked below stays where the first landing
        // left it.
        Click("returnButton");
        Assert.True(Shown("image1", "contiButton", "newButton"));
        Jump(0.4f);
        Assert.Equal(at, Player.position);
        // contiButton saves and shows showSave; SaveBack then returns to Menu, whose continueGame
        // reopens the same scene with the saved score.
        Click("contiButton");
        Assert.True(Shown("showSave", "SaveBack"));
        Click("SaveBack");
        Click("continueGame");
        Assert.Equal((scene, "得分：2/100"), (Scene, score));
        Assert.Equal(score, Text("ScoreText"));
    }

    [Fact]
    public void NewGameInALevelClearsTheSaveAndOpensLevelSelect()
    {
        Saved(4, 1);
        Open("Level1");
        Click("returnButton");
        Click("newButton");
        Assert.Equal(("Menu1", 0, 0), (Scene, PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("LevelIndex")));
    }

    [Fact]
    public void MusicIsOnAtFirstStartAndTheToggleIsKeptForTheNextStart()
    {
        var (toggle, bgm) = (Find("music").GetComponent<Toggle>(), Find("bgm").GetComponent<AudioSource>());
        // With cleared prefs the first start stores music as 1, with the toggle on and the bgm
        // source enabled.
        Assert.Equal((1, true, true), (PlayerPrefs.GetInt("music"), toggle.isOn, bgm.enabled));
        Click("music");
        Assert.Equal((0, false), (PlayerPrefs.GetInt("music"), bgm.enabled));
        // Reopening the menu builds it anew, so the off state comes only from the stored value.
        Open("Menu");
        Assert.Equal((false, false), (Find("music").GetComponent<Toggle>().isOn, Find("bgm").GetComponent<AudioSource>().enabled));
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        Click("exit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void SaveGameStoresTwentyThatLevel1Restores()
    {
        // The component is added mid-scene and its methods are called directly with no frame
        // between, so neither its Awake nor its Start runs first.
        var save = new GameObject("Continue").AddComponent<Continue>();
        save.SaveGame();
        save.GetGame();
        PlayerPrefs.SetInt("LevelIndex", 1);
        Open("Level1");
        Assert.Equal("得分：20/100", Text("ScoreText"));
    }
}
