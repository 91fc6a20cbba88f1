/*
 * Builds in code every object of one game launch (camera, cube, faller prefab, catcher, emitter,
 * tester, menu and text reader), sets their tuning values and wires their references into each
 * other. Each GameObject joins Engine's scene as it is made, but no script runs here: Start and
 * Update come with the next Engine.Frame. The faller is taken out of the scene so it serves only
 * as the source that the emitter, the tester and the tests clone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene and faller prefab, as a Unity scene would hold them, built in code.
/// </summary>
public class Scene
{
    /// <summary>
    /// Only the objects the program and the tests inspect are kept here; the rest are reached
    /// through Engine.Scene.
    /// </summary>
    public ColorSwap CameraScript;
    public BaseCube Cube;
    public Catcher Catcher;
    public FallerEmitter Emitter;
    public Faller FallerPrefab;
    public Menu Menu;

    public static Scene Build()
    {
        var scene = new Scene();
        // One sound-effect source, shared by the catcher and the menu; music plays through the
        // emitter's own source instead.
        var sfx = new GameObject("SFX").AddComponent<AudioSource>();

        // The MainCamera tag is what Camera.main finds, so the ColorSwap on this object gets
        // OnRenderImage each frame.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var cam = scene.CameraScript = camera.AddComponent<ColorSwap>();
        cam.inzoom_fov = 40;
        cam.outzoom_fov = 70;
        cam.ZoomOutCurve = cam.ZoomInCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        var cube = scene.Cube = new GameObject("Cube").AddComponent<BaseCube>();
        cube.curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        cube.animtime = 0.2f;
        cube.idlerotspeed = 20;

        // Side 0 begins at the top left corner: side 0 is the top edge, side 1 the right one.
        var faller = new GameObject("Faller") { tag = "Faller" };
        scene.FallerPrefab = faller.AddComponent<Faller>();
        scene.FallerPrefab.Vert0 = new Vector2(-1, 1);
        // Out of the scene the prefab never runs Start or Update itself; only its clones do.
        Engine.Prefab(faller);

        var catcher = scene.Catcher = new GameObject("Catcher").AddComponent<Catcher>();
        catcher.zbaseland = 1;
        catcher.Base = cube.transform;
        catcher.BCScript = cube;
        catcher.audiosrc = sfx;
        // Clips are bare named objects: Play and PlayOneShot print this name, as in "sound:
        // Score".
        catcher.scoresfx = new AudioClip { name = "Score" };

        // Fallers start below zbaseland less max_level boxes (1 - 8 * 2/3) and fall a tenth of a box a frame at most.
        var emitter = scene.Emitter = new GameObject("FallerEmitter").AddComponent<FallerEmitter>();
        emitter.speed = 4;
        emitter.emitZ = -8;
        emitter.hardwaveemitZ = -6;
        emitter.hardwavepauset = 0.5f;
        emitter.tStartDelay = 2;
        // Each easy, medium and hard value is picked by mode and difficulty at round start;
        // constant hard, for one, emits up to 2 blocks at speed 5 every 0.6 s.
        emitter.easywavespeed = 3; emitter.medwavespeed = 4; emitter.hardwavespeed = 5;
        emitter.easywavetdelay = 3; emitter.medwavetdelay = 2.5f; emitter.hardwavetdelay = 2;
        emitter.easywaveblocks = 4; emitter.medwaveblocks = 5; emitter.hardwaveblocks = 6;
        emitter.easyconstspeed = 3; emitter.medconstspeed = 4; emitter.hardconstspeed = 5;
        emitter.easyconsttdelay = 1; emitter.medconsttdelay = 0.8f; emitter.hardconsttdelay = 0.6f;
        emitter.easyconstblocks = 1; emitter.medconstblocks = 1; emitter.hardconstblocks = 2;
        emitter.target = catcher;
        emitter.FallerPrefab = scene.FallerPrefab;
        emitter.bgmsrc = emitter.gameObject.AddComponent<AudioSource>();
        emitter.bgmsrc.clip = new AudioClip { name = "Music" };

        var tester = new GameObject("FallerTester").AddComponent<FallerTester>();
        tester.speed = 4;
        // Three per side on four sides: the tester's Y press drops 12 fallers, one into each slot.
        tester.fallers_per_side = 3;
        tester.num_sides = 4;
        tester.emitZ = -8;
        tester.FallerPrefab = scene.FallerPrefab;
        tester.target = catcher;

        var menu = scene.Menu = new GameObject("Menu").AddComponent<Menu>();
        // The Canvas's enabled flag is what tells whether the menu is shown at all.
        menu.gameObject.AddComponent<Canvas>();
        var m = menu.transform;
        // Item order is the row order the pointer steps through, wrapping at both ends.
        Panel(m, "MainMenu", "Wave", "Constant", "Settings", "Quit");
        Panel(m, "DifficultyMenu", "Easy", "Medium", "Hard");
        var settings = Panel(m, "SettingsMenu", "Music", "SFX", "Colour");
        Panel(settings.GetChild(0), "Bar").gameObject.AddComponent<MeshRenderer>();
        Panel(settings.GetChild(1), "Bar").gameObject.AddComponent<MeshRenderer>();
        Panel(m, "Pointer");
        Panel(m, "GameOver", "Restart", "Menu");
        var scores = Panel(m, "HighScores", "Score", "Best");
        // Child 0 of each high-score row holds the Text where the score or the best is written.
        Panel(scores.GetChild(0), "Value").gameObject.AddComponent<Text>();
        Panel(scores.GetChild(1), "Value").gameObject.AddComponent<Text>();
        menu.BasePos1 = menu.DiffPos1 = menu.SettingPos1 = new Vector2(0, 100);
        menu.BaseOffset = menu.DiffOffset = menu.SettingOffset = menu.GameOverOffset = menu.HighScoreOffset = new Vector2(0, -50);
        menu.GameOverPos1 = new Vector2(0, -50);
        menu.HighScorePos1 = new Vector2(0, 150);
        menu.pointer_pixels = new Vector2(-120, 0);
        menu.maincam = cam;
        menu.basecube = cube;
        menu.Title = new GameObject("Title").AddComponent<SpriteRenderer>();
        menu.camzoomtime = 1;
        menu.MusicBar = new Material { name = "MusicBar" };
        menu.SFXBar = new Material { name = "SFXBar" };
        menu.VolSpeed = 0.5f;
        menu.audiosrc = sfx;
        menu.bgmsrc = emitter.bgmsrc;
        menu.MenuBlip = new AudioClip { name = "MenuBlip" };
        menu.SelectBlip = new AudioClip { name = "SelectBlip" };
        menu.BackBlip = new AudioClip { name = "BackBlip" };
        menu.emitter = emitter;
        menu.target = catcher;
        menu.fallers_per_side = 3;
        // With max_level 8, a column whose eighth faller lands ends the round.
        menu.max_level = 8;
        // Per difficulty: sway from x to y degrees over about z seconds.
        menu.CamRotSpeeds = new[] { new Vector3(5, 10, 3), new Vector3(10, 20, 2), new Vector3(20, 35, 1.5f) };
        // Catcher and menu refer to each other, so this link is set only once the menu exists.
        catcher.Menuscript = menu;

        var reader = new GameObject("TextReader").AddComponent<TextReader>();
        reader.camsc = cam;
        reader.basesc = cube;
        reader.menusc = menu;
        return scene;
    }

    /// <summary>
    /// Makes a named child of parent with one empty child per item, in order, and returns it so
    /// callers can reach the items by GetChild index.
    /// </summary>
    static Transform Panel(Transform parent, string name, params string[] items)
    {
        var panel = new GameObject(name).transform;
        panel.parent = parent;
        foreach (var item in items) new GameObject(item).transform.parent = panel;
        return panel;
    }
}
