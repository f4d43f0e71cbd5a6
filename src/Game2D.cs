using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene controller for the 2D board, whose levels LevelsGenerator makes at random: classic or
/// colours, with loops and mixes as the check boxes say.
/// </summary>
public class Game2D : Game
{
    [Header("Game2D")]
    public List<BtnSlot2D> btns = new List<BtnSlot2D>();
    public List<BtnSlot2D> btnSources = new List<BtnSlot2D>();
    public BtnSlot2D btnStart;
    public Transform grid;
    public Slider timerJauge;

    void Awake()
    {
        Game.is3dScene = false;
        Game.game2D = this;
    }

    public override void Start()
    {
        base.Start();
        NewGame(true);
    }

    public override void LateUpdate()
    {
        base.LateUpdate();

        if (useTimer)
            timerJauge.value = 1f - curTimer / maxTimer;
    }

    /// <summary>
    /// Puts every slot back in the stock, closed and cleared, for the next generation.
    /// </summary>
    public override void Reset()
    {
        foreach (BtnSlot2D btn in btns)
        {
            btn.transform.SetParent(stock);
            btn.type = SlotType.Empty;
            btn.SpType = SlotSpType.Nothing;
            btn.Init(true, 0);
            btn.nbPath = 0;
            btn.mainColor = SlotTargetColor.None;
            btn.sourcesLinked.Clear();
            slotsStock.Add(btn.gameObject);
        }
        btns.Clear();
        btnSources.Clear();
        btnStart = null;

        NbTargets = NbConnected = 0;
        alreadyGJ = false;
        txt_targets.color = Color.white;
    }

    public override void CreateGrid()
    {
        for (int i = 0; i < gameSize.x * gameSize.y; i++)
        {
            GameObject item;
            if (slotsStock.Count > 0)
            {
                item = slotsStock[0];
                slotsStock.RemoveAt(0);
            }
            else
                item = (GameObject)Instantiate(prefab_slot);

            item.transform.SetParent(grid);
            item.transform.localScale = Vector3.one;

            BtnSlot2D slot = item.GetComponent<BtnSlot2D>();
            slot.slotID = i;
            slot.CheckNeighbours();
            btns.Add(slot);
        }
        foreach (GameObject g in slotsStock)
            Destroy(g);
        slotsStock.Clear();
    }

    public override void GenerateGame()
    {
        CreateGrid();

        // Generated colour levels get their target colours from the generator's solved board.
        targetColorsReady = gameMode == GameMode.Classic;
        if (gameMode == GameMode.Classic)
            LevelsGenerator.Instance.GenerateClassicGame();
        else
            LevelsGenerator.Instance.GenerateColorGame();
    }

    /// <summary>
    /// Traces the water from the start or the sources. Until the target colours are final, each
    /// target takes the colour of the water reaching it on the solved board; after that a board
    /// with every target filled is won.
    /// </summary>
    public override void CheckAllLinks()
    {
        NbConnected = 0;
        foreach (BtnSlot2D btn in btns)
        {
            btn.alreadyChecked = false;
            btn.linkedToStart = false;
            btn.delayAnimRiver = 0f;
            btn.sourcesLinked.Clear();
            for (int d = 0; d < 4; d++)
            {
                btn.Side((Dir)d).sourcesLinked.Clear();
                btn.Side((Dir)d).pathColor = SlotTargetColor.None;
            }
        }

        if (gameMode == GameMode.Classic)
            btnStart.CheckLinked();
        else
            foreach (BtnSlot2D source in btnSources)
            {
                source.SetStartColor();
                source.sourcesLinked.Add(source);
                source.CheckLinked();
            }

        foreach (BtnSlot2D btn in btns)
        {
            btn.SetColor();
            if (btn.SpType != SlotSpType.End)
                continue;
            if (!targetColorsReady)
                btn.mainColor = btn.WaterColor();
            btn.CheckTargetReady();
        }

        txt_targets.text = NbConnected + "/" + NbTargets;

        if (targetColorsReady && NbConnected == NbTargets && !alreadyGJ)
        {
            alreadyGJ = true;
            GoodJob();
        }
    }
}
