/*
 * Runs a keyboard-driven menu made of sibling panels under this object, and hands control to the
 * game objects when play starts. Start finds the panels by child name. Each Setup method moves
 * every panel but one out of view, lays the shown panel's children out along a line and resets the
 * pointer. Update dispatches on menu_num to a Nav method, which moves the selection and acts on
 * Space, Return or Escape. PingStart and PingRestart hide the menu and start the cube, camera,
 * emitter and catcher. PingEnd reverses that, and PingPause, which Escape triggers during play,
 * follows it with the game-over panel showing scores.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// World position the menu object is moved to in Start.
    /// </summary>
    public Vector3 BaseStart;

    /// <summary>
    /// Layout of the panel currently shown: each Setup method copies one of the per-panel pairs
    /// below into pos1 and menu_offset. ReposSelector and ResetPointer read them, so row i sits at
    /// pos1 + menu_offset*i, scaled by this object's localScale.
    /// </summary>
    public Vector2 pos1;
    public Vector2 menu_offset;

    public Vector2 BasePos1;
    public Vector2 DiffPos1;
    public Vector2 SettingPos1;
    public Vector2 GameOverPos1;
    public Vector2 HighScorePos1;

    public Vector2 BaseOffset;
    public Vector2 DiffOffset;
    public Vector2 SettingOffset;
    public Vector2 GameOverOffset;
    public Vector2 HighScoreOffset;

    /// <summary>
    /// Offset added to a row's position to place the pointer beside it, in the same unscaled units
    /// as pos1.
    /// </summary>
    public Vector2 pointer_pixels;

    public ColorSwap maincam;
    public BaseCube basecube;
    public SpriteRenderer Title;
    public float camzoomtime;

    /// <summary>
    /// Each bar's "_Progress" float is set to the matching volume in 0..1.
    /// </summary>
    public Material MusicBar;
    public Material SFXBar;
    /// <summary>
    /// Volume change per second while left or right is held; at 0.5 and 60 frames a second, each
    /// frame moves about 0.0083, so a sweep from 0 to 1 takes two seconds.
    /// </summary>
    public float VolSpeed;

    public AudioSource audiosrc;
    public AudioSource bgmsrc;
    public AudioClip MenuBlip;
    public AudioClip SelectBlip;
    public AudioClip BackBlip;

    public Vector3 WaveSpeeds;
    public Vector3 WaveDelays;

    public Vector3 ConstSpeeds;
    public Vector3 ConstDelays;

    public FallerEmitter emitter;

    public Catcher target;

    /// <summary>
    /// Passed to both the emitter and the catcher when a round starts, together with max_level and
    /// the constant 4.
    /// </summary>
    public int fallers_per_side;
    public int max_level;
    /// <summary>
    /// Indexed by the chosen difficulty row, so it needs an entry for each child of the difficulty
    /// panel.
    /// </summary>
    public Vector3[] CamRotSpeeds;

    /// <summary>
    /// Child count of the shown panel and modulus for wrapping; selected is the pointer's row in
    /// 0..num_items-1.
    /// </summary>
    private int num_items;
    private int selected;

    /// <summary>
    /// False while a round runs, in which case Update only watches for Escape.
    /// </summary>
    private bool menu_active;

    /// <summary>
    /// Panel being navigated: 0 main, 1 or 2 difficulty (reached from main rows 0 and 1), 3
    /// settings, 4 game over; active_mode and active_diff keep menu_num and selected from the last
    /// start so a restart can reuse them.
    /// </summary>
    private int menu_num;
    private int active_mode;
    private int active_diff;
    /// <summary>
    /// Filled by name in Start; a child that is not found leaves its field null, and the Setup
    /// methods then throw.
    /// </summary>
    private Transform MainMenu;
    private Transform DifficultyMenu;
    private Transform SettingsMenu;
    private Transform Pointer;
    private Transform GameOverMenu;
    private Transform HighScores;

    /// <summary>
    /// Volumes in 0..1, loaded from PlayerPrefs and written back when leaving settings.
    /// </summary>
    private float MusicVolume;
    private float SFXVolume;

    // Start is called before the first frame update
    void Start()
    {
        // Fixes the window at 600 by 600, windowed, at 60 Hz.
        Screen.SetResolution(600, 600, false, 60);
        transform.position = BaseStart;

        // Only direct children are checked, by exact name; others are ignored.
        foreach(Transform m in transform)
        {
            if (m.name == "MainMenu"){
                MainMenu = m;
            } else if (m.name == "DifficultyMenu") {
                DifficultyMenu = m;
            } else if (m.name == "SettingsMenu") {
                SettingsMenu = m;
            } else if (m.name == "Pointer") {
                Pointer = m;
            } else if (m.name == "GameOver") {
                GameOverMenu = m;
            } else if (m.name == "HighScores") {
                HighScores = m;
            }

        }
        // Must follow the lookup, since it positions the panels found above.
        SetupBaseMenu();
        // A missing key falls back to 0.6 for either volume.
        if (PlayerPrefs.HasKey("MusicVolume")) {
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume");
        } else {
            MusicVolume = 0.6f;
        }
        if (PlayerPrefs.HasKey("SFXVolume")) {
            SFXVolume = PlayerPrefs.GetFloat("SFXVolume");
        } else {
            SFXVolume = 0.6f;
        }
        // Pushes the loaded volumes into the bars and music source so they match before any input.
        MusicBar.SetFloat("_Progress", MusicVolume);
        SFXBar.SetFloat("_Progress", SFXVolume);

        bgmsrc.volume = MusicVolume;
    }

    // Update is called once per frame
    void Update()
    {   
        if (! menu_active) { 
            if (Input.GetKeyDown(KeyCode.Escape)) {
                PingPause();
            }
            
            return;
        }

        // Cases 1 and 2 share difficulty navigation; the number only records which main row led
        // there.
        switch(menu_num)
        {
            case (0):
                NavBaseMenu();
                break;
            case (1):
                NavDifficultyMenu();
                break;
            case (2):
                NavDifficultyMenu();
                break;
            case (3):
                NavSettings();
                break;
            case (4):
                NavGameOver();
                break;
            default:
                print("SOMETHING WRONG HAPPENED, MY BAD");
                QuitSelected();
                break;
        }
        
    }

    void PingStart() {

        // menu_num is 1 or 2 here, so the emitter gets true only for main row 0; selected is the
        // difficulty row, which also indexes CamRotSpeeds.
        active_mode = menu_num;
        active_diff = selected;

        basecube       .PingStart       ( );
        maincam        .PingStart       ( camzoomtime, CamRotSpeeds[active_diff]);
        emitter        .PingStart       ( active_mode == 1, active_diff,
                                          fallers_per_side, 4);
        target         .PingInfo        ( 4, fallers_per_side,
                                          max_level, SFXVolume);

        // Hiding comes after the calls; DisableMenu clears menu_active so Update only watches for
        // Escape.
        Title.enabled = false;
        DisableMenu();

    }

    /// <summary>
    /// Stops the four game objects and restores title and menu; EnableMenu also resets to the main
    /// panel.
    /// </summary>
    public void PingEnd() {

        basecube       .PingEnd         ( );
        maincam        .PingEnd         ( camzoomtime );
        emitter        .PingEnd         ( );
        target         .PingStop        ( );

        Title.enabled = true;
        EnableMenu();

    }
    /// <summary>
    /// The main panel that PingEnd sets up is at once replaced by the game-over panel, so the
    /// player lands on its rows.
    /// </summary>
    public void PingPause() {
        PingEnd();
        SetupGameOver();
    }

    /// <summary>
    /// Same calls as PingStart, but reads the stored active_mode and active_diff, since menu_num
    /// and selected now describe the game-over panel.
    /// </summary>
    void PingRestart() {

        basecube       .PingStart       ( );
        maincam        .PingStart       ( camzoomtime, CamRotSpeeds[active_diff]);
        emitter        .PingStart       ( active_mode == 1, active_diff,
                                          fallers_per_side, 4);
        target         .PingInfo        ( 4, fallers_per_side,
                                          max_level, SFXVolume);

        Title.enabled = false;
        DisableMenu();

    }

    void SetupBaseMenu() {
        menu_active = true;
        menu_num = 0;
        selected = 0;

        pos1 = BasePos1;
        menu_offset = BaseOffset;

        // Panels are hidden by moving their local x to 5000, out of view, rather than disabling
        // them.
        MainMenu.transform.localPosition = new Vector3( 0, 0, 0);
        DifficultyMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        SettingsMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        GameOverMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        HighScores.transform.localPosition = new Vector3( 5000, 0, 0);

        // With pos1 (0,100), offset (0,-40) and scale 0.01, row 2 lands at y (100-80)*0.01 = 0.2;
        // each child keeps its z.
        num_items = MainMenu.childCount;
        int i = 0;
        foreach(Transform m in MainMenu)
        {
            m.transform.position = new Vector3(
                (pos1.x + menu_offset.x*i)*transform.localScale.x,
                (pos1.y + menu_offset.y*i)*transform.localScale.y,
                m.transform.position.z
            );
            i++;
        }

        ResetPointer();
    }
    void SetupDifficultyMenu() {
        // Must read selected before clearing it: main row 0 gives menu_num 1, row 1 gives 2.
        menu_num = selected + 1;
        selected = 0;

        pos1 = DiffPos1;
        menu_offset = DiffOffset;

        MainMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        DifficultyMenu.transform.localPosition = new Vector3( 0, 0, 0);
        SettingsMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        GameOverMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        HighScores.transform.localPosition = new Vector3( 5000, 0, 0);

        num_items = DifficultyMenu.childCount;
        int i = 0;
        foreach(Transform m in DifficultyMenu)
        {
            m.transform.position = new Vector3(
                (pos1.x + menu_offset.x*i)*transform.localScale.x,
                (pos1.y + menu_offset.y*i)*transform.localScale.y,
                m.transform.position.z
            );
            i++;
        }

        ResetPointer();
    }
    void SetupSettings() {
        menu_num = 3;
        selected = 0;

        pos1 = SettingPos1;
        menu_offset = SettingOffset;

        MainMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        DifficultyMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        SettingsMenu.transform.localPosition = new Vector3( 0, 0, 0);
        GameOverMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        HighScores.transform.localPosition = new Vector3( 5000, 0, 0);

        num_items = SettingsMenu.childCount;
        int i = 0;
        foreach(Transform m in SettingsMenu)
        {
            m.transform.position = new Vector3(
                (pos1.x + menu_offset.x*i)*transform.localScale.x,
                (pos1.y + menu_offset.y*i)*transform.localScale.y,
                m.transform.position.z
            );
            i++;
        }

        ResetPointer();
    }
    void SetupGameOver() {
        menu_num = 4;
        selected = 0;

        pos1 = GameOverPos1;
        menu_offset = GameOverOffset;

        MainMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        DifficultyMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        SettingsMenu.transform.localPosition = new Vector3( 5000, 0, 0);
        GameOverMenu.transform.localPosition = new Vector3( 0, 0, 0);
        // The high-score panel is shown together with the game-over panel.
        HighScores.transform.localPosition = new Vector3( 0, 0, 0);

        num_items = GameOverMenu.childCount;
        int i = 0;
        foreach(Transform m in GameOverMenu)
        {
            m.transform.position = new Vector3(
                (pos1.x + menu_offset.x*i)*transform.localScale.x,
                (pos1.y + menu_offset.y*i)*transform.localScale.y,
                m.transform.position.z
            );
            i++;
        }

        i = 0;
        // High-score rows use their own start and step; the first row's text child shows the
        // catcher's current score, every later row its high score.
        foreach(Transform m in HighScores)
        {
            m.transform.position = new Vector3(
                (HighScorePos1.x + HighScoreOffset.x*i)*transform.localScale.x,
                (HighScorePos1.y + HighScoreOffset.y*i)*transform.localScale.y,
                m.transform.position.z
            );

            if (i == 0) {
                m.transform.GetChild(0).GetComponent<Text>().text = target.GetScore().ToString();
            } else {
                m.transform.GetChild(0).GetComponent<Text>().text = target.GetHS().ToString();
            }

            i++;
        }

        ResetPointer();
    }

    void NavBaseMenu() {
        // Each Nav method calls this first so up and down work on every frame.
        ReposSelector();

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
        {
            audiosrc.PlayOneShot(SelectBlip, SFXVolume);
            // Rows 0 and 1 both open the difficulty panel; SetupDifficultyMenu keeps which one in
            // menu_num.
            switch (selected)
            {
                case (0):
                    SetupDifficultyMenu();
                    break;
                case (1):
                    SetupDifficultyMenu();
                    break;
                case (2):
                    SetupSettings();
                    break;
                case (3):
                    QuitSelected();
                    break;
                default:
                    print("SOMETHING WRONG HAPPENED, MY BAD");
                    QuitSelected();
                    break;
            }
        }
        // Escape on the main panel quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuitSelected();
        }

    }

    void NavDifficultyMenu() {
        ReposSelector();

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
        {
            audiosrc.PlayOneShot(SelectBlip, SFXVolume);
            // Any of the first three rows starts a round, with that row as the difficulty.
            switch (selected)
            {
                case (0):
                    PingStart();
                    break;
                case (1):
                    PingStart();
                    break;
                case (2):
                    PingStart();
                    break;
                default:
                    print("SOMETHING WRONG HAPPENED, MY BAD");
                    QuitSelected();
                    break;
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            audiosrc.PlayOneShot(BackBlip, SFXVolume);
            SetupBaseMenu();
        }
    }
    void NavSettings() {
        ReposSelector();

        // Volume rows use GetKey, so holding a key changes the value by VolSpeed*deltaTime each
        // frame, clamped to 0..1; the color row uses GetKeyDown, one step per press.
        switch (selected)
        {
            case (0): // Volume
                if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
                    MusicVolume = Mathf.Clamp(MusicVolume-VolSpeed*Time.deltaTime, 0,1);
                    MusicBar.SetFloat("_Progress", MusicVolume);
                }
                if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
                    MusicVolume = Mathf.Clamp(MusicVolume+VolSpeed*Time.deltaTime, 0,1);
                    MusicBar.SetFloat("_Progress", MusicVolume);
                }
                // Music volume is applied live; SFX volume only scales the next PlayOneShot.
                bgmsrc.volume = MusicVolume;
                break;
            case (1): // SFX
                if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
                    SFXVolume = Mathf.Clamp(SFXVolume-VolSpeed*Time.deltaTime, 0,1);
                    SFXBar.SetFloat("_Progress", SFXVolume);
                }
                if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
                    SFXVolume = Mathf.Clamp(SFXVolume+VolSpeed*Time.deltaTime, 0,1);
                    SFXBar.SetFloat("_Progress", SFXVolume);
                }
                break;
            case (2): // AllColor
                if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow)) {
                    // BroadcastMessage calls the named method on every component of the camera
                    // object and its children that defines it.
                    maincam.BroadcastMessage("CycleMatDown");
                }
                if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)) {
                    maincam.BroadcastMessage("CycleMatUp");
                }
                break;
            default: // Who Cares
                break;
        }

        // Settings reach PlayerPrefs only on leaving with Escape, and Save writes them to disk.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            audiosrc.PlayOneShot(BackBlip, SFXVolume);
            PlayerPrefs.SetFloat("SFXVolume", SFXVolume);
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetInt("ChosenColor", maincam.ChosenColor);
            PlayerPrefs.Save();
            SetupBaseMenu();
        }
    }

    void NavGameOver() {
        ReposSelector();

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
        {
            audiosrc.PlayOneShot(SelectBlip, SFXVolume);
            switch (selected)
            {
                case (0):
                    // Row 0 replays with the stored mode and difficulty; row 1 returns to the main
                    // panel.
                    PingRestart();
                    break;
                case (1):
                    SetupBaseMenu();
                    break;
                default:
                    print("SOMETHING WRONG HAPPENED, MY BAD");
                    QuitSelected();
                    break;
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            audiosrc.PlayOneShot(BackBlip, SFXVolume);
            SetupBaseMenu();
        }
    }

    /// <summary>
    /// Moves selected with wrap-around on up or down and re-places the pointer using the shown
    /// panel's layout.
    /// </summary>
    void ReposSelector(){
        bool changed = false;
        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
        {
            // C# % keeps the dividend's sign: from 0 with 4 items, (0-1)%4 is -1, and adding
            // num_items gives 3, the last row.
            selected = (selected - 1) % num_items;
            if (selected < 0) {
                selected += num_items;
            }

            changed = true;
        }
        
        if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            // From the last row, (3+1)%4 is 0, wrapping to the top.
            selected = (selected + 1) % num_items;
            if (selected > num_items) {
                selected -= num_items;
            }

            changed = true;
        }

	// With no key pressed, no blip plays and the pointer stays.
	if (!changed) {
            return;
        }

        audiosrc.PlayOneShot(MenuBlip, SFXVolume);
        Pointer.transform.position = new Vector3(
            (pos1.x + menu_offset.x*selected + pointer_pixels.x) * transform.localScale.x,
            (pos1.y + menu_offset.y*selected + pointer_pixels.y) * transform.localScale.y,
            Pointer.transform.position.z
        );
    }

    /// <summary>
    /// Hides the Canvas and the MeshRenderers below it and stops menu input.
    /// </summary>
    void DisableMenu() {
        GetComponent<Canvas>().enabled = false;

        foreach(MeshRenderer m in GetComponentsInChildren<MeshRenderer>()) {
            m.enabled = false;
        }

        menu_active = false;
    }
    /// <summary>
    /// Reverses DisableMenu, then always returns to the main panel.
    /// </summary>
    void EnableMenu() {
        GetComponent<Canvas>().enabled = true;

        foreach(MeshRenderer m in GetComponentsInChildren<MeshRenderer>()) {
            m.enabled = true;
        }
        menu_active = true;

        menu_num = 0;
        SetupBaseMenu();
    }

    /// <summary>
    /// Puts the pointer on row 0 at the same scaled world position that ReposSelector uses.
    /// </summary>
    void ResetPointer() {
        // Takes z from this object, while ReposSelector keeps the pointer's own z.
        Pointer.transform.position = new Vector3(
            (pos1.x + pointer_pixels.x) * transform.localScale.x,
            (pos1.y + pointer_pixels.y) * transform.localScale.y,
            transform.position.z
        );
    }

    void QuitSelected(){
        // Ends the player through Unity's normal shutdown, which saves the prefs.
        Application.Quit();
    }
}
