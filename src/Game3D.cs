/*
 * Runs a 3D grid puzzle in which slots are turned so that rivers run from a start slot, or from
 * colored source slots, to target slots, both in the classic level sequence and in a challenge
 * picked by day. Reset sends every slot back to a stock and restores the rotated board.
 * GenerateGame then builds the grid from that stock and decodes one level line into the slots,
 * taken from the levelsList data, from editor text files or from a generator. CheckAllLinks
 * recomputes every link from scratch and, once all targets are connected, CheckGoodJob waits for
 * the river animation before GoodJob records progress and statistics. The static Game.clickLocked
 * gates input and is set and cleared by the tutorial, the win sequence and game over. In daily
 * mode LoadWeekly steps one day at a time between the install day and today.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Builds on Game: fields such as gameSize, size, levelsList, ingame, stock, slotsStock and
/// NbTargets are not declared here and come from the base class.
/// </summary>
public class Game3D : Game
{
    [Header("Game3D")]
    public List<BtnSlot3D> btns = new List<BtnSlot3D>();
    /// <summary>
    /// Source slots of a Colors level, in the order they appear in the level line. CheckAllLinks
    /// gives every slot one sourcesChecked entry per element of this list.
    /// </summary>
    public List<BtnSlot3D> btnSources = new List<BtnSlot3D>();
    /// <summary>
    /// Pause labels: entries 0 and 1 show the level word and number in classic play, and entry 2
    /// shows the date in daily play.
    /// </summary>
    public Text[] txt_levelPause = new Text[2];
    public BtnSlot3D btnStart;
    public Camera cam3D;
    public Transform camPivot;
    public GameObject[] timerElements;
    public GameObject icn_videoHint;
    public Transform grid;
    public ParticleSystem goodJobFX;
    public ParticleSystem buissonFX;
    public List<BuissonCollider> buissons = new List<BuissonCollider>();
    /// <summary>
    /// Set once GoodJob has asked AskFor, so the second call that arrives through the AskFor
    /// callback goes straight to the rewards. Reset clears it.
    /// </summary>
    public bool alreadyCheckAskFor;

    public CanvasGroup[] ui_timer;
    public CanvasGroup ui_hint;
    public AdvancedButton btn_hint;

    [Header("EndGame")]
    public GameObject endGame;
    public Text txt_endGame;

    [Header("Daily UI")]
    public bool isDaily;
    public GameObject normalUI;
    public GameObject dailyUI;
    public Home home;
    public Text txt_timerDaily;
    public Text txt_levelDaily;
    public Text txt_targetDaily;
    public AdvancedButton btnLeft;
    public AdvancedButton btnRight;
    /// <summary>
    /// Day whose challenge is played. LoadWeekly moves it one day at a time, and Reset and
    /// LoadWeekly compare it with date-only values of the install day and today.
    /// </summary>
    public DateTime curDayLaunched = new DateTime();

    [Header("Rotate Cam")]
    public Slider sliderClassic;
    public CanvasGroup c_sliderClassic;
    public CheckOnSlider check_sliderClassic;
    public Slider sliderDaily;
    public CanvasGroup c_sliderDaily;
    public CheckOnSlider check_sliderDaily;
    public Transform baseGridParent;
    public Transform rotateParent;
    /// <summary>
    /// Captured in Awake so that Reset can undo any slider rotation and reparenting.
    /// </summary>
    Vector3 baseRotate;
    Vector3 baseRotateGrid;
    Vector3 basePoseGrid;

    [Header("Tuto")]
    public Transform tutoHand;
    /// <summary>
    /// Original parent of the tutorial hand, restored by Reset after StartTuto has moved the hand
    /// onto a slot.
    /// </summary>
    Transform handBaseParent;
    /// <summary>
    /// Slot indexes the tutorial hand should point at, one entry per tap needed, rebuilt by each
    /// StartTuto run.
    /// </summary>
    public static List<int> listTutoMoves = new List<int>();
    public static int maxNbTuto = 5; // Max number of Tutos we want to display
    public static int[] levelsTuto = new int[] { 1, 5, 12, 22, 28 }; //Levels where we want to display Tutos
    /// <summary>
    /// Stops a second button press from running BtnNext until delayShowGoodJob clears it at the
    /// next win.
    /// </summary>
    bool btnNextAlreadyClicked;

    /// <summary>
    /// Reset to 0 at the start of each CheckAllLinks pass. If it ends above 0 while the game screen
    /// is shown, the water loop sound plays for that many seconds.
    /// </summary>
    public static float timeAnimRivers = 0f;

    /// <summary>
    /// True from the start of a day switch in LoadWeekly until the end of SwitchLevel, so arrow
    /// taps in between are ignored.
    /// </summary>
    bool isSwitchingWeekly;

    /// <summary>
    /// Registers this instance in Game's statics so other code can reach it, and takes the result
    /// panels from the SwitchPubType found in the scene. The base transforms are stored before any
    /// rotation can change them.
    /// </summary>
    private void Awake()
    {
        Game.is3dScene = true;
        Game.game3D = this;

        var pubType = FindObjectOfType<SwitchPubType>();
        goodJob = pubType.GetPan(PanType.GoodJob);
        gameOver = pubType.GetPan(PanType.GameOver);
        btn_UA = pubType.GetPan(PanType.ExtraTime).GetComponent<AdvancedButton>();

        baseRotate = rotateParent.localEulerAngles;
        baseRotateGrid = grid.localEulerAngles;
        basePoseGrid = grid.localPosition;
        handBaseParent = tutoHand.parent;
    }

    /// <summary>
    /// Listener on the active mode's slider. It rotates the board about Y while that slider's group
    /// is fully opaque. Otherwise it pushes the slider back to the value its CheckOnSlider last
    /// recorded, so the drag has no effect.
    /// </summary>
    public void RotateGame(float value)
    {
        if ((isDaily && c_sliderDaily.alpha == 1 || !isDaily && c_sliderClassic.alpha == 1))
        {
            if (grid.parent != rotateParent)
            {
                // First rotation since Reset: the pivot is placed at the centre of the slot
                // layout, in slot units, using the (x, 0, -y) positions from CreateGrid. For a 5x5
                // grid that is (2, 0, -2). SetParent keeps world positions by default, so the grid
                // does not jump when it is attached.
                rotateParent.localPosition = new Vector3(gameSize.x / 2f - 0.5f, 0f, -(gameSize.y / 2f) + 0.5f);
                grid.SetParent(rotateParent);
            }
            // The slider range 0..1 maps to one full turn. Example: a value of 0.25 sets the Y
            // angle to the base angle minus 90 degrees.
            rotateParent.localEulerAngles = new Vector3(baseRotate.x, baseRotate.y + (-value) * 360f, baseRotate.z);
        }
        else if (isDaily && c_sliderDaily.alpha < 1)
            sliderDaily.value = check_sliderDaily.lastValue;
        else if (!isDaily && c_sliderClassic.alpha < 1)
            sliderClassic.value = check_sliderClassic.lastValue;
    }

    /// <summary>
    /// Switches the music, shows either the daily UI or the normal UI, and hides the home daily
    /// panel and any result panel left from earlier play. It then resets only the active mode's
    /// slider check.
    /// </summary>
    public override void GoInGame()
    {
        Sounds.Instance.StopMusic(Music.Home, 0.5f);
        Sounds.Instance.PlayMusic(Music.InGame, 0);

        base.GoInGame();

        normalUI.SetActive(!isDaily);
        dailyUI.SetActive(isDaily);
        home.dailyChallenge.SetActive(false);
        goodJob.SetActive(false);
        gameOver.SetActive(false);
        if (isDaily)
            check_sliderDaily.Reset();
        else
            check_sliderClassic.Reset();
    }

    public override void BtnNext(bool fromBtn = false)
    {
        if (Game.clickLocked)
        {
            return;
        }

        // Only presses from the button are deduplicated. Calls with fromBtn false always go
        // through.
        if (fromBtn && btnNextAlreadyClicked)
            return;

        btnNextAlreadyClicked = true;

        base.BtnNext(fromBtn);

        txt_levelIG.text = TextManager.translate["res_level"].Replace("%1s", currentLevel.ToString());
        // Removes the placeholder together with the space before it, so the first pause label
        // shows only the level word.
        txt_levelPause[0].text = TextManager.translate["res_level"].Replace(" %1s", string.Empty);
        txt_levelPause[1].text = currentLevel.ToString();
        // One upper-cased year-month-day string serves both the daily pause label and the daily
        // header.
        txt_levelPause[2].text = txt_levelDaily.text = Calendar.GetStringDate(curDayLaunched, DayFormat.YearMonthDay).ToUpper();

        if (isDaily)
        {
            txt_levelPause[0].gameObject.SetActive(false);
            txt_levelPause[1].gameObject.SetActive(false);
            txt_levelPause[2].gameObject.SetActive(true);
        }
        else
        {
            txt_levelPause[0].gameObject.SetActive(true);
            txt_levelPause[1].gameObject.SetActive(true);
            txt_levelPause[2].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the level to an empty state before the next GenerateGame. Slots go back to the
    /// stock, the board rotation and the slider listeners are restored, the daily arrows are set,
    /// and the per-level flags and counters are zeroed.
    /// </summary>
    public override void Reset()
    {
        // Tutorial flags are recomputed only while the game screen is active. Otherwise they keep
        // their previous values.
        if (ingame.activeSelf)
        {
            Game.Instance.firstStepTuto = Game.Instance.onTuto = false;

            // The tutorial reads its moves from the level lists, so there is none without them.
            if (!isDaily && levelsList != null)
                for (int i = 0; i < maxNbTuto; i++)
                    if (Game.Instance.currentLevel == levelsTuto[i] && Prefs.Instance.pref_tutoDone[i] == 0)
                    {
                        // A level is a tutorial level only if it is listed in levelsTuto and its
                        // matching pref_tutoDone entry is still 0, so each tutorial shows until
                        // that level is won once. levelsTuto and pref_tutoDone are indexed by the
                        // same i up to maxNbTuto.
                        Game.Instance.firstStepTuto = Game.Instance.onTuto = true;
                        break;
                    }
        }

        // Stops any water loop that CheckAllLinks started for the previous board.
        Sounds.Instance.StopSoundLoop(SFX.Water);

        tutoHand.SetParent(handBaseParent);
        tutoHand.gameObject.SetActive(false);

        buissons.Clear();

        Game.clickLocked = false;
        sliderClassic.interactable = sliderDaily.interactable = !Game.clickLocked;

        // The video icon on the hint button shows only when no hint was taken for this level and a
        // rewarded video is ready.
        if (check_HintAlreadyAsked())
            icn_videoHint.SetActive(false);
        else
            icn_videoHint.SetActive(VideoReward.Instance.IsReady());

        // Listeners are removed before the values are zeroed so that resetting the sliders does
        // not call RotateGame. Only the active mode's slider gets the listener back below.
        sliderClassic.onValueChanged.RemoveAllListeners();
        sliderDaily.onValueChanged.RemoveAllListeners();

        sliderClassic.value = sliderDaily.value = 0f;

        if (isDaily)
            check_sliderDaily.Reset();
        else
            check_sliderClassic.Reset();

        // Undoes RotateGame: the pivot angle is restored and the grid returns to its original
        // parent, position and angle.
        rotateParent.localEulerAngles = baseRotate;
        grid.SetParent(baseGridParent);
        grid.localPosition = basePoseGrid;
        grid.localEulerAngles = baseRotateGrid;

        if (isDaily)
        {
            sliderDaily.onValueChanged.AddListener(RotateGame);

            // Both dates are cut to midnight so that the comparisons below work on whole days.
            DateTime startDate = Prefs.Instance.pref_installDate.val;
            startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
            DateTime nowDate = DateTime.Now;
            nowDate = new DateTime(nowDate.Year, nowDate.Month, nowDate.Day);

            // The install day and today bound the days. If the launched day is both, neither arrow
            // works. On or before the install day only the right arrow works. On or after today
            // only the left arrow works. In between, both work. These are the limits LoadWeekly
            // enforces.
            if (curDayLaunched == startDate && curDayLaunched == nowDate)
                btnRight.interactable = btnLeft.interactable = false;
            else if ((curDayLaunched <= startDate && curDayLaunched != nowDate))
            {
                btnLeft.interactable = false;
                btnRight.interactable = true;
            }
            else if (curDayLaunched >= nowDate && curDayLaunched != startDate)
            {
                btnLeft.interactable = true;
                btnRight.interactable = false;
            }
            else
                btnLeft.interactable = btnRight.interactable = true;
        }
        else
            sliderClassic.onValueChanged.AddListener(RotateGame);

        // Every slot goes back to the stock as an empty, unlinked slot. CreateGrid takes slots
        // from slotsStock before it instantiates any new ones.
        for (int i = 0; i < btns.Count; i++)
        {
            btns[i].transform.SetParent(stock);
            btns[i].type = SlotType.Empty;
            btns[i].SpType = SlotSpType.Empty;
            btns[i].linkedToStart = false;
            slotsStock.Add(btns[i].gameObject);
        }
        btnStart = null;

        NbTargets = minTargets = maxTargets = 0;

        // Clearing these once-per-level flags lets GameOver and CheckGoodJob run again on the next
        // level.
        alreadyUsedExtraTime = alreadyGJ = alreadyGO = false;
        if (goodJobFX.isPlaying)
            goodJobFX.Stop();

        btns.Clear();

        alreadyCheckAskFor = false;
    }

    /// <summary>
    /// Lays out gameSize.x by gameSize.y slots row by row under grid. It reuses stocked slots first
    /// and instantiates prefab_slot only when the stock runs out, then places the camera for the
    /// board size.
    /// </summary>
    public override void CreateGrid()
    {
        for (int y = 0; y < gameSize.y; y++)
        {
            for (int x = 0; x < gameSize.x; x++)
            {
                GameObject instantiatedItem = null;

                if (slotsStock.Count > 0)
                {
                    instantiatedItem = slotsStock[0];
                    slotsStock.RemoveAt(0);
                }
                else
                {
                    instantiatedItem = (GameObject)Instantiate(prefab_slot,
                                                  Vector3.zero,
                                                  Quaternion.identity);
                }

                instantiatedItem.transform.SetParent(grid);
                instantiatedItem.transform.localPosition = new Vector3(x, 0f, -y);
                instantiatedItem.transform.localScale = Vector3.one;

                var instantiated = instantiatedItem.GetComponent<BtnSlot3D>();
                // The ID is row-major, matching GetSlot. Example: on a 4-wide grid, the slot at x
                // 1, y 2 gets ID 9 and sits at local (1, 0, -2).
                instantiated.slotID = y * (int)gameSize.x + x;

                instantiated.CheckNeighbours();
                instantiated.sourcesLinked.Clear();

                btns.Add(instantiated);
            }
        }
        // Stocked slots this grid did not need are destroyed rather than kept in the pool.
        if (slotsStock.Count > 0)
        {
            foreach (GameObject g in slotsStock)
                Destroy(g);
            slotsStock.Clear();
        }

        SetCamera();
    }

    /// <summary>
    /// Places the camera pivot over the board. Depth and height grow with a per-size distance, and
    /// the back offset differs for odd and even board heights.
    /// </summary>
    public void SetCamera()
    {
        float dist = 0f;
        // Any size not listed here leaves dist at 0.
        switch (size)
        {
            case GameSize.Size03x03:
                dist = 2.5f;
                break;

            case GameSize.Size04x04:
                dist = 3f;
                break;

            case GameSize.Size05x05:
                dist = 4.5f;
                break;

            case GameSize.Size06x06:
                dist = 5f;
                break;

            case GameSize.Size07x07:
                dist = 6.5f;
                break;

            case GameSize.Size08x08:
                dist = 7f;
                break;

            case GameSize.Size09x09:
                dist = 8.5f;
                break;

                case GameSize.Size10x10:
                dist = 9f;
                break;
        }
        // Example 5x5, odd height: dist 4.5 gives (2, 4.5+2.5+1 = 8, -4.5-2.5+4.5/2.5 = -5.2).
        // Example 4x4, even height: dist 3 gives (1.5, 6, -3-2+1 = -4).
        camPivot.localPosition = new Vector3(gameSize.x / 2f - 0.5f, dist + gameSize.y / 2f + 1f, -dist - gameSize.y / 2f + dist / (gameSize.y % 2f == 0f ? 3f : 2.5f));
    }

    /// <summary>
    /// Builds the level that Reset left empty. It locks or unlocks input for the tutorial, builds
    /// the grid, decodes or generates the slots, and finally hides the squirrel in one of the
    /// bushes.
    /// </summary>
    public override void GenerateGame()
    {
        // During a tutorial, input and both sliders are locked and the hint is hidden until
        // StartTuto finishes.
        if (onTuto)
        {
            Game.clickLocked = true;
            sliderClassic.interactable = sliderDaily.interactable = !Game.clickLocked;
            btn_hint.interactable = false;
            ui_hint.alpha = 0;
        }
        else
        {
            btn_hint.interactable = true;
            ui_hint.alpha = 1;
        }

        // Shipped-data branch: the grid is built before a loader runs, because both loaders index
        // btns by token position.
        if (levelsList != null)
        {
            LoadLevelDatas(currentLevel);

            gameSize = GetSize();

            CreateGrid();

            SetTimer(true);

            // Set before decoding. LoadColorGame sets it back to false at its end.
            targetColorsReady = true;

            switch (gameMode)
            {
                case GameMode.Classic:
                    btnStart = null;
                    LoadClassicGame(levelContent);
                    break;

                case GameMode.Colors:
                    btnSources.Clear();
                    LoadColorGame(levelContent);
                    break;
            }
        }
        else
        {
            CreateGrid();

            switch (gameMode)
            {
                case GameMode.Classic:
                    targetColorsReady = true;
                    btnStart = null;
                    if (!generateRandom)
                    {
                        // Editor-only source. Example: Size05x05, classic mode, loops on and
                        // mixing off reads Application.dataPath +
                        // /Editor/LevelsData/Levels/Size05x05/classicLoop.txt. Solution or
                        // tutorial mode reads from the Soluces folder instead.
                        string path = "/Editor/LevelsData/" + (solution || onTuto ? "Soluces" : "Levels") + "/" + size.ToString()
                                            + "/" + gameMode.ToString().ToLower() + (useLoop ? "Loop" : "")
                                            + (useMixColors ? "Mix" : "");

                        string text = System.IO.File.ReadAllText(Application.dataPath + path + ".txt");
                        if (!string.IsNullOrEmpty(text))
                            sizeData = text.Split("\n".ToCharArray());

                        // A level number past the last line is only logged, and no slots are
                        // decoded.
                        if (text == null || (text != null && Instance.currentLevel > sizeData.Length))
                        {
                            Debug.LogError("Level " + Instance.currentLevel + " doesn't exist");
                        }
                        else
                        {
                            levelContent = sizeData[currentLevel - 1];

                            LoadClassicGame(levelContent);
                        }
                    }
                    // A random generator builds the level instead of a file.
                    if (generateRandom)
                        LevelsGenerator.Instance.GenerateClassicGame();
                    break;

                case GameMode.Colors:
                    btnSources.Clear();
                    // Sets the color range for the board size. A size not listed, such as 10x10,
                    // keeps the range last set.
                    switch (size)
                    {
                        case GameSize.Size03x03:
                            minColors = 1;
                            maxColors = 2;
                            break;

                        case GameSize.Size04x04:
                            minColors = 1;
                            maxColors = 3;
                            break;

                        case GameSize.Size05x05:
                            minColors = 2;
                            maxColors = 3;
                            break;

                        case GameSize.Size06x06:
                            minColors = 2;
                            maxColors = 3;
                            break;

                        case GameSize.Size07x07:
                            minColors = 2;
                            maxColors = 3;
                            break;

                        case GameSize.Size08x08:
                            minColors = 2;
                            maxColors = 4;
                            break;

                        case GameSize.Size09x09:
                            minColors = 3;
                            maxColors = 4;
                            break;
                    }

                    
                    if (!generateRandom)
                    {
                        string path = "/Editor/LevelsData/" + (solution || onTuto ? "Soluces" : "Levels") + "/" + size.ToString()
                                            + "/" + gameMode.ToString().ToLower() + (useLoop ? "Loop" : "")
                                            + (useMixColors ? "Mix" : "");

                        string text = System.IO.File.ReadAllText(Application.dataPath + path + ".txt");
                        if (!string.IsNullOrEmpty(text))
                            sizeData = text.Split("\n".ToCharArray());

                        if (text == null || (text != null && currentLevel > sizeData.Length))
                        {
                            Debug.LogError("Level " + currentLevel + " doesn't exist");
                        }
                        else
                        {
                            targetColorsReady = true;

                            levelContent = sizeData[currentLevel - 1];

                            LoadColorGame(levelContent);
                        }
                    }
                    if (generateRandom)
                    {
                        // Stays false for a generated color level, unlike the file branch above.
                        targetColorsReady = false;
                        LevelsGenerator.Instance.GenerateColorGame();
                    }
                    break;
            }
        }

        // One bush among those found in the scene gets the squirrel, chosen uniformly. Example:
        // the integer Random.Range excludes its upper bound, so with 4 bushes squirrelID is 0..3.
        // If no bush is found, the loop does nothing.
        BuissonCollider[] foundBuissons = FindObjectsOfType<BuissonCollider>();
        int squirrelID = UnityEngine.Random.Range(0, foundBuissons.Length);

        for (int i = 0; i < foundBuissons.Length; i++)
        {
            if (i == squirrelID)
                foundBuissons[i].containSquirell = true;
            else
                foundBuissons[i].containSquirell = false;

            // Reset clears this list, so after a Reset it holds only the bushes found here.
            buissons.Add(foundBuissons[i]);
        }



    }

    /// <summary>
    /// Decodes a classic level line. Tokens separated by '_' map in order to btns, so token j is
    /// slot j in row-major order. Each token's first three characters are single digits for the
    /// slot type, the special role (1 start, 2 target) and the rotation.
    /// </summary>
    public override void LoadClassicGame(string sLevel)
    {
        string[] levelData = sLevel.Split("_".ToCharArray());

        for (int j = 0; j < levelData.Length; j++)
        {
            int type = int.Parse(levelData[j].Substring(0, 1));
            int spData = int.Parse(levelData[j].Substring(1, 1));
            int rotate = int.Parse(levelData[j].Substring(2, 1));

            if (useLoop)
            {
                // The loop field starts at character 4. It is 11 characters of four
                // comma-separated slot IDs in the order top, left, bottom, right, where "-1" means
                // no link.
                string[] loopsData = levelData[j].Substring(4, 11).Split(",".ToCharArray());
                btns[j].pathesParams.top.nextSlotID = loopsData[0] == "-1" ? -1 : int.Parse(loopsData[0]);
                btns[j].pathesParams.left.nextSlotID = loopsData[1] == "-1" ? -1 : int.Parse(loopsData[1]);
                btns[j].pathesParams.bottom.nextSlotID = loopsData[2] == "-1" ? -1 : int.Parse(loopsData[2]);
                btns[j].pathesParams.right.nextSlotID = loopsData[3] == "-1" ? -1 : int.Parse(loopsData[3]);

                btns[j].SetBordures();
            }

            // A later start token replaces an earlier one as btnStart. Each target token adds one
            // to NbTargets.
            if (spData == 1)
            {
                btnStart = btns[j];
            }
            else if (spData == 2)
            {
                NbTargets++;
            }

            btns[j].type = (SlotType)type;
            btns[j].SpType = (SlotSpType)spData;

            btns[j].Init(true, rotate);
        }

        if (Instance.useTimer)
        {
            // Example: with 25 slots, 3 targets and secondsPerTarget at 10, maxTimer is 10*3 + 22
            // = 52.
            maxTimer = secondsPerTarget * NbTargets + (btns.Count - NbTargets);
            curTimer = 0f;
        }

        CheckAllLinks();
    }

    /// <summary>
    /// Decodes a color level line. It matches LoadClassicGame except that character 3 holds the
    /// slot color, which shifts the loop field to start at 5, and start tokens become color sources
    /// instead of btnStart.
    /// </summary>
    public override void LoadColorGame(string sLevel)
    {
        string[] levelData = sLevel.Split("_".ToCharArray());

        for (int j = 0; j < levelData.Length; j++)
        {
            int type = int.Parse(levelData[j].Substring(0, 1));
            int spData = int.Parse(levelData[j].Substring(1, 1));
            int rotate = int.Parse(levelData[j].Substring(2, 1));
            int color = int.Parse(levelData[j].Substring(3, 1));

            btns[j].mainColor = (SlotTargetColor)color;

            if (spData == 1)
            {
                // The source takes its color from its own mainColor and is added to btnSources in
                // line order.
                btns[j].sourceColor = btns[j].ConvertEnumToColor(btns[j].mainColor);
                btnSources.Add(btns[j]);
            }
            else if (spData == 2)
            {
                NbTargets++;
            }

            if (useLoop)
            {
                string[] loopsData = levelData[j].Substring(5, 11).Split(",".ToCharArray());
                btns[j].pathesParams.top.nextSlotID = loopsData[0] == "-1" ? -1 : int.Parse(loopsData[0]);
                btns[j].pathesParams.left.nextSlotID = loopsData[1] == "-1" ? -1 : int.Parse(loopsData[1]);
                btns[j].pathesParams.bottom.nextSlotID = loopsData[2] == "-1" ? -1 : int.Parse(loopsData[2]);
                btns[j].pathesParams.right.nextSlotID = loopsData[3] == "-1" ? -1 : int.Parse(loopsData[3]);

                btns[j].SetBordures();
            }

            btns[j].type = (SlotType)type;
            btns[j].SpType = (SlotSpType)spData;

            btns[j].Init(true, rotate);
        }

        if (Instance.useTimer)
        {
            maxTimer = secondsPerTarget * NbTargets + (btns.Count - NbTargets);
            curTimer = 0f;
        }

        targetColorsReady = false;

        CheckAllLinks();
    }

    /// <summary>
    /// Recomputes links from scratch. It clears every slot's link state, propagates from btnStart
    /// (classic) or from each source (colors), colors the rest, checks the targets and updates the
    /// counters. Equal counts start the win sequence.
    /// </summary>
    public override void CheckAllLinks()
    {
        NbConnected = 0;
        timeAnimRivers = 0f;
        for (int i = 0; i < btns.Count; i++)
        {
            btns[i].alreadyChecked = false;
            btns[i].linkedToStart = false;
            btns[i].delayAnimRiver = 0f;

            if (gameMode == GameMode.Colors)
            {
                btns[i].nbColorChecked = 0;
                btns[i].colorChecked = false;

                btns[i].pathesParams.top.sourcesLinked.Clear();
                btns[i].pathesParams.top.pathColor = SlotTargetColor.None;

                btns[i].pathesParams.left.sourcesLinked.Clear();
                btns[i].pathesParams.left.pathColor = SlotTargetColor.None;

                btns[i].pathesParams.bottom.sourcesLinked.Clear();
                btns[i].pathesParams.bottom.pathColor = SlotTargetColor.None;

                btns[i].pathesParams.right.sourcesLinked.Clear();
                btns[i].pathesParams.right.pathColor = SlotTargetColor.None;

                btns[i].sourcesLinked.Clear();
                btns[i].sourcesChecked.Clear();
                // One false entry per source, at the same index as btnSources.
                for (int j = 0; j < btnSources.Count; j++)
                    btns[i].sourcesChecked.Add(false);
            }
        }

        switch (gameMode)
        {
            case GameMode.Classic:
                // Classic mode needs btnStart to be set, which LoadClassicGame does from a token
                // whose role digit is 1.
                btnStart.CheckLinked();
                btnStart.SetColor();
                break;

            case GameMode.Colors:

                for (int i = 0; i < btnSources.Count; i++)
                {
                    btnSources[i].SetStartColor();
                    // Each source lists itself as its own linked source before propagation starts.
                    btnSources[i].sourcesLinked.Add(btnSources[i]);
                    btnSources[i].CheckLinked();
                    btnSources[i].SetColor();
                }

                break;
            default:
                break;
        }

        // Slots the propagation did not mark still get SetColor, so every slot is colored on each
        // pass.
        for (int i = 0; i < btns.Count; i++)
        {
            if (!btns[i].linkedToStart)
                btns[i].SetColor();
        }

        if (timeAnimRivers > 0 && ingame.activeSelf)
        {
            Sounds.Instance.PlaySoundLoopFor(SFX.Water, 0f, 0f, timeAnimRivers);
        }

        for (int i = 0; i < btns.Count; i++)
        {
            if (btns[i].SpType == SlotSpType.End)
                btns[i].CheckTargetReady();
        }

        txt_targets.text = NbConnected + "/" + NbTargets;
        txt_targetDaily.text = txt_targets.text;

        // Equal counts start the win check. A level with no targets matches at 0/0 at once.
        if (NbConnected == NbTargets)
        {
            CheckGoodJob();
        }

        // Runs while firstStepTuto is set. StartTuto clears the flag before its own CheckAllLinks
        // call, so the tutorial starts only once.
        if (firstStepTuto)
        {
            StartCoroutine(StartTuto());
        }

    }

    /// <summary>
    /// Works out the tutorial from the level and solution data. It compares each slot's starting
    /// rotation with its solution rotation, turns the slots back, and queues one hand move per tap
    /// needed. It then shows the hand on the first queued slot and unlocks input.
    /// </summary>
    IEnumerator StartTuto()
    {
        yield return new WaitForSeconds(1f);

        // Both levelsList and solucesList are read at line currentLevel - 1 and split on ':'.
        // Field 3 holds the slot tokens, and only the rotation digit (character 2) of each token
        // is used.
        string[] allLevels = levelsList.text.Split("\n".ToCharArray());
        string curLevelDatas = allLevels[currentLevel - 1];
        string[] _lDatas = curLevelDatas.Split(":".ToCharArray());
        string lData = _lDatas[3];
        string[] curLevelData = lData.Split("_".ToCharArray());

        List<int> startRotates = new List<int>();
        for (int i = 0; i < curLevelData.Length; i++)
        {
            startRotates.Add(int.Parse(curLevelData[i].Substring(2, 1)));
        }

        string[] allSoluces = solucesList.text.Split("\n".ToCharArray());
        string curSoluceDatas = allSoluces[currentLevel - 1];
        string[] _sDatas = curSoluceDatas.Split(":".ToCharArray());
        string sData = _sDatas[3];
        string[] curSoluceData = sData.Split("_".ToCharArray());
        List<int> nbRotates = new List<int>();
        listTutoMoves.Clear();

        for (int j = 0; j < curSoluceData.Length; j++)
        {
            int soluceRotate = int.Parse(curSoluceData[j].Substring(2, 1));
            int nbTotal = startRotates[j] - soluceRotate;
            // Brings a negative difference back into 0..3. Example: start 1, solution 3 gives -2;
            // the integer division -2/4 is 0, so 4*(0+1) is added and the result is 2.
            if (nbTotal < 0)
                nbTotal += 4 * (Mathf.Abs(Mathf.CeilToInt(nbTotal / 4)) + 1);
            nbRotates.Add(nbTotal);
        }

        for (int i = 0; i < nbRotates.Count; i++)
        {
            // Example: a difference of 1 gives 3 reverse turns, 2 gives 2, and 0 gives 0.
            int nbReverses = (4 - nbRotates[i]) % 4;

            btns[i].TurnReverse(nbReverses);

            // For a straight slot only the parity of the count is kept for hand moves, so 2 turns
            // need no tap and 3 need one.
            if (btns[i].type == SlotType.Straight)
                nbReverses %= 2;

            if (nbReverses > 0)
                for (int j = 0; j < nbReverses; j++)
                    listTutoMoves.Add(i);
        }

        yield return new WaitForSeconds(2f);

        // The hand is parented to the first slot in the move list and centred on it.
        if (listTutoMoves.Count > 0)
        {
            tutoHand.SetParent(btns[listTutoMoves[0]].transform);
            tutoHand.localPosition = Vector3.zero;
            tutoHand.localScale = Vector3.one;
            tutoHand.gameObject.SetActive(true);
        }

        // firstStepTuto is cleared before CheckAllLinks, so this pass reflects the turned slots
        // and does not start another tutorial.
        firstStepTuto = false;

        Game.clickLocked = false;
        sliderClassic.interactable = sliderDaily.interactable = !Game.clickLocked;

        Game.game3D.CheckAllLinks();
    }

    /// <summary>
    /// Daily levels keep one flag per daily ID. Classic play compares with the single stored
    /// pref_lastLevelWithHint value, so only one classic level at a time counts as already hinted.
    /// </summary>
    public bool check_HintAlreadyAsked()
    {
        if (isDaily)
        {
            if (Prefs.Instance.pref_dailyHintAlreadyAsked[dailyLvlID()])
                return true;
            return false;
        }

        if (Prefs.Instance.pref_lastLevelWithHint.val == currentLevel)
            return true;

        return false;
    }

    /// <summary>
    /// Shows the solution through SetSolution, unless input is locked.
    /// </summary>
    public void BtnSolution()
    {
        if (Game.clickLocked) return;

        SetSolution(true);
    }

    /// <summary>
    /// The hint button, shut while clicks are locked: a hint already taken for this level shows the
    /// solution again; else a ready video is watched and VideoSolutionCallBack decides; else the
    /// sliding puzzle opens over the level.
    /// </summary>
    public void ClickHint()
    {
        if (Game.clickLocked) return;

        if (check_HintAlreadyAsked())
            BtnSolution();
        else if (VideoReward.Instance.IsReady())
        {
            // Raised before the video is shown and cleared in VideoSolutionCallBack whatever the
            // result.
            Game.isWatchingVideo = true;

            if (isDaily)
                CommonAnalytics.TrackUnityAds("Hint/DailyChallenge/" + dailyLvlID().ToString("D4"));
            else
                CommonAnalytics.TrackUnityAds("Hint/" + currentLevel.ToString("D4"));

            VideoReward.Instance.Show(VideoSolutionCallBack);
        }
        else
        {
            // The timer sound stops while the sliding puzzle covers the level. Puzzle_ClickBack
            // restarts it.
            if (useTimer)
                Sounds.Instance.StopSoundLoop(SFX.Timer);

            ingame.SetActive(false);
            puzzle.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the sliding puzzle, returns to the level and restarts the timer sound when a timer is
    /// used.
    /// </summary>
    public void Puzzle_ClickBack()
    {
        puzzle.SetActive(false);
        ingame.SetActive(true);

        if (useTimer)
            Sounds.Instance.PlaySoundLoop(SFX.Timer);
    }

    // Callback for a video ad
    void VideoSolutionCallBack(ShowResult result)
    {
        // Each result is tracked, but only Finished shows the solution. A failed or skipped video
        // gives nothing.
        switch (result)
        {
            case ShowResult.Failed:
                if (isDaily)
                    CommonAnalytics.TrackUnityAdsFailed("Hint/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else
                    CommonAnalytics.TrackUnityAdsFailed("Hint/" + currentLevel.ToString("D4"));
                break;

            case ShowResult.Skipped:
                if (isDaily)
                    CommonAnalytics.TrackUnityAdsSkipped("Hint/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else
                    CommonAnalytics.TrackUnityAdsSkipped("Hint/" + currentLevel.ToString("D4"));
                break;

            case ShowResult.Finished:
                if (isDaily)
                    CommonAnalytics.TrackUnityAdsReward("Hint/DailyChallenge/" + dailyLvlID().ToString("D4"));
                else
                    CommonAnalytics.TrackUnityAdsReward("Hint/" + currentLevel.ToString("D4"));
                SetSolution(true);
                break;
        }
        Game.isWatchingVideo = false;
    }

    /// <summary>
    /// Starts the win sequence at most once per level. It does nothing during the first tutorial
    /// step, and alreadyGJ blocks repeats until Reset clears it.
    /// </summary>
    public void CheckGoodJob()
    {
        if (firstStepTuto)
            return;

        if (alreadyGJ)
            return;

        if (useTimer)
            Sounds.Instance.StopSoundLoop(SFX.Timer);

        alreadyGJ = true;
        StartCoroutine(delayShowGoodJob());
    }
    /// <summary>
    /// Locks input and waits until every target's river has finished dissolving in, pauses half a
    /// second, then hides the game screen and calls GoodJob.
    /// </summary>
    IEnumerator delayShowGoodJob()
    {
        Game.clickLocked = true;
        sliderClassic.interactable = sliderDaily.interactable = !Game.clickLocked;

        bool allFilled = false;
        // Polls once per frame until each End slot's river material reports _DissolveAmount of at
        // least 1. A level with no End slots passes the first check.
        while (!allFilled)
        {
            bool allOk = true;
            foreach (var slot in btns)
            {
                if (slot.SpType == SlotSpType.End && slot.river.material.GetFloat("_DissolveAmount") < 1f)
                {
                    allOk = false;
                    break;
                }
            }

            allFilled = allOk;

            yield return 0;
        }

        yield return new WaitForSeconds(.5f);

        Game.clickLocked = false;
        // Clearing btnNextAlreadyClicked lets the next-level button work once more.
        btnNextAlreadyClicked = false;

        ingame.SetActive(false);
        GoodJob();
    }

    /// <summary>
    /// Records a won level. It first lets AskFor take over, then updates progress, tutorial and
    /// statistics prefs, and shows either the good-job panel or the final end screen.
    /// </summary>
    public override void GoodJob()
    {
        // AskFor is consulted once per level and never on the last level. If it shows something,
        // it receives GoodJob as its callback and this call returns, and alreadyCheckAskFor makes
        // the second call skip this step.
        if (!alreadyCheckAskFor && currentLevel < nbMaxLevels)
        {
            alreadyCheckAskFor = true;
            if (AskFor.Instance.CheckNeedToShow(null, GoodJob, 0f))
                return;
        }

        // A daily win is stored per daily ID. A classic win updates the tutorial flag and
        // progress.
        if (isDaily)
            Prefs.Instance.markDone(Instance.dailyLvlID(), true);
        else
        {
            for (int i = 0; i < maxNbTuto; i++)
                if (Game.Instance.currentLevel == levelsTuto[i] && Prefs.Instance.pref_tutoDone[i] == 0)
                {
                    Prefs.Instance.pref_tutoDone[i]++;
                    break;
                }

            // Only a new highest level raises progress and the count of levels done, so replaying
            // an earlier level adds nothing.
            if (currentLevel > Prefs.Instance.pref_levelsProgress.val)
            {
                Prefs.Instance.pref_levelsProgress.val = currentLevel;
                Prefs.Instance.pref_nbLvlsDone.val++;
            }

            for (int i = 0; i < maxNbTuto; i++)
                if (Game.Instance.currentLevel == levelsTuto[i] && Prefs.Instance.pref_tutoDone[i] == 0)
                {
                    Prefs.Instance.pref_tutoDone[i]++;
                    break;
                }
        }

        // Only 7x7, 8x8 and 9x9 wins are counted by size.
        if (size == GameSize.Size07x07)
        {
            Prefs.Instance.pref_nb7x7Done.val++;
        }
        else if (size == GameSize.Size08x08)
        {
            Prefs.Instance.pref_nb8x8Done.val++;
        }
        else if (size == GameSize.Size09x09)
        {
            Prefs.Instance.pref_nb9x9Done.val++;
        }

        // Counts timed wins reached without the extra-time offer.
        if (useTimer && !alreadyUsedExtraTime)
            Prefs.Instance.pref_nbFirstTimer.val++;

        if (useLoop)
        {
            // A slot counts as a loop if either of its two hole objects is active. One loop or
            // more and two loops or more feed separate counters.
            int nbLoops = 0;
            for (int i = 0; i < btns.Count; i++)
                if (btns[i].g_holes[0].activeSelf || btns[i].g_holes[1].activeSelf)
                    nbLoops++;

            if (nbLoops >= 1)
                Prefs.Instance.pref_nbLvlDoneWith1Loop.val++;
            if (nbLoops >= 2)
                Prefs.Instance.pref_nbLvlDoneWith2Loops.val++;
        }

        // Extends the win streak and raises the best streak when it is passed. GameOver resets the
        // streak.
        Prefs.Instance.pref_nbVictoriesInARow.val++;
        if (Prefs.Instance.pref_nbVictoriesInARow.val > Prefs.Instance.pref_maxNbVictoriesInARow.val)
            Prefs.Instance.pref_maxNbVictoriesInARow.val = Prefs.Instance.pref_nbVictoriesInARow.val;

        if (!isDaily)
        {
            // Winning the last classic level shows the end screen, with the app name put into its
            // text, instead of the good-job panel.
            if (currentLevel >= nbMaxLevels)
            {
                CommonAnalytics.TrackEndScreen();

                Prefs.Instance.pref_allLvlsDone.val++;
                endGame.SetActive(true);
                txt_endGame.text = TextManager.translate["res_endgames"].Replace("%1s", TextManager.translate["app_name"]);
            }
            else
                goodJob.SetActive(true);

            CommonAnalytics.TrackGoodJob(levelInfo);
        }
        else
        {
            goodJob.SetActive(true);
            CommonAnalytics.TrackGoodJob(levelDailyInfo);
        }
        Sounds.Instance.PlaySound(SFX.GoodJob, .5f);
        goodJobFX.Play();
    }
    /// <summary>
    /// Runs once per level, guarded by alreadyGO. It offers extra time through a video only if none
    /// was used and a video is ready, tracks the loss, resets the win streak and unlocks input.
    /// </summary>
    public override void GameOver()
    {
        if (alreadyGO) return;

        base.GameOver();

        // The game-over sound plays only when no extra-time offer is made.
        if (alreadyUsedExtraTime)
        {
            Sounds.Instance.PlaySound(SFX.GameOver);
            btn_UA.interactable = false;
        }
        else if (VideoReward.Instance.IsReady())
        {
            btn_UA.interactable = true;
        }
        else
        {
            Sounds.Instance.PlaySound(SFX.GameOver);
            btn_UA.interactable = false;
        }


        if (isDaily)
            CommonAnalytics.TrackGameOver(levelDailyInfo);
        else
            CommonAnalytics.TrackGameOver(levelInfo);

        Prefs.Instance.pref_nbVictoriesInARow.val = 0;

        alreadyGO = true;

        Game.clickLocked = false;
        sliderClassic.interactable = sliderDaily.interactable = !Game.clickLocked;
    }

    /// <summary>
    /// Tracks the tap, then asks the platform plugin to open rating.
    /// </summary>
    public void Click_EndGame_Rate()
    {
        CommonAnalytics.TrackEndScreenRate();
        PluginScript.Instance.rate();
    }

    /// <summary>
    /// After the base timer setup, an untimed level shows the infinity symbol in italics with a
    /// larger size limit (55 rather than 40) and hides the timer UI.
    /// </summary>
    public override void SetTimer(bool init = false)
    {
        base.SetTimer(init);

        if (!useTimer)
        {
            txt_timer.text = txt_timerDaily.text = "∞";

            for (int i = 0; i < ui_timer.Length; i++)
                ui_timer[i].alpha = 0;
        }
        else
        {
            for (int i = 0; i < ui_timer.Length; i++)
                ui_timer[i].alpha = 1;
        }

        txt_timer.fontStyle = txt_timerDaily.fontStyle = useTimer ? FontStyle.Normal : FontStyle.Italic;
        txt_timer.resizeTextMaxSize = txt_timerDaily.resizeTextMaxSize = useTimer ? 40 : 55;
    }

    /// <summary>
    /// Row-major lookup matching the IDs from CreateGrid. Example: (1, 2) on a 4-wide grid is
    /// btns[9].
    /// </summary>
    BtnSlot3D GetSlot(int x, int y)
    {
        return btns[y * (int)gameSize.x + x];
    }

    /// <summary>
    /// Moves the daily challenge one day right or left. It ignores the tap while a switch is
    /// running or at the bounds, today on the right and the install day on the left.
    /// </summary>
    public void LoadWeekly(bool right)
    {
        DateTime startDate = Prefs.Instance.pref_installDate.val;
        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
        DateTime nowDate = DateTime.Now;
        nowDate = new DateTime(nowDate.Year, nowDate.Month, nowDate.Day);

        if (isSwitchingWeekly) return;

        if (right && curDayLaunched >= nowDate) return;

        if (!right && curDayLaunched <= startDate) return;

        isSwitchingWeekly = true;

        // The day changes before dailyLvlID is read, so currentLevel is taken after the move.
        curDayLaunched = right ? curDayLaunched.AddDays(1) : curDayLaunched.AddDays(-1);

        currentLevel = dailyLvlID();

        // The fade and the coroutine share one half-second value, so the level changes while the
        // fade is at its midpoint.
        float wait = .5f;
        StartCoroutine(SwitchLevel(wait));

        home.levelFade.delay = 0;
        home.levelFade.time = wait;
        home.levelFade.mode = AnimMode.PingPong;

        home.levelFade.LevelDisappear();
    }
    /// <summary>
    /// Waits out the first half of the fade, starts the new daily level and tracks it, then waits
    /// again before allowing another switch.
    /// </summary>
    IEnumerator SwitchLevel(float delay)
    {
        yield return new WaitForSeconds(delay);
        NewGame(false);
        Game.Instance.NewLevelTrack();
        yield return new WaitForSeconds(delay);

        isSwitchingWeekly = false;
    }
}
