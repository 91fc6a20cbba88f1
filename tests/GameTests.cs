/*
 * Drives the game in-process through Engine.Frame with key presses, as Program does, and checks
 * the menu, rounds, landing, clearing, best scores and settings. The constructor captures console
 * output, resets the engine and prefs, seeds Random and builds a fresh scene with one frame run;
 * because Engine and PlayerPrefs are static, parallel runs are turned off. The helpers read state
 * the way Program prints it: a panel is shown when the canvas is enabled and its local x is 0, the
 * pointer row is the item at the pointer's height, and landed fallers are those under the cube.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new launch of the scene that example/ builds, from cleared prefs, driven by keys.
/// </summary>
public class GameTests
{
    Scene scene;
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Sounds are printed lines, so the tests check them by searching this captured output.
        Console.SetOut(output);
        Engine.Reset();
        // Reset only unloads the prefs, which would let an existing file be read again; DeleteAll
        // leaves an empty set, so each launch starts from defaults.
        PlayerPrefs.DeleteAll();
        // A fixed seed makes the emitter's random choices repeat from run to run.
        UnityEngine.Random.InitState(1);
        Launch();
    }

    void Launch()
    {
        scene = Scene.Build();
        Engine.Frame();
    }

    /// <summary>
    /// Each key gets one frame down and one frame up, so Press(S, S) is two separate GetKeyDown
    /// presses.
    /// </summary>
    static void Press(params KeyCode[] keys)
    {
        foreach (var key in keys)
        {
            Engine.Frame(key);
            Engine.Frame();
        }
    }

    /// <summary>
    /// Rounds to whole frames with no minimum: Wait(0.2f) runs 12 frames.
    /// </summary>
    static void Wait(float seconds, params KeyCode[] held)
    {
        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime); i++)
            Engine.Frame(held);
    }

    Transform Panel(string name) => scene.Menu.transform.Cast<Transform>().First(t => t.name == name);
    bool Shown(string name) => scene.Menu.GetComponent<Canvas>().enabled && Panel(name).localPosition.x == 0;
    /// <summary>
    /// Gives -1 when no item sits within 0.01 of the pointer's world y.
    /// </summary>
    int PointerRow(string name) => Panel(name).Cast<Transform>().ToList().FindIndex(i => Math.Abs(i.position.y - Panel("Pointer").position.y) < 0.01f);
    string Scores() => string.Join(" ", Panel("HighScores").Cast<Transform>().Select(t => t.GetChild(0).GetComponent<Text>().text));
    Faller[] Landed() => scene.Cube.GetComponentsInChildren<Faller>();
    float Angle() => scene.Cube.transform.localEulerAngles.z;

    /// <summary>Mode 0 wave, 1 constant; the emitter is held back unless asked for.</summary>
    void StartRound(int mode = 0, int difficulty = 0, bool emitter = false)
    {
        if (!emitter)
            scene.Emitter.tStartDelay = 1000;
        // Mode 1 with difficulty 2 gives S Return S S Return, which picks Constant and then Hard.
        Press(Enumerable.Repeat(KeyCode.S, mode).Append(KeyCode.Return).Concat(Enumerable.Repeat(KeyCode.S, difficulty)).Append(KeyCode.Return).ToArray());
    }

    Faller Drop(int side, int column)
    {
        var faller = UnityEngine.Object.Instantiate(scene.FallerPrefab, Vector3.zero, new Quaternion());
        faller.Create(6, false, 3, column, side, -8, 0, scene.Catcher, 4);
        return faller;
    }

    // What the game does, one test each

    [Fact]
    public void Launch_ShowsMainMenuSpinsTheCubeAndWritesDefaults()
    {
        Assert.Equal((600, 600), (Screen.width, Screen.height));
        Assert.True(scene.Menu.Title.enabled);
        Assert.True(Shown("MainMenu"));
        Assert.False(Shown("DifficultyMenu") || Shown("SettingsMenu") || Shown("GameOver") || Shown("HighScores"));
        Assert.Equal(new[] { "Wave", "Constant", "Settings", "Quit" }, Panel("MainMenu").Cast<Transform>().Select(t => t.name));
        Assert.Equal(0, PointerRow("MainMenu"));
        float angle = Angle();
        // The cube spins by itself in the menu, so its angle changes within a second.
        Wait(1);
        Assert.NotEqual(angle, Angle());
        Assert.Equal((0.6f, 0.6f, 0), (PlayerPrefs.GetFloat("MusicVolume"), PlayerPrefs.GetFloat("SFXVolume"), PlayerPrefs.GetInt("ChosenColor")));
        foreach (var key in new[] { "WaveEasyHS", "WaveMedHS", "WaveHardHS", "ConstEasyHS", "ConstMedHS", "ConstHardHS" })
            Assert.True(PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 0);
    }

    [Fact]
    public void MenuNavigation_WrapsBothWaysAndEscapeStepsBack()
    {
        // W on the top row wraps the pointer to the bottom row, Quit.
        Press(KeyCode.W);
        Assert.Equal(3, PointerRow("MainMenu"));
        Assert.Contains("MenuBlip", output.ToString());
        Press(KeyCode.DownArrow);
        Assert.Equal(0, PointerRow("MainMenu"));
        // S and UpArrow cancel out, so Space selects Wave and opens the difficulty menu.
        Press(KeyCode.S, KeyCode.UpArrow, KeyCode.Space);
        Assert.True(Shown("DifficultyMenu"));
        Assert.Contains("SelectBlip", output.ToString());
        Press(KeyCode.Escape);
        Assert.True(Shown("MainMenu"));
        Assert.Contains("BackBlip", output.ToString());
        Press(KeyCode.S, KeyCode.S, KeyCode.Return);
        Assert.True(Shown("SettingsMenu"));
        Press(KeyCode.Escape);
        Assert.True(Shown("MainMenu"));
        StartRound();
        // Escape in a round goes to the game-over screen; a second Escape goes back to the main
        // menu and hides the scores.
        Press(KeyCode.Escape);
        Assert.True(Shown("GameOver"));
        Press(KeyCode.Escape);
        Assert.True(Shown("MainMenu") && !Shown("HighScores"));
    }

    [Fact]
    public void StartRound_HidesMenuZoomsOutThenSwaysAndEmitsAfterTheDelay()
    {
        var camera = scene.CameraScript.GetComponent<Camera>();
        Wait(0.5f);
        StartRound(emitter: true);
        Assert.False(scene.Menu.Title.enabled || scene.Menu.GetComponent<Canvas>().enabled);
        Assert.Equal(0, Angle());
        Wait(0.5f);
        // The zoom from 40 to 70 takes camzoomtime 1 s, so it is partway at 0.5 s and finished at
        // 1.1 s.
        Assert.InRange(camera.fieldOfView, 41, 69);
        Wait(0.6f);
        Assert.Equal(70, camera.fieldOfView);
        Assert.False(scene.Emitter.bgmsrc.isPlaying);
        // At 2.1 s the start delay of 2 has passed: music plays, fallers exist and the camera
        // sways while the cube stays square.
        Wait(1);
        Assert.NotEqual(0, scene.CameraScript.transform.localEulerAngles.z);
        Assert.Equal(0, Angle());
        Assert.True(scene.Emitter.bgmsrc.isPlaying);
        Assert.Contains(Engine.Scene, g => g.tag == "Faller");
    }

    [Fact]
    public void TurnCube_QuarterTurnsAnimatedCountingPressesDuringATurn()
    {
        StartRound();
        Press(KeyCode.A);
        // Two frames into a 0.2 s quarter turn the angle is between the ends.
        Assert.InRange(Angle(), 1, 89);
        Wait(0.2f);
        Assert.Equal(90, Angle());
        Press(KeyCode.RightArrow);
        Wait(0.2f);
        Assert.Equal(0, Angle());
        // Two presses made during one turn both count: from 0 the cube ends at 180.
        Press(KeyCode.Mouse1, KeyCode.D);
        Wait(0.2f);
        Assert.Equal(180, Angle());
        scene.Cube.noanim = true;
        Press(KeyCode.Mouse0);
        Assert.Equal(270, Angle());
    }

    [Fact]
    public void CatchAndClear_LayerFullAllRoundClearsAndRowsAboveDropOne()
    {
        StartRound();
        Drop(0, 0);
        Wait(2);
        Assert.Equal((0, 0, 0f), (Landed().Single().side, Landed().Single().colnum, Landed().Single().rownum));
        // The first faller rests at z 2/3, just below zbaseland 1.
        Assert.Equal(1 - 1 / 3f, Landed().Single().transform.position.z, 4);
        // Y fills every slot, so with the faller already there layer 0 is full all round: it
        // clears for 1 point and the extra faller drops to row 0.
        Press(KeyCode.Y);
        Wait(4);
        var above = Landed().Single();
        Assert.Equal(0, above.rownum);
        Assert.Equal(1 - 1 / 3f, above.transform.position.z, 4);
        Assert.Equal(1, scene.Catcher.GetScore());
        Assert.Contains("sound: Score", output.ToString());
        Drop(0, 0);
        Wait(2);
        Assert.Equal(new[] { 0f, 1f }, Landed().Select(f => f.rownum).OrderBy(r => r));
    }

    [Fact]
    public void GameOver_ColumnAtMaxLevelEndsRoundAndKeepsTheBest()
    {
        StartRound();
        Press(KeyCode.Y);
        Wait(4);
        // After one clear, 7 fallers stack rows 0 to 6 in one column; the eighth reaches max_level
        // 8 and ends the round with score and best both 1.
        for (int i = 0; i < 7; i++)
            Drop(1, 2);
        Wait(2);
        Assert.False(scene.Menu.GetComponent<Canvas>().enabled);
        Drop(1, 2);
        Wait(2);
        Assert.True(Shown("GameOver") && Shown("HighScores"));
        Assert.Equal("1 1", Scores());
        Assert.Equal(1, PlayerPrefs.GetInt("WaveEasyHS"));
    }

    [Fact]
    public void EscapeDuringRound_EndsItAtOnceOnTheGameOverScreen()
    {
        StartRound(emitter: true);
        Wait(3);
        // Wait(3) passes the start delay, so Escape must also stop the music and remove the
        // fallers in flight.
        Engine.Frame(KeyCode.Escape);
        Assert.True(Shown("GameOver"));
        Assert.Equal("0 0", Scores());
        Assert.False(scene.Emitter.bgmsrc.isPlaying);
        Assert.DoesNotContain(Engine.Scene, g => g.tag == "Faller");
    }

    [Fact]
    public void GameOverMenu_RestartKeepsModeAndDifficultyAndMenuGoesBack()
    {
        StartRound(mode: 1, difficulty: 2);
        // Escape ends the round and Return on the first row restarts it, so the point scored after
        // that goes to ConstHardHS.
        Press(KeyCode.Escape, KeyCode.Return);
        Assert.False(scene.Menu.GetComponent<Canvas>().enabled);
        Press(KeyCode.Y);
        Wait(4);
        Press(KeyCode.Escape);
        Assert.Equal(1, PlayerPrefs.GetInt("ConstHardHS"));
        Assert.Equal(0, PlayerPrefs.GetInt("WaveEasyHS"));
        // S Return picks Menu, the second game-over row.
        Press(KeyCode.S, KeyCode.Return);
        Assert.True(Shown("MainMenu"));
    }

    [Fact]
    public void Settings_BarsStopAtTheEndsPaletteWrapsAndEscapeSavesForTheNextLaunch()
    {
        Press(KeyCode.S, KeyCode.S, KeyCode.Return);
        // Music starts at 0.6 and rises 0.5 a second, so one second of D fills it and it stops at
        // 1; the music volume follows.
        Wait(1, KeyCode.D);
        Assert.Equal(1, scene.Menu.MusicBar.GetFloat("_Progress"));
        Assert.Equal(1, scene.Emitter.bgmsrc.volume);
        Press(KeyCode.S);
        // Two seconds of LeftArrow take SFX from 0.6 down to 0 and hold it there, so the next blip
        // plays at 0.00.
        Wait(2, KeyCode.LeftArrow);
        Assert.Equal(0, scene.Menu.SFXBar.GetFloat("_Progress"));
        Press(KeyCode.S);
        Assert.Contains("MenuBlip at volume 0.00", output.ToString());
        // On the Colour row, A from the start palette gives Palette2 and D twice gives Palette1,
        // so stepping wraps both ways.
        Press(KeyCode.A);
        Assert.Equal("Palette2", Engine.LastBlit.name);
        Press(KeyCode.D, KeyCode.D);
        Assert.Equal("Palette1", Engine.LastBlit.name);
        Press(KeyCode.Escape);
        // Escape has written the prefs; Reset unloads them, so the new launch reads the file back.
        Engine.Reset();
        Launch();
        Assert.Equal((1f, 0f, "Palette1"), (scene.Menu.MusicBar.GetFloat("_Progress"), scene.Menu.SFXBar.GetFloat("_Progress"), Engine.LastBlit.name));
    }

    [Fact]
    public void Quit_EndsTheProgramAtOnceAndKeepsThePrefs()
    {
        // The built program runs in an empty temporary folder, so the prefs file it writes lands
        // there.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = Directory.CreateTempSubdirectory().FullName,
        };
        using var example = Process.Start(start);
        // W moves to Quit and Return quits in that same line, so only the first screen is printed
        // and the "1" line never runs.
        example.StandardInput.WriteLine("W Return");
        example.StandardInput.WriteLine("1");
        example.StandardInput.Close();
        string printed = example.StandardOutput.ReadToEnd();
        Assert.True(example.WaitForExit(30000));
        Assert.Single(printed.Split('\n'), l => l.StartsWith("screen"));
        Assert.Equal(0, example.ExitCode);
        Assert.Contains("MusicVolume", File.ReadAllText(Path.Combine(start.WorkingDirectory, PlayerPrefs.FileName)));
    }

    [Fact]
    public void Tester_YDropsOneFallerInEverySlotOfEverySide()
    {
        StartRound();
        Press(KeyCode.Y);
        var fallers = Engine.Scene.Select(g => g.GetComponent<Faller>()).Where(f => f != null).ToList();
        // One faller per side and column: pairs (0,0) to (3,2), twelve in all.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => (i / 3, i % 3)), fallers.Select(f => (f.side, f.colnum)).OrderBy(p => p));
    }

    [Fact]
    public void PopRand_DropsOneFallerWithTheBaseSpeedAndEmitHeight()
    {
        StartRound();
        scene.Emitter.PopRand();
        // One frame lets the new faller run Start before its values are read.
        Engine.Frame();
        var faller = Engine.Scene.Single(g => g.tag == "Faller").GetComponent<Faller>();
        Assert.Equal((4f, -8f, 1f), (faller.speed, faller.startpos, faller.setuptime));
        Assert.Equal(-8, faller.transform.position.z);
        Wait(4);
        Assert.Single(Landed());
    }

    [Fact]
    public void OtherPublicCalls_RunAsWritten()
    {
        var material = new Material();
        scene.CameraScript.NewMat(material);
        Assert.Same(material, scene.CameraScript.ColorswapMat);

        StartRound();
        var faller = Drop(1, 0);
        faller.GetStaticPos();
        Assert.Equal(4 / 3f, faller.transform.localPosition.x, 4);
        Assert.Equal(2 / 3f, faller.transform.localPosition.y, 4);

        Wait(2);
        // Marking cells by hand and calling UpdateLevels makes the next faller land on row 3,
        // above them.
        for (int level = 1; level < 3; level++)
            scene.Catcher.occupied[3, level] = true;
        scene.Catcher.UpdateLevels();
        Drop(1, 0);
        Wait(2);
        Assert.Equal(3, Landed().Max(f => f.rownum));

        scene.Cube.ClearAll();
        // A frame is needed because destroyed objects leave only at the end of a frame.
        Engine.Frame();
        Assert.Empty(Landed());
    }

    // The rules underneath: landing, clearing, best scores and the emitter settings

    [Fact]
    public void Landing_PicksTheColumnThroughTheCubesTurnBothWays()
    {
        StartRound();
        // After A turns the cube 90 degrees, a faller dropped at side 0 lands on side 1 and turns
        // with the cube; after two D presses it sits at -90, and the next drop lands on side 3,
        // mirrored in x.
        Press(KeyCode.A);
        Wait(0.2f);
        var left = Drop(0, 2);
        Wait(2);
        Assert.Equal((1, 2), (left.side, left.colnum));
        Assert.True(left.transform.position.y > 1);
        Press(KeyCode.D, KeyCode.D);
        Wait(0.2f);
        Assert.True(left.transform.position.y < -1);
        var right = Drop(0, 2);
        Wait(2);
        Assert.Equal((3, 2), (right.side, right.colnum));
        Assert.Equal(left.transform.localPosition.x, -right.transform.localPosition.x, 4);
    }

    [Fact]
    public void Landing_LayerWithOneColumnMissingDoesNotClear()
    {
        StartRound();
        // Only side 3 column 2 is skipped, so 11 fallers land and no layer clears.
        for (int side = 0; side < 4; side++)
            for (int column = 0; column < 3; column++)
                if (side + column < 5)
                    Drop(side, column);
        Wait(2);
        Assert.Equal(11, Landed().Length);
        Assert.Equal(0, scene.Catcher.GetScore());
    }

    [Fact]
    public void GameOver_BestIsOnlyReplacedByAHigherScoreOfTheModePlayed()
    {
        // A stored best of 5 is kept when the round scores only 1.
        PlayerPrefs.SetInt("ConstMedHS", 5);
        StartRound(mode: 1, difficulty: 1);
        Press(KeyCode.Y);
        Wait(4);
        Press(KeyCode.Escape);
        Assert.Equal("1 5", Scores());
        Assert.Equal(5, PlayerPrefs.GetInt("ConstMedHS"));
    }

    [Theory]
    [InlineData(0, 0, 3f, 3f, 4, 0f, -8f, "WaveEasyHS")]
    [InlineData(0, 1, 4f, 2.5f, 5, 0f, -8f, "WaveMedHS")]
    [InlineData(0, 2, 5f, 2f, 6, 0.5f, -6f, "WaveHardHS")]
    [InlineData(1, 0, 3f, 1f, 1, 0f, -8f, "ConstEasyHS")]
    [InlineData(1, 1, 4f, 0.8f, 1, 0f, -8f, "ConstMedHS")]
    [InlineData(1, 2, 5f, 0.6f, 2, 0f, -8f, "ConstHardHS")]
    public void Emitter_EachModeAndDifficultyTakesItsOwnValues(int mode, int difficulty, float speed, float delay, int blocks, float pause, float emitZ, string key)
    {
        // GetHS reading back 7 shows the catcher uses the best-score key of the mode and
        // difficulty being played.
        PlayerPrefs.SetInt(key, 7);
        StartRound(mode, difficulty, emitter: true);
        // The start delay of 2 plus one wave delay yields exactly two waves, told apart by their
        // setup start time.
        Wait(2 + delay + 0.1f);
        var fallers = Engine.Scene.Select(g => g.GetComponent<Faller>()).Where(f => f != null).ToList();
        var waves = fallers.GroupBy(f => f.setupt0).ToList();
        Assert.Equal(2, waves.Count);
        Assert.Equal(delay, waves[1].Key - waves[0].Key, 1);
        Assert.All(waves, w => Assert.InRange(w.Count(), 1, blocks));
        Assert.All(fallers, f => Assert.Equal((speed, pause, emitZ), (f.speed, f.setuptime, f.startpos)));
        Assert.Equal(7, scene.Catcher.GetHS());
    }
}
