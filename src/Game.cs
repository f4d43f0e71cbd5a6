/*
 * Runs a grid-puzzle session: it holds the current level, grid size, mode and option flags, counts
 * the timer down in LateUpdate, and switches between the ingame, pause, good-job and game-over
 * panels. When levelsList is assigned, LoadLevelDatas reads a colon-separated row and sets size,
 * mode and options through property setters. Those setters then call the matching *Change
 * handlers, which only refresh buttons, checkboxes and the timer sound. Without a list, the Btn*
 * and Set* methods let the player pick size, mode, level and options by hand. BtnNext and
 * SetSolution both finish by calling Reset and then GenerateGame, which are empty virtual hooks
 * here. A lazily found singleton and static fields such as gameSize, the timers, game2D/game3D and
 * clickLocked are shared with the rest of the program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Meant to exist once per scene: Awake keeps the first instance and destroys any later duplicate.
/// </summary>
public class Game : MonoBehaviour
{
    public List<GameObject> slotsStock = new List<GameObject>();
    /// <summary>
    /// Analytics record for the current non-daily level, created by NewLevelTrack and passed to the
    /// pause, retry and next tracking calls.
    /// </summary>
    public CommonAnalytics.Level levelInfo = null;
    /// <summary>
    /// Analytics record for the current daily challenge, used in place of levelInfo whenever game3D
    /// is in daily mode.
    /// </summary>
    public CommonAnalytics.ModeLevel levelDailyInfo = null;


    /// <summary>
    /// One level per line. Whether this asset is assigned decides between list-driven play and
    /// manual play, and most methods branch on it.
    /// </summary>
    [Header("Game")]
    public TextAsset levelsList;
    /// <summary>
    /// Read instead of levelsList by LoadLevelDatas when solution or onTuto is set, using the same
    /// line index, so its rows must line up with levelsList.
    /// </summary>
    public TextAsset solucesList;

    /// <summary>
    /// Only counted by nbMaxDailyLevels. LoadLevelDatas reads the daily lists held by game3D
    /// instead.
    /// </summary>
    public TextAsset dailyLevelsList;
    public TextAsset dailySolucesList;

    [Range(3,10)]
    [Header("Settings")]
    public int minSize = 3;
    [Range(3,10)]
    public int maxSize = 10;

    public bool generateRandom = false;

    public Transform stock;
    public GameObject prefab_slot;

    /// <summary>
    /// The timer advances only while NbConnected &lt; NbTargets, so connecting every target stops
    /// the clock.
    /// </summary>
    public int NbTargets;
    public int NbConnected;
    public int minTargets = 5;
    public int maxTargets = 5;

    /// <summary>
    /// In manual play this bounds level stepping, keeping currentLevel within 1..sizeData.Length.
    /// When it is null, the level buttons do nothing.
    /// </summary>
    public string[] sizeData = null;
    /// <summary>
    /// 1-based. LoadLevelDatas reads line currentLevel - 1.
    /// </summary>
    public int currentLevel = 1;
    
    public GameObject btn_next;
    public ButtonChangeChilds btn_solution;
    /// <summary>
    /// SetSolution copies one of these two color sets into the first element of btn_solution to
    /// show whether the solution is on.
    /// </summary>
    public ColorState soluce_enabledColors;
    public ColorState soluce_disabledColors;
    public ButtonChangeChilds btn_classic;
    public ButtonChangeChilds btn_colors;

    public int minColors = 1;
    public int maxColors = 1;
    private GameSize _size;
    /// <summary>
    /// The setter acts only on a real change, so assigning the current value does not call
    /// sizeChange. Start pushes the initial value through once for that reason.
    /// </summary>
    public GameSize size
    {
        get { return _size; }
        set
        {
            // Skipping equal values keeps LoadLevelDatas from re-running handlers when consecutive
            // levels share a size.
            if (_size != value)
            {                
                _size = value;
                if (levelsList != null)
                    sizeChange(_size);
            }
        }
    }
    private GameMode _gameMode;
    /// <summary>
    /// Same change-only pattern as size: modeChange runs only when the value differs and a levels
    /// list is assigned.
    /// </summary>
    public GameMode gameMode
    {
        get
        {
            return _gameMode;
        }
        set
        {
            if (_gameMode != value)
            {                
                _gameMode = value;
                if (levelsList != null)
                    modeChange(_gameMode);
            }
        }
    }
    private bool _useLoop = false;
    /// <summary>
    /// Loop option, shown by checkBoxHoles. Set from the "Loop" flag of a level row, or toggled by
    /// SetHoles in manual play.
    /// </summary>
    public bool useLoop
    {
        get
        {
            return _useLoop;
        }
        set
        {
            if (_useLoop != value)
            {
                _useLoop = value;
                if (levelsList != null)
                    useLoopChange(_useLoop);
            }
        }
    }
    public GameObject checkBoxHoles;
    private bool _useTimer = false;
    /// <summary>
    /// Besides showing checkBoxTimer, a change here starts or stops the looping timer sound through
    /// useTimerChange when a levels list is assigned.
    /// </summary>
    public bool useTimer
    {
        get
        {
            return _useTimer;
        }
        set
        {
            if (_useTimer != value)
            {
                _useTimer = value;
                if (levelsList != null)
                    useTimerChange(_useTimer);
            }
        }
    }
    public GameObject checkBoxTimer;
    private bool _useMixColors = false;
    /// <summary>
    /// Mix-colors option, set from the "Mix" flag of a level row, or toggled by SetMixColors in
    /// manual play.
    /// </summary>
    public bool useMixColors
    {
        get
        {
            return _useMixColors;
        }
        set
        {
            if (_useMixColors != value)
            {
                _useMixColors = value;
                if (levelsList != null)
                    useMixColorsChange(_useMixColors);
            }
        }
    }
    public Color[] typeColor;
    public Color[] mix2Colors;
    public Color mix3Colors;
    public GameObject checkBoxMixColors;

    //Timer
    public static float maxTimer = 30f;    
    /// <summary>
    /// curTimer counts elapsed seconds upward toward maxTimer, and the display shows maxTimer -
    /// curTimer. Both are static, so every scene object sees the same clock. A finished reward
    /// video adds 30 to maxTimer.
    /// </summary>
    public static float curTimer = 30f;
    public Text txt_timer;
    public static float secondsPerTarget = 5f;
    public Text txt_levelIG;
    /// <summary>
    /// Set once a reward video has granted extra time.
    /// </summary>
    public static bool alreadyUsedExtraTime;

    public static bool targetColorsReady = false;
    /// <summary>
    /// True while a reward video plays, so OnApplicationPause does not open the pause menu over it.
    /// Cleared at the end of VideoRewardCallBack.
    /// </summary>
    public static bool isWatchingVideo = false;

    //Debug
    [Header("Debug")]
    public bool solution;
    public AdvancedButton btnSizeLeft;
    public AdvancedButton btnSizeRight;
    public Text txt_gameSize;
    /// <summary>
    /// Columns by rows, refreshed from size by GetSize. FindTargetID uses x as the row stride.
    /// </summary>
    public static Vector2 gameSize = new Vector2(5, 5);
    public Text txt_gameLevel;
    public Text txt_targets;

    //Des trucs pour la tuto !!!
    [Header("Tutorial")]
    public bool onTuto = false;
    public bool firstStepTuto = false;

    [Header("Ecrans")]
    public UI ui;
    public GameObject pauseDEBUG;
    public GameObject pause;
    public GameObject ingame;
    public GameObject goodJob;
    public GameObject gameOver;
    public GameObject puzzle;
    /// <summary>
    /// Extra-time ad button. It is disabled whenever no ad is ready.
    /// </summary>
    public AdvancedButton btn_UA;
    /// <summary>
    /// GamePaused treats any alpha below 1, for example during a fade, as paused.
    /// </summary>
    public CanvasGroup ingameAlpha;
    

    private static Game instance;
    /// <summary>
    /// Falls back to FindObjectOfType when read before Awake has run, and caches the result.
    /// </summary>
    public static Game Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Game>();
            }
            return instance;
        }
    }

    void Awake()
    {
        // A second component destroys itself and its whole GameObject, so only one copy of the
        // scene object survives.
        if (instance != null && instance != this)
        {
            Destroy(this);
            Destroy(gameObject);
        }
        else {
            instance = this;
        }
    }

    /// <summary>
    /// -1 marks "not counted yet". Once counted, the value is kept, so later edits to the assets
    /// are not picked up.
    /// </summary>
    static int _nbMaxLevels = -1;
    static int _nbMaxDailyLevels = -1;

    public static int nbMaxLevels
    {
        get
        {
            // A missing or empty file logs an error and returns 0 without caching, so the next
            // read checks again.
            if (Instance.levelsList == null || (Instance.levelsList != null && Instance.levelsList.text.Length == 0))
            {
                Debug.LogError("le fichier de levels est vide !!!!!!!!");
                return 0;
            }

            if (_nbMaxLevels == -1)
            {
                // Counts pieces split on '\n'. A trailing newline adds an empty piece, so "a\nb\n"
                // counts 3.
                _nbMaxLevels = Instance.levelsList.text.Split("\n".ToCharArray()).Length;
            }

            return _nbMaxLevels;
        }
    }
    public static int nbMaxDailyLevels
    {
        get
        {
            if (Instance.dailyLevelsList == null || (Instance.dailyLevelsList != null && Instance.dailyLevelsList.text.Length == 0))
            {
                Debug.LogError("le fichier de daily levels est vide !!!!!!!!");
                return 0;
            }

            if (_nbMaxDailyLevels == -1)
            {
                _nbMaxDailyLevels = Instance.dailyLevelsList.text.Split("\n".ToCharArray()).Length;
            }

            return _nbMaxDailyLevels;
        }
    }

    [Header("Other")]
    public static bool is3dScene = false;

    public static Game2D game2D;
    public static Game3D game3D;

    public static bool alreadyGJ = false;
    public static bool alreadyGO = false;

    /// <summary>
    /// Setters fire only on a change, so the initial field values have never reached the handlers.
    /// This pushes all five settings through them once.
    /// </summary>
    public virtual void Start()
    {
        modeChange(gameMode);
        sizeChange(size);
        useLoopChange(useLoop);
        useMixColorsChange(useMixColors);
        useTimerChange(useTimer);
    }

    /// <summary>
    /// While set, the LateUpdate timer, BtnNext and Pause all return early.
    /// </summary>
    public static bool clickLocked = false;

    /// <summary>
    /// Refreshes the size and level labels and clears the solution. The Set* calls use init=true,
    /// so they mirror the checkboxes without toggling anything. It then shows the ingame panel
    /// unless fromInitGame is set. BtnNext() with fromBtn false rebuilds the current level without
    /// advancing.
    /// </summary>
    public void NewGame(bool fromInitGame = false)
    {
        gameSize = GetSize();
        txt_gameSize.text = gameSize.x.ToString() + "x" + gameSize.y.ToString();
        txt_gameLevel.text = currentLevel.ToString();
        BtnChangeMode(gameMode == GameMode.Classic);
        
        solution = false;
        SetSolution(false);

        SetHoles(true);
        SetTimer(true);
        SetMixColors(true);

        if(!fromInitGame)
            GoInGame();

        BtnNext();
    }

    public virtual void LateUpdate()
    {
        // The timer stands still while paused, fading, UI-animating, click-locked or on the first
        // tutorial step.
        if (Game.GamePaused() || ui.inAnim || clickLocked || firstStepTuto)
            return;

        if (useTimer)
        {
            // Counting stops once the puzzle is solved, the time is used up, or the solution is
            // shown.
            if (NbConnected < NbTargets && curTimer < maxTimer && !solution)
            {
                curTimer += Time.deltaTime;
            }

            // Fraction of time left. For example, with maxTimer 30 and curTimer 12 it is 0.6, so
            // the label shows the remaining 18 seconds.
            if ((1.0f - curTimer / maxTimer) > 0f)
            {
                if (game3D != null && game3D.isDaily)
                {
                    game3D.txt_timerDaily.text = Utils.ToTimeMMSS(maxTimer - curTimer);
                }
                else
                {
                    txt_timer.text = Utils.ToTimeMMSS(maxTimer - curTimer);
                }
            }
            else
            {
                // Once the game-over panel is up, this return stops GameOver from firing again on
                // later frames.
                if (gameOver.activeSelf)
                    return;

                if (game3D != null && game3D.isDaily)
                {
                    game3D.txt_timerDaily.text = Utils.ToTimeMMSS(maxTimer - curTimer);
                }
                else
                {
                    // curTimer can overshoot maxTimer by up to one frame's deltaTime, so the
                    // normal label is forced to "0:00". The daily label formats the raw
                    // difference.
                    txt_timer.text = "0:00";
                }

                GameOver();
            }
        }
    }

    /// <summary>
    /// With fromBtn the solution flag is toggled; otherwise the current flag is only re-applied to
    /// the button colors (2D only). Switching it on records hint use in prefs and rebuilds the
    /// board. Because solution is then true, LoadLevelDatas reads the solutions file.
    /// </summary>
    public void SetSolution(bool fromBtn)
    {
        if (fromBtn)
            solution = !solution;

        //update btn colors
        if (game2D != null)
        {
            if (solution)
            {
                btn_solution.elements[0].NormalColor = soluce_enabledColors.NormalColor;
                btn_solution.elements[0].HighlightedColor = soluce_enabledColors.HighlightedColor;
                btn_solution.elements[0].PressedColor = soluce_enabledColors.PressedColor;
                btn_solution.elements[0].DisabledColor = soluce_enabledColors.DisabledColor;
            }
            else
            {
                btn_solution.elements[0].NormalColor = soluce_disabledColors.NormalColor;
                btn_solution.elements[0].HighlightedColor = soluce_disabledColors.HighlightedColor;
                btn_solution.elements[0].PressedColor = soluce_disabledColors.PressedColor;
                btn_solution.elements[0].DisabledColor = soluce_disabledColors.DisabledColor;
            }
            btn_solution.forceUpdate = true;
        }

        if (solution)
        {
            if(game3D != null)
            {
                if(game3D.isDaily)
                {
                    // Per-day flag, indexed by the daily level number derived from the launched
                    // date.
                    if(!Prefs.Instance.pref_dailyHintAlreadyAsked[dailyLvlID()])
                    {
                        Prefs.Instance.pref_dailyHintAlreadyAsked[dailyLvlID()] = true;
                    }
                }
                else
                {
                    // Keeps the highest level number on which a hint was used.
                    if(currentLevel > Prefs.Instance.pref_lastLevelWithHint.val)
                    {
                        Prefs.Instance.pref_lastLevelWithHint.val = currentLevel;
                    }
                }
            }
            
            // Counted every time the solution is switched on.
            Prefs.Instance.pref_nbHintUsed.val++;

            Reset();
            GenerateGame();
        }
    }
    /// <summary>
    /// Manual play only. It highlights one mode button, sets the mode and restarts at level 1. With
    /// a levels list the file decides the mode.
    /// </summary>
    public void BtnChangeMode(bool isClassic)
    {
        if (levelsList != null)
            return;

        if (isClassic)
        {
            btn_classic.stayActif = true;
            btn_classic.switchColors(ButtonChangeChilds.buttonState.pressed);
            btn_colors.stayActif = false;
            btn_colors.switchColors(ButtonChangeChilds.buttonState.normal);
            gameMode = GameMode.Classic;
            currentLevel = 1;
            txt_gameLevel.text = currentLevel.ToString();
        }
        else
        {
            btn_classic.stayActif = false;
            btn_classic.switchColors(ButtonChangeChilds.buttonState.normal);
            btn_colors.stayActif = true;
            btn_colors.switchColors(ButtonChangeChilds.buttonState.pressed);
            gameMode = GameMode.Colors;
            currentLevel = 1;
            txt_gameLevel.text = currentLevel.ToString();
        }
    }
    /// <summary>
    /// Manual play only. It steps through the GameSize values, staying within Size03x03..Size10x10.
    /// The size setter skips sizeChange without a list, so gameSize and the label are refreshed
    /// here.
    /// </summary>
    public void BtnChangeGameSize(bool increment)
    {
        if (levelsList != null)
            return;

        if (increment)
        {
            if (size != GameSize.Size10x10)
            {
                size = size + 1;
            }
        }
        else
        {
            if (size != GameSize.Size03x03)
            {
                size = size - 1;
            }
        }
        gameSize = GetSize();
        txt_gameSize.text = gameSize.x.ToString() + "x" + gameSize.y.ToString();
    }
    /// <summary>
    /// With a list, the level stays within 1..LevelsGenerator.maxLevels and the row is reloaded at
    /// once. In manual play the bound is sizeData.Length and nothing reloads until the next
    /// generation.
    /// </summary>
    public void BtnChangeLevel(bool increment)
    {
        if (levelsList != null)
        {
            if (increment)
            {
                if(currentLevel < LevelsGenerator.maxLevels)
                {
                    currentLevel++;
                }
            }
            else
            {
                if (currentLevel > 1)
                {
                    currentLevel--;
                }
            }
            LoadLevelDatas(currentLevel);
        }
        else
        {
            if (increment && sizeData != null)
            {
                if (currentLevel < sizeData.Length)
                {
                    currentLevel++;
                }
            }
            else if (sizeData != null)
            {
                if (currentLevel > 1)
                {
                    currentLevel--;
                }
            }
        }
        txt_gameLevel.text = currentLevel.ToString();
    }
    /// <summary>
    /// Steps by 10 and clamps. For example, going up from 95 with a maximum of 100 gives 100, and
    /// going down from 7 gives 1.
    /// </summary>
    public void BtnChangeLevelX10(bool increment)
    {
        if (levelsList != null)
        {
            if (increment)
            {
                if (currentLevel + 10 <= LevelsGenerator.maxLevels)
                {
                    currentLevel += 10;
                }
                else
                {
                    currentLevel = LevelsGenerator.maxLevels;
                }
            }
            else
            {
                if (currentLevel - 10 >= 1)
                {
                    currentLevel -= 10;
                }
                else
                {
                    currentLevel = 1;
                }
            }

            LoadLevelDatas(currentLevel);
        }
        else
        {
            if (increment && sizeData != null)
            {
                if (currentLevel + 10 <= sizeData.Length)
                {
                    currentLevel += 10;
                }
                else
                {
                    currentLevel = sizeData.Length;
                }
            }
            else if (sizeData != null)
            {
                if (currentLevel - 10 >= 1)
                {
                    currentLevel -= 10;
                }
                else
                {
                    currentLevel = 1;
                }
            }
        }
        txt_gameLevel.text = currentLevel.ToString();
    }

    /// <summary>
    /// Needs game3D to be set. The daily level number comes from the date being played.
    /// </summary>
    public int dailyLvlID()
    {
        return Calendar.GetLevelFromDate(game3D.curDayLaunched);
    }

    /// <summary>
    /// Creates a fresh analytics record for the level about to be played and reports it, choosing
    /// the daily or normal record.
    /// </summary>
    public void NewLevelTrack()
    {
        if(game3D != null && game3D.isDaily)
        {
            levelDailyInfo = new CommonAnalytics.ModeLevel("DailyChallenge", dailyLvlID());
            CommonAnalytics.TrackNewGame(levelDailyInfo);
        }
        else
        {
            levelInfo = new CommonAnalytics.Level(currentLevel);
            CommonAnalytics.TrackNewGame(levelInfo);
        }
    }

    /// <summary>
    /// "Pause" and "InGame" share the pause-retry event. Any other value is ignored.
    /// </summary>
    public void RetryLevelTrack(string from)
    {
        switch (from)
        {
            case "Pause":
            case "InGame":
                if(game3D != null && game3D.isDaily)
                    CommonAnalytics.TrackPauseRetry(levelDailyInfo);
                else CommonAnalytics.TrackPauseRetry(levelInfo);
                break;
            case "GoodJob":
                if (game3D != null && game3D.isDaily)
                    CommonAnalytics.TrackGoodJobRetry(levelDailyInfo);
                else CommonAnalytics.TrackGoodJobRetry(levelInfo);
                break;
            case "GameOver":
                if (game3D != null && game3D.isDaily)
                    CommonAnalytics.TrackGameOverRetry(levelDailyInfo);
                else CommonAnalytics.TrackGameOverRetry(levelInfo);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Restarts the looping timer sound when the timer option is on, hides pause and shows the
    /// ingame panel.
    /// </summary>
    public virtual void GoInGame()
    {
        if (useTimer)
        {
            Sounds.Instance.PlaySoundLoop(SFX.Timer, 0f);
        }
        
        if (is3dScene)
        {
            pause.SetActive(false);
        }
        else
        {
            pause.SetActive(false);
        }
        ingame.SetActive(true);
    }

    /// <summary>
    /// With fromBtn, it advances to the next level (or day) before rebuilding. Without it, it
    /// rebuilds the current level. Ignored while clickLocked is set.
    /// </summary>
    public virtual void BtnNext(bool fromBtn = false)
    {
        if (clickLocked)
            return;

        //regenere un niveau !!!
        if (fromBtn)
        {
            if (levelsList != null)
            {
                DateTime now = DateTime.Now;
                // Truncates to midnight so only the date is compared. The equality branch below
                // matches only if curDayLaunched also has a zero time of day.
                now = new DateTime(now.Year, now.Month, now.Day);
                //if en mode daily
                if (game3D != null && game3D.isDaily && game3D.curDayLaunched < now) //si mode daily et qu'on n'est pas au jour actuel
                {
                    CommonAnalytics.TrackGoodJobNext(levelDailyInfo);
                    game3D.curDayLaunched = game3D.curDayLaunched.AddDays(1);
                    currentLevel = dailyLvlID();
                }
                else if (game3D != null && game3D.isDaily && game3D.curDayLaunched == now)
                {
                    // Finishing today's challenge returns to the home screen instead of generating
                    // another level.
                    game3D.home.Click_Home_From_InGame("GoodJob");
                    return;
                }
                else if (game3D == null || (game3D != null && !game3D.isDaily))
                {
                    CommonAnalytics.TrackGoodJobNext(levelInfo);
                    // On the last level, currentLevel stays put and the same level is generated
                    // again.
                    if (currentLevel < LevelsGenerator.maxLevels)
                    {
                        currentLevel++;
                    }
                }
            }
            else
            {
                // Manual play: the next level in this size; after the last one, the next size at
                // level 1; after the last 10x10 level, it logs and stops without regenerating.
                if (sizeData != null && currentLevel < sizeData.Length)
                {
                    currentLevel++;
                }
                else if (sizeData != null && currentLevel == sizeData.Length && size < GameSize.Size10x10)
                {
                    BtnChangeGameSize(true);
                    currentLevel = 1;
                    txt_gameLevel.text = currentLevel.ToString();
                }
                else if (sizeData != null && currentLevel == sizeData.Length && size == GameSize.Size10x10)
                {
                    Debug.LogError("Plus de levels...");
                    return;
                }
            }
        }

        // The solution is cleared before rebuilding, so the next load reads the levels file rather
        // than the solutions file.
        solution = false;
        SetSolution(false);

        txt_gameLevel.text = currentLevel.ToString();
        // Resets the generator's consecutive-failure counter for the new board.
        LevelsGenerator.successivesFails = 0;
        Reset();
        GenerateGame();
    }

    /// <summary>
    /// Empty hook. BtnNext and SetSolution call Reset and then GenerateGame, in that order.
    /// </summary>
    public virtual void Reset()
    {
    }

    public virtual void CreateGrid()
    {
    }

    public virtual void GenerateGame()
    {
    }

    public virtual void LoadClassicGame(string sLevel)
    {
    }

    public virtual void LoadColorGame(string sLevel)
    {
    }

    //------------------------ Options methods    
    public virtual void CheckAllLinks()
    {
    }

    /// <summary>
    /// List mode only, and it just highlights the matching button. Unlike BtnChangeMode, it neither
    /// sets the mode nor resets the level.
    /// </summary>
    public void modeChange(GameMode value)
    {
        if (levelsList != null)
        {
            if (value == GameMode.Classic)
            {
                btn_classic.stayActif = true;
                btn_classic.switchColors(ButtonChangeChilds.buttonState.pressed);
                btn_colors.stayActif = false;
                btn_colors.switchColors(ButtonChangeChilds.buttonState.normal);
            }
            else
            {
                btn_classic.stayActif = false;
                btn_classic.switchColors(ButtonChangeChilds.buttonState.normal);
                btn_colors.stayActif = true;
                btn_colors.switchColors(ButtonChangeChilds.buttonState.pressed);
            }
        }
    }
    /// <summary>
    /// In list mode the size comes from the file, so both size arrows are disabled. gameSize and
    /// its label follow the new size.
    /// </summary>
    public void sizeChange(GameSize value)
    {
        if (levelsList == null)
            return;

        btnSizeLeft.interactable = btnSizeRight.interactable = false;

        gameSize = GetSize();
        txt_gameSize.text = gameSize.x.ToString() + "x" + gameSize.y.ToString();
    }
    public void useLoopChange(bool value)
    {
        if (levelsList == null)
            return;

        checkBoxHoles.SetActive(value);
    }
    /// <summary>
    /// The loop sound starts only when the ingame panel is visible, pause is hidden, and puzzle is
    /// absent or hidden. Turning the option off always stops the sound.
    /// </summary>
    public void useTimerChange(bool value)
    {
        if (levelsList == null)
            return;

        if (value && !pause.activeSelf && ingame.activeSelf)
        {
            if ((puzzle != null && !puzzle.activeSelf) || puzzle == null)
            {
                Sounds.Instance.PlaySoundLoop(SFX.Timer, 0f);
            }
        }
        if (!value)
        {
            Sounds.Instance.StopSoundLoop(SFX.Timer);            
        }
        checkBoxTimer.SetActive(value);
    }
    public void useMixColorsChange(bool value)
    {
        if (levelsList == null)
            return;

        checkBoxMixColors.SetActive(value);
    }

    /// <summary>
    /// The row's fields are split on ':'. Field 0 names the size, field 1 holds the mode and option
    /// flags as substrings, and field 3 goes to levelContent; field 2 is not read here. For
    /// example, "Size05x05:colorsTimer:..:.." gives 5x5, Colors, timer on, mix and loop off. The
    /// level must be within 1..line count, and the row needs at least four fields.
    /// </summary>
    public void LoadLevelDatas(int level)
    {
        TextAsset listLevels;

        if (game3D != null && game3D.isDaily)
            listLevels = (solution || onTuto) ? game3D.dailySolucesList : game3D.dailyLevelsList;
        else
            listLevels = (solution || onTuto) ? solucesList : levelsList;

        string[] lines = listLevels.text.Split("\n".ToCharArray());
        string line = lines[level-1];
        string[] datas = line.Split(":".ToCharArray());

        levelContent = datas[3];

        //On set
        switch (datas[0])
        {
            // An unrecognized size name leaves the current size unchanged.
            case "Size03x03": size = GameSize.Size03x03; break;
            case "Size04x04": size = GameSize.Size04x04; break;
            case "Size05x05": size = GameSize.Size05x05; break;
            case "Size06x06": size = GameSize.Size06x06; break;
            case "Size07x07": size = GameSize.Size07x07; break;
            case "Size08x08": size = GameSize.Size08x08; break;
            case "Size09x09": size = GameSize.Size09x09; break;
            case "Size10x10": size = GameSize.Size10x10; break;
        }

        // If neither "classic" nor "colors" appears, the previous mode is kept. The three options,
        // by contrast, are set on every load.
        if (datas[1].Contains("classic"))
        {
            gameMode = GameMode.Classic;
        }
        else if (datas[1].Contains("colors"))
        {
            gameMode = GameMode.Colors;
        }

        if (datas[1].Contains("Mix"))
            useMixColors = true;
        else
            useMixColors = false;

        if (datas[1].Contains("Loop"))
            useLoop = true;
        else
            useLoop = false;

        if (datas[1].Contains("Timer"))
            useTimer = true;
        else
            useTimer = false;
    }

    #region pause methods

    /// <summary>
    /// Sending the app to the background opens the pause menu, unless the debug pause is shown
    /// (3D), the menu is already open, play is not ingame, or a reward video is playing.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused && (
            (is3dScene && !pauseDEBUG.activeSelf) ||
            !is3dScene))
        {
            if (!pause.activeSelf && ingame.activeSelf && !isWatchingVideo)
            {
                Pause();
            }
        }
    }

    /// <summary>
    /// Toggles between the debug pause panel and the ingame panel, hiding the normal pause menu in
    /// both cases.
    /// </summary>
    public void DebugPause()
    {
        if (pauseDEBUG.activeSelf)
        {            
            pauseDEBUG.SetActive(false);
            pause.SetActive(false);
            ingame.SetActive(true);
        }
        else
        {            
            pauseDEBUG.SetActive(true);
            pause.SetActive(false);
            ingame.SetActive(false);
        }
    }
    /// <summary>
    /// Toggles the pause menu and mirrors the timer sound: resuming restarts it, pausing stops it.
    /// Only the 3D scene also tracks pause and resume. Ignored while clickLocked is set.
    /// </summary>
    public void Pause()
    {
        if (clickLocked)
            return;

        if(is3dScene)
        {
            if(pause.activeSelf)
            {
                if(useTimer)
                {
                    Sounds.Instance.PlaySoundLoop(SFX.Timer, 0f);
                }
                pause.SetActive(false);
                ingame.SetActive(true);

                if (game3D != null && game3D.isDaily)
                    CommonAnalytics.TrackPauseResume(levelDailyInfo);
                else CommonAnalytics.TrackPauseResume(levelInfo);
            }
            else
            {
                if (useTimer)
                {
                    Sounds.Instance.StopSoundLoop(SFX.Timer);
                }
                pause.SetActive(true);
                ingame.SetActive(false);

                if (game3D != null && game3D.isDaily)
                    CommonAnalytics.TrackPause(levelDailyInfo);
                else CommonAnalytics.TrackPause(levelInfo);
            }
        }
        else
        {
            if(pause.activeSelf)
            {
                if(useTimer)
                {
                    Sounds.Instance.PlaySoundLoop(SFX.Timer, 0f);
                }
                pause.SetActive(false);
                ingame.SetActive(true);
            }
            else
            {
                if(useTimer)
                {
                    Sounds.Instance.StopSoundLoop(SFX.Timer);
                }
                pause.SetActive(true);
                ingame.SetActive(false);
            }
        }
    }

    #endregion
    /// <summary>
    /// Stops the timer sound and swaps the ingame panel for the success panel.
    /// </summary>
    public virtual void GoodJob()
    {
        if(useTimer)
        {
            Sounds.Instance.StopSoundLoop(SFX.Timer);
        }
        
        goodJob.SetActive(true);
        ingame.SetActive(false);
    }

    /// <summary>
    /// The end-of-timer sound plays only when the timer option is on.
    /// </summary>
    public virtual void GameOver()
    {
        if (useTimer)
        {
            Sounds.Instance.StopSoundLoop(SFX.Timer);
            Sounds.Instance.PlaySound(SFX.EndTimer);
        }

        gameOver.SetActive(true);
        ingame.SetActive(false);
    }

    /// <summary>
    /// Plays a reward video when one is ready, with VideoRewardCallBack handling the outcome.
    /// Otherwise it disables the button. The analytics tag pads the level to four digits, so level
    /// 7 becomes "0007".
    /// </summary>
    public void ClickExtraTime()
    {
        if (VideoReward.Instance.IsReady())
        {
            isWatchingVideo = true;

            if (game3D != null && game3D.isDaily)
                CommonAnalytics.TrackUnityAds("GameOver/Continue/DailyChallenge/" + dailyLvlID().ToString("D4"));
            else
                CommonAnalytics.TrackUnityAds("GameOver/Continue/" + currentLevel.ToString("D4"));

            VideoReward.Instance.Show(VideoRewardCallBack);
        }
        else
        {
            btn_UA.interactable = false;
        }
    }

    /// <summary>
    /// Failed and skipped videos leave the timer alone and re-enable the button only if another ad
    /// is ready. A finished video adds 30 seconds: with curTimer at 30 and maxTimer raised to 60,
    /// 30 seconds remain. It then returns to play.
    /// </summary>
    public void VideoRewardCallBack(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Failed:
                if (game3D != null && game3D.isDaily)
                    CommonAnalytics.TrackUnityAdsFailed("GameOver/Continue/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else
                    CommonAnalytics.TrackUnityAdsFailed("GameOver/Continue/" + currentLevel.ToString("D4"));
                if (VideoReward.Instance.IsReady())
                {
                    btn_UA.interactable = true;
                }
                else
                {
                    btn_UA.interactable = false;
                }
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                if (game3D != null && game3D.isDaily)
                    CommonAnalytics.TrackUnityAdsSkipped("GameOver/Continue/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else
                    CommonAnalytics.TrackUnityAdsSkipped("GameOver/Continue/" + currentLevel.ToString("D4"));
                if (VideoReward.Instance.IsReady())
                {
                    btn_UA.interactable = true;
                }
                else
                {
                    btn_UA.interactable = false;
                }
                break;
            case UnityEngine.Advertisements.ShowResult.Finished:
                if (game3D != null && game3D.isDaily)
                    CommonAnalytics.TrackUnityAdsReward("GameOver/Continue/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else
                    CommonAnalytics.TrackUnityAdsReward("GameOver/Continue/" + currentLevel.ToString("D4"));

                alreadyUsedExtraTime = true;
                maxTimer += 30f;
                GoInGame();
                alreadyGO = false;
                break;
        }
        // Cleared for every result, so OnApplicationPause can open the pause menu again.
        isWatchingVideo = false;
    }

    #region others methods
    /// <summary>
    /// Manual play only. init mirrors useLoop on the checkbox; otherwise the option is toggled
    /// first.
    /// </summary>
    public void SetHoles(bool init = false)
    {
        if (levelsList != null)
            return;

        if(init)
        {
            checkBoxHoles.SetActive(useLoop);
        }
        else
        {
            useLoop = !useLoop;
            checkBoxHoles.SetActive(useLoop);
        }
    }
    /// <summary>
    /// Manual play only. Toggles the timer option unless init is set, then mirrors it on the
    /// checkbox. Virtual so the rest of the program can extend it.
    /// </summary>
    public virtual void SetTimer(bool init = false)
    {
        if (levelsList != null)
            return;

        if (!init)
        {
            useTimer = !useTimer;
        }
        checkBoxTimer.SetActive(useTimer);
    }
    /// <summary>
    /// Manual play only, with the same init-or-toggle pattern as SetHoles.
    /// </summary>
    public void SetMixColors(bool init = false)
    {
        if (levelsList != null)
            return;

        if (init)
        {
            checkBoxMixColors.SetActive(useMixColors);
        }
        else
        {
            useMixColors = !useMixColors;
            checkBoxMixColors.SetActive(useMixColors);
        }
    }

    /// <summary>
    /// Returns the neighbouring slot index in a row-major grid, or -1 when
    /// LevelsGenerator.CheckCanConnect refuses the move. On a 5-wide grid, slot 12 gives Top 7,
    /// Left 11, Bottom 17, Right 13.
    /// </summary>
    public static int FindTargetID(int slotID, Dir dir)
    {
        if (LevelsGenerator.CheckCanConnect(slotID, dir, (int)gameSize.x, (int)gameSize.y))
        {
            switch (dir)
            {
                case Dir.Top:
                    return slotID - (int)gameSize.x;
                case Dir.Left:
                    return slotID - 1;
                case Dir.Bottom:
                    return slotID + (int)gameSize.x;
                case Dir.Right:
                    return slotID + 1;
                default:
                    return -1;
            }
        }
        return -1;
    }
    #endregion
    /// <summary>
    /// Maps the size enum to a square grid. Any unlisted value falls back to 3x3.
    /// </summary>
    public static Vector2 GetSize()
    {
        switch (Instance.size)
        {
            case GameSize.Size03x03:
                return new Vector2(3, 3);                
            case GameSize.Size04x04:
                return new Vector2(4, 4);
            case GameSize.Size05x05:
                return new Vector2(5, 5);
            case GameSize.Size06x06:
                return new Vector2(6, 6);
            case GameSize.Size07x07:
                return new Vector2(7, 7);
            case GameSize.Size08x08:
                return new Vector2(8, 8);
            case GameSize.Size09x09:
                return new Vector2(9, 9);
            case GameSize.Size10x10:
                return new Vector2(10, 10);
            default:
                return new Vector2(3, 3);
        }
    }

    /// <summary>
    /// Counts as running only when the ingame panel is active and fully opaque, so fades and every
    /// other panel count as paused.
    /// </summary>
    public static bool GamePaused()
    {
        Game game = Game.Instance;

        if (game.ingame.activeSelf && game.ingameAlpha.alpha == 1f)
            return false;

        return true;
    }

    /// <summary>
    /// Field 3 of the last row read by LoadLevelDatas, shared statically with whatever builds the
    /// board.
    /// </summary>
    public static string levelContent;
}
