/*
 * Builds the 3D scene: managers, a Game3D with its level lists and colours, the world board and
 * slot prefab, then the canvas screens, all between Driver.BeginLoad and Driver.EndLoad. With
 * withLists false, no list file is read, the home screen starts hidden and the Debug panel starts
 * shown. The screen builders run in order because later ones read fields set by earlier ones:
 * Canvas uses game.ingameAlpha from InGame, and Settings adds buttons to home.homeScreen. The
 * buttons call back into Game3D, Home and the other components created here.
 */
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The 3D scene as the editor holds it: the board with its slot prefab, bushes and camera, and
/// the canvas with home, in-game, pause, end-of-level, puzzle, calendar and settings screens.
/// Without level lists it is the level browser that reads the Editor level files.
/// </summary>
public static class Scene3D
{
    public static void Load(bool withLists = true)
    {
        Driver.BeginLoad();
        Managers.Create();

        Game3D game = Build.Obj<Game3D>("Game", null);
        if (withLists)
        {
            // Each list stays null when its file is absent or when withLists is false.
            game.levelsList = Build.Data("levels.txt");
            game.solucesList = Build.Data("soluces.txt");
            game.dailyLevelsList = Build.Data("dailyLevels.txt");
            game.dailySolucesList = Build.Data("dailySoluces.txt");
        }
        // This is the same palette as the 2D scene: three base colours, three two-colour mixes and
        // white for all three.
        game.typeColor = new Color[] { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.95f, 0.85f, 0.2f) };
        game.mix2Colors = new Color[] { new Color(0.6f, 0.3f, 0.8f), new Color(0.3f, 0.8f, 0.3f), new Color(0.95f, 0.55f, 0.2f) };
        game.mix3Colors = Color.white;

