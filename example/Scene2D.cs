/*
 * Builds the random-level 2D scene: managers, a canvas with a UI, a Game2D set up to generate 5x5
 * levels, its board of labels and controls, the overlay screens and a slot prefab. Everything is
 * created between Driver.BeginLoad and Driver.EndLoad. Managers.Create comes first because
 * Build.Button reads Sounds.Instance. Each control either fills a Game2D field or calls back into
 * Game2D.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The 2D scene: LevelsGenerator makes its levels on a UI board, with the size, mode, option and
/// level controls, the solution button and Good Job.
/// </summary>
public static class Scene2D
{
    public static void Load()
    {
        Driver.BeginLoad();
        Managers.Create();

        GameObject canvas = Build.Ui("Canvas", null);
        UI ui = canvas.AddComponent<UI>();
        Game2D game = Build.Obj<Game2D>("Game", null);
        game.ui = ui;
        game.generateRandom = true;
        game.size = GameSize.Size05x05;
        // Generation bounds are 2 to 40 targets and 2 to 3 colours per level.
        game.minTargets = 2;
        game.maxTargets = 40;
        game.minColors = 2;
        game.maxColors = 3;
        // There are three base colours, then three two-colour mixes in matching order, then white
        // for all three mixed.
        game.typeColor = new Color[] { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.95f, 0.85f, 0.2f) };
        game.mix2Colors = new Color[] { new Color(0.6f, 0.3f, 0.8f), new Color(0.3f, 0.8f, 0.3f), new Color(0.95f, 0.55f, 0.2f) };
        game.mix3Colors = Color.white;

        game.ingame = Build.Ui("Board", canvas.transform);
        Transform board = game.ingame.transform;
        game.ingameAlpha = game.ingame.AddComponent<CanvasGroup>();
        // The grid lays out its children with a GridLayoutGroup, and Stock starts inactive.
        game.grid = Build.Ui<GridLayoutGroup>("Grid", board).transform;
        GameObject stock = Build.Ui("Stock", board, false);
        game.stock = stock.transform;

        game.txt_targets = Build.Label("Targets", board);
        game.txt_timer = Build.Label("TimerText", board);
        game.timerJauge = Build.Slider("TimerGauge", board);
        game.txt_gameSize = Build.Label("Size", board);
        game.txt_gameLevel = Build.Label("LevelNumber", board);
        game.btnSizeLeft = Build.Button("SizeLeft", board, ui, () => game.BtnChangeGameSize(false));
        game.btnSizeRight = Build.Button("SizeRight", board, ui, () => game.BtnChangeGameSize(true));
        game.btn_classic = Build.ColoredButton("Classic", board, ui, () => game.BtnChangeMode(true));
        game.btn_colors = Build.ColoredButton("Colors", board, ui, () => game.BtnChangeMode(false));
        // Each check box field holds the hidden Check child, not the button that is clicked.
        game.checkBoxHoles = CheckBox("Loop", board, ui, () => game.SetHoles());
        game.checkBoxTimer = CheckBox("Timer", board, ui, () => game.SetTimer());
        game.checkBoxMixColors = CheckBox("Mix", board, ui, () => game.SetMixColors());
        Build.Button("LevelLeft", board, ui, () => game.BtnChangeLevel(false));
        Build.Button("LevelRight", board, ui, () => game.BtnChangeLevel(true));
        Build.Button("LevelLeft10", board, ui, () => game.BtnChangeLevelX10(false));
        Build.Button("LevelRight10", board, ui, () => game.BtnChangeLevelX10(true));
        game.btn_solution = Build.ColoredButton("Solution", board, ui, () => game.SetSolution(true));
        // This adds one more colour element, with default values, to what ColoredButton sets up.
        game.btn_solution.elements.Add(new ElementsChildColors());
        // Both Next buttons run the same three steps in this order: hide Good Job, return to the
        // game view, then advance a level.
        game.btn_next = Build.Button("Next", board, ui, () => game.goodJob.SetActive(false), game.GoInGame, () => game.BtnNext(true)).gameObject;
        // The board's Pause and the overlay's Resume both call game.Pause.
        Build.Button("Pause", board, ui, game.Pause);

        game.pause = Build.Ui("Pause", canvas.transform, false);
        Build.Button("Resume", game.pause.transform, ui, game.Pause);
        game.pauseDEBUG = Build.Ui("PauseDebug", canvas.transform, false);
        game.goodJob = Build.Ui("GoodJob", canvas.transform, false);
        Build.Button("Next", game.goodJob.transform, ui, () => game.goodJob.SetActive(false), game.GoInGame, () => game.BtnNext(true));
        game.gameOver = Build.Ui("GameOver", canvas.transform, false);
        // Retry hides Game Over before starting a new game.
        Build.Button("Retry", game.gameOver.transform, ui, () => game.gameOver.SetActive(false), () => game.NewGame());

        // The slot prefab is built at the scene root with no parent. It is passed to Driver.Prefab
        // before Game2D takes it as prefab_slot.
        GameObject slot = Build.Ui("Slot", null);
        BtnSlot2D slot2D = slot.AddComponent<BtnSlot2D>();
        slot2D.img = Build.Ui<Image>("Image", slot.transform);
        Driver.Prefab(slot);
        game.prefab_slot = slot;

        Driver.EndLoad();
    }

    static GameObject CheckBox(string name, Transform parent, UI ui, UnityEngine.Events.UnityAction onClick)
    {
        AdvancedButton box = Build.Button(name, parent, ui, onClick);
        // Returns the check mark, created inactive, while clicks go to the button around it.
        return Build.Ui("Check", box.transform, false);
    }
}