        BuildBoard(game);
        Canvas(game, withLists);
        Driver.EndLoad();
    }

    static void BuildBoard(Game3D game)
    {
        // The board and everything under it are plain objects made by Build.Obj, with no
        // RectTransform.
        Transform board = Build.Obj("Board", null).transform;
        game.baseGridParent = board;
        game.rotateParent = Build.Obj("RotateParent", board).transform;
        game.grid = Build.Obj("Grid", board).transform;
        GameObject stock = Build.Obj("Stock", board);
        stock.SetActive(false);
        game.stock = stock.transform;

        game.camPivot = Build.Obj("CamPivot", board).transform;
        game.cam3D = Build.Obj<Camera>("Camera", game.camPivot);
        game.goodJobFX = Build.Obj<ParticleSystem>("GoodJobFX", board);
        game.buissonFX = Build.Obj<ParticleSystem>("BushFX", board);
        // Three bushes sit along z = 1.5, at x = -1.5, 1.5 and 4.5. The first and last are marked
        // as sides and the middle one is not.
        for (int i = 0; i < 3; i++)
        {
            BuissonCollider bush = Build.Obj<BuissonCollider>("Bush" + i, board);
            bush.transform.localPosition = new Vector3(-1.5f + 3 * i, 0f, 1.5f);
            bush.isSide = i != 1;
        }
        // The tutorial hand starts hidden, and Program.Show prints its slot only while it is
        // active.
        game.tutoHand = Build.Obj("TutoHand", board).transform;
        game.tutoHand.gameObject.SetActive(false);

        GameObject slot = Build.Obj("Slot", null);
        BtnSlot3D slot3D = slot.AddComponent<BtnSlot3D>();
        slot3D.river = Build.Obj<MeshRenderer>("River", slot.transform);
        // One hidden hole object is made per entry of the g_holes array that BtnSlot3D already
        // holds.
        for (int i = 0; i < slot3D.g_holes.Length; i++)
        {
            slot3D.g_holes[i] = Build.Obj("Hole" + i, slot.transform);
            slot3D.g_holes[i].SetActive(false);
        }
        slot.AddComponent<BoxCollider>();
        // The box collider shares the object with a SlotCollider that points back to this
        // BtnSlot3D.
        slot.AddComponent<SlotCollider>().Sslot = slot3D;
        // As in the 2D scene, the prefab is passed to Driver.Prefab before Game3D takes it as
        // prefab_slot.
        Driver.Prefab(slot);
        game.prefab_slot = slot;
    }

    static void Canvas(Game3D game, bool withLists)
    {
        GameObject canvas = Build.Ui("Canvas", null);
        UI ui = canvas.AddComponent<UI>();
        game.ui = ui;

        Home home = Build.Obj<Home>("Home", canvas.transform);
        game.home = home;
        // The home screen is active only when level lists are loaded.
        home.homeScreen = Build.Ui("HomeScreen", canvas.transform, withLists);
        Transform homeScreen = home.homeScreen.transform;
        HomeButton("Play", homeScreen, ui, home.Play);
        // Four bubble images sit under the ButtonBubble, which has its own UI camera, a scale
        // target of one and an animation time of 0.4 s.
        ButtonBubble bubbles = Build.Obj<ButtonBubble>("Bubbles", canvas.transform);
        bubbles.cameraUI = Build.Obj<Camera>("UICamera", canvas.transform);
        bubbles.scaleTo = Vector3.one;
        bubbles.timeAnim = 0.4f;
        for (int i = 0; i < 4; i++)
            Build.Ui<Image>("Bubble" + i, bubbles.transform);

        // InGame must run before the fade set-up below, which reads game.ingameAlpha.
        // CalendarScreen must run before Settings, which needs home.homeScreen and the Daily
        // panel.
        InGame(game, canvas.transform, ui);
        Pause(game, canvas.transform, ui);
        EndOfLevel(game, canvas.transform, ui);
        PuzzleScreen.Create(game, canvas.transform, ui);
        CalendarScreen.Create(game, home, canvas.transform, ui);
        Settings(game, home, canvas.transform, ui);

        AskFor askFor = Build.Obj<AskFor>("AskFor", canvas.transform);
        // AskFor gets the counts 3 and 10, and a hidden rate prompt with Yes and No.
        askFor.counts = new int[] { 3, 10 };
        askFor.panel = Build.Ui("RatePrompt", canvas.transform, false);
        Build.Label("Text", askFor.panel.transform, "Do you like the game? Rate it!");
        Build.Button("Yes", askFor.panel.transform, ui, askFor.ClickYes);
        Build.Button("No", askFor.panel.transform, ui, askFor.ClickNo);

        home.levelFade = Build.Obj<UITweenAlpha>("Fade", canvas.transform);
        // The fade is given the in-game CanvasGroup that InGame created.
        home.levelFade.group = game.ingameAlpha;

        // The Debug panel is shown only when the lists are not loaded.
        Debug(game, canvas.transform, ui, !withLists);
    }

    static void InGame(Game3D game, Transform canvas, UI ui)
    {
        // The in-game screen starts hidden, and its CanvasGroup is the one home.levelFade
        // receives.
        game.ingame = Build.Ui("InGame", canvas, false);
        Transform ingame = game.ingame.transform;
        game.ingameAlpha = game.ingame.AddComponent<CanvasGroup>();

        // The hint button carries its own CanvasGroup and a VideoIcon child.
        game.btn_hint = Build.Button("Hint", ingame, ui, game.ClickHint);
        game.ui_hint = game.btn_hint.gameObject.AddComponent<CanvasGroup>();
        game.icn_videoHint = Build.Ui("VideoIcon", game.btn_hint.transform);

        game.normalUI = Build.Ui("Normal", ingame);
        Transform normal = game.normalUI.transform;
        game.txt_levelIG = Build.Label("Level", normal);
        game.txt_targets = Build.Label("Targets", normal);
        CanvasGroup timer = Build.Ui<CanvasGroup>("TimerUI", normal);
        game.txt_timer = Build.Label("Timer", timer.transform);
        Build.Button("Pause", normal, ui, game.Pause);
        // The out parameters write the slider, its group and its toggle straight into Game3D's
        // normal-mode fields.
        RotationSlider(normal, ui, out game.sliderClassic, out game.c_sliderClassic, out game.check_sliderClassic);

        // The daily variant repeats the normal layout with its own labels, timer, week arrows and
        // rotation slider, and it starts hidden.
        game.dailyUI = Build.Ui("Daily", ingame, false);
        Transform daily = game.dailyUI.transform;
        game.txt_levelDaily = Build.Label("Date", daily);
        game.txt_targetDaily = Build.Label("Targets", daily);
        CanvasGroup timerDaily = Build.Ui<CanvasGroup>("TimerUI", daily);
        game.txt_timerDaily = Build.Label("Timer", timerDaily.transform);
        game.btnLeft = Build.Button("Left", daily, ui, () => game.LoadWeekly(false));
        game.btnRight = Build.Button("Right", daily, ui, () => game.LoadWeekly(true));
        Build.Button("Pause", daily, ui, game.Pause);
        RotationSlider(daily, ui, out game.sliderDaily, out game.c_sliderDaily, out game.check_sliderDaily);

        // Index 0 is the normal timer group and index 1 the daily one.
        game.ui_timer = new CanvasGroup[] { timer, timerDaily };
    }

    static void RotationSlider(Transform parent, UI ui, out Slider slider, out CanvasGroup group, out CheckOnSlider check)
    {
        slider = Build.Slider("RotateSlider", parent);
        group = slider.gameObject.AddComponent<CanvasGroup>();
        // The slider and its toggle are siblings. The CheckOnSlider on the toggle holds both the
        // slider and its CanvasGroup, and it receives the toggle's clicks.
        AdvancedButton toggle = Build.Button("Rotate", parent, ui);
        check = toggle.gameObject.AddComponent<CheckOnSlider>();
        check.group = group;
        check.slider = slider;
        toggle.onClick.AddListener(check.Click);
    }

    static void Pause(Game3D game, Transform canvas, UI ui)
    {
        game.pause = Build.Ui("Pause", canvas, false);
        Transform pause = game.pause.transform;
        // The three labels come in a fixed order: LevelLabel, LevelNumber, Date.
        game.txt_levelPause = new Text[] { Build.Label("LevelLabel", pause), Build.Label("LevelNumber", pause), Build.Label("Date", pause) };
        Build.Button("Resume", pause, ui, game.Pause);
        // The string passed to RetryLevelTrack and Click_Home_From_InGame names the screen the
        // button sits on: Pause, GoodJob, GameOver or EndGame.
        Build.Button("Retry", pause, ui, () => game.RetryLevelTrack("Pause"), () => game.NewGame());
        Build.Button("Home", pause, ui, () => game.home.Click_Home_From_InGame("Pause"));
        SoundButton("Sound", pause, ui, true, false, false);
    }

    static void EndOfLevel(Game3D game, Transform canvas, UI ui)
    {
        // Good Job and Game Over are not stored in Game3D's fields. SwitchPubType reaches them,
        // along with the ExtraTime button, through pansPt and pansGd, which share one array.
        GameObject goodJob = Build.Ui("GoodJob", canvas, false);
        // The order is: back to the game view, advance a level, then record the new level.
        Build.Button("Next", goodJob.transform, ui, game.GoInGame, () => game.BtnNext(true), game.NewLevelTrack);
        Build.Button("Retry", goodJob.transform, ui, () => game.RetryLevelTrack("GoodJob"), () => game.NewGame());
        Build.Button("Home", goodJob.transform, ui, () => game.home.Click_Home_From_InGame("GoodJob"));

        GameObject gameOver = Build.Ui("GameOver", canvas, false);
        Build.Label("Text", gameOver.transform, "Time's up!");
        Build.Button("Retry", gameOver.transform, ui, () => game.RetryLevelTrack("GameOver"), () => game.NewGame());
        Build.Button("Home", gameOver.transform, ui, () => game.home.Click_Home_From_InGame("GameOver"));
        AdvancedButton extraTime = Build.Button("ExtraTime", gameOver.transform, ui, game.ClickExtraTime);

        SwitchPubType pubType = Build.Obj<SwitchPubType>("PubType", canvas);
        pubType.pansPt = pubType.pansGd = new GameObject[] { goodJob, gameOver, extraTime.gameObject };

        game.endGame = Build.Ui("EndGame", canvas, false);
        game.txt_endGame = Build.Label("Text", game.endGame.transform);
        Build.Button("Rate", game.endGame.transform, ui, game.Click_EndGame_Rate);
        Build.Button("Home", game.endGame.transform, ui, () => game.home.Click_Home_From_InGame("EndGame"));
    }

    static void Settings(Game3D game, Home home, Transform canvas, UI ui)
    {
        GameObject settings = Build.Ui("Settings", canvas, false);
        Transform panel = settings.transform;
        SoundButton("Sound", panel, ui, true, false, false);
        SoundButton("Music", panel, ui, false, true, false);
        SoundButton("Effects", panel, ui, false, false, true);
        // An effects volume control driven by a slider. It starts at the stored pref_volSfx value,
        // so it needs the Prefs added by Managers.Create.
        SoundsBtnPlayerPref volume = Build.Ui<SoundsBtnPlayerPref>("EffectsVolume", panel);
        Preferences(volume, "pref_volSfx");
        volume.isGlobalBtn = false;
        volume.useSlider = true;
        volume.slider = Build.Slider("Slider", volume.transform);
        volume.slider.value = Prefs.Instance.pref_volSfx.val;
        Build.Button("Close", panel, ui, () => settings.SetActive(false));

        // Settings and then Daily are added to the home screen after Play.
        HomeButton("Settings", home.homeScreen.transform, ui, () => settings.SetActive(true));
        HomeButton("Daily", home.homeScreen.transform, ui, () => home.dailyChallenge.SetActive(true));
    }

    /// <summary>
    /// A home screen button: its image takes the state colours, and a bubble grows where it is
    /// pressed, clipped by its mask.
    /// </summary>
    static void HomeButton(string name, Transform parent, UI ui, UnityEngine.Events.UnityAction onClick)
    {
        // The button's own Image takes the state colours below, and Affected marks it as changed
        // by them.
        ButtonChangeChilds looks = Build.ColoredButton(name, parent, ui, onClick);
        looks.elements.Add(new ElementsChildColors
        {
            GElement = looks.gameObject.AddComponent<Image>(),
            NormalColor = new Color(0.2f, 0.6f, 0.9f),
            HighlightedColor = new Color(0.35f, 0.7f, 0.95f),
            PressedColor = new Color(0.15f, 0.45f, 0.7f),
            DisabledColor = Color.grey,
            Affected = true
        });
        // The Mask clips the bubble that needBubble enables to the button's shape.
        looks.mask = looks.gameObject.AddComponent<Mask>();
        looks.needBubble = true;
    }

    static void SoundButton(string name, Transform parent, UI ui, bool global, bool music, bool sfx)
    {
        AdvancedButton button = Build.Button(name, parent, ui);
        SoundsBtnPlayerPref pref = button.gameObject.AddComponent<SoundsBtnPlayerPref>();
        // The global flag takes priority, then music, otherwise effects, so Effects, with only sfx
        // set, uses pref_volSfx.
        Preferences(pref, global ? "pref_volGlob" : music ? "pref_volMus" : "pref_volSfx");
        pref.isGlobalBtn = global;
        pref.isMusicBtn = music;
        pref.isSfxBtn = sfx;
        pref.switchBtnState = true;
        pref.Btn = button.gameObject.AddComponent<Image>();
        pref.Icn = Build.Ui<Image>("Icon", button.transform);
        // BtnImages and IcnImages share one array of two blank sprites. Program.Show reports on
        // when Btn shows the first of them.
        pref.BtnImages = pref.IcnImages = new Sprite[] { Build.Blank(), Build.Blank() };
        button.onClick.AddListener(pref.OnClick);
    }

    static void Preferences(SoundsBtnPlayerPref pref, string field)
    {
        Prefs prefs = Prefs.Instance;
        // All four references point at the same Prefs instance. The field names match the Prefs
        // fields whose keys Managers set to those same names.
        pref.preference.script = pref.globalPreferences.script = pref.musicPreferences.script = pref.sfxPreferences.script = prefs;
        pref.preference.field = field;
        pref.globalPreferences.field = "pref_volGlob";
        pref.musicPreferences.field = "pref_volMus";
        pref.sfxPreferences.field = "pref_volSfx";
    }

    /// <summary>
    /// The debug objects Game's fields point at; shown only in the level browser.
    /// </summary>
    static void Debug(Game3D game, Transform canvas, UI ui, bool shown)
    {
        Transform debug = Build.Ui("Debug", canvas, shown).transform;
        game.txt_gameSize = Build.Label("Size", debug);
        game.txt_gameLevel = Build.Label("LevelNumber", debug);
        game.btnSizeLeft = Build.Button("SizeLeft", debug, ui, () => game.BtnChangeGameSize(false));
        game.btnSizeRight = Build.Button("SizeRight", debug, ui, () => game.BtnChangeGameSize(true));
        game.btn_classic = Build.Ui<ButtonChangeChilds>("Classic", debug);
        // Classic and Colors get a ButtonChangeChilds and an AdvancedButton added directly, so
        // neither gets the UI or the click sound that Build.Button assigns.
        game.btn_classic.gameObject.AddComponent<AdvancedButton>().onClick.AddListener(() => game.BtnChangeMode(true));
        game.btn_colors = Build.Ui<ButtonChangeChilds>("Colors", debug);
        game.btn_colors.gameObject.AddComponent<AdvancedButton>().onClick.AddListener(() => game.BtnChangeMode(false));
        Build.Button("LevelLeft", debug, ui, () => game.BtnChangeLevel(false));
        Build.Button("LevelRight", debug, ui, () => game.BtnChangeLevel(true));
        // Play hides the end-game screen before starting a new game. Next also hides it, then
        // returns to the game view and advances a level.
        Build.Button("Play", debug, ui, () => game.endGame.SetActive(false), () => game.NewGame());
        game.btn_next = Build.Button("Next", debug, ui, () => game.endGame.SetActive(false), game.GoInGame, () => game.BtnNext(true)).gameObject;
        // The check box fields get plain active objects here.
        game.checkBoxHoles = Build.Ui("Loop", debug);
        game.checkBoxTimer = Build.Ui("Timer", debug);
        game.checkBoxMixColors = Build.Ui("Mix", debug);
        game.pauseDEBUG = Build.Ui("PauseDebug", debug, false);
    }
}
