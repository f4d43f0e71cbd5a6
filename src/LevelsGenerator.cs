/*
 * Generates puzzle levels on the shared Game.game2D slot grid. Random walks open matching sides
 * between neighbouring slots; each slot's count of open sides then becomes an End, Straight, Curve
 * or Cross piece with a rotation, and End slots are counted as targets. GenerateClassicGame grows
 * one tree from a start slot, while GenerateColorGame grows one road per coloured source, branches
 * from existing roads, and mixes colours where roads meet, spreading the result through chemins
 * with ApplyColorOnRoad. When loops are enabled, CreateHole links an edge slot to the slot on the
 * opposite edge and RemoveHole undoes that, each paired with a change to the hole counter. A
 * rejected level calls Game.Instance.Reset and GenerateGame from inside the generator, and the
 * static successivesFails counts those retries and stops them at 100.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LevelsGenerator : MonoBehaviour {
    private static LevelsGenerator instance;
    /// <summary>
    /// Found lazily with FindObjectOfType on first access and cached; if the scene holds no
    /// LevelsGenerator it returns null and searches again on the next access.
    /// </summary>
    public static LevelsGenerator Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<LevelsGenerator>();
            }
            return instance;
        }
    }
    public static int maxLevels = 500;
    public static int maxDailyLevels = 366;

    /// <summary>
    /// Counts regenerations across the nested Reset/GenerateGame retries of both generators. Being
    /// static it survives those calls, and neither generator here sets it back, so once it reaches
    /// 100 the next finished attempt shows FAIL instead of retrying.
    /// </summary>
    public static int successivesFails;
    /// <summary>
    /// Number of ApplyColorOnRoad calls in one colour spread; set to 0 before each top-level spread
    /// and capped at 50 so recursion between crossing roads stays bounded.
    /// </summary>
    private int successiveApplyColors = 0;
    /// <summary>
    /// Roads of the colour game: one list of slot IDs per source or branch, whose first entry is
    /// the slot the road grows from and whose sourceName is "slot-" plus that ID. Cleared at the
    /// start of GenerateColorGame.
    /// </summary>
    Roads chemins = new Roads();
    /// <summary>
    /// Slots already on some road in the colour game; a target found here is handled as a meeting
    /// point instead of a free slot. GenerateClassicGame declares its own local list of the same
    /// name, so only GenerateColorGame uses this field.
    /// </summary>
    List<BtnSlot2D> btnsAlreadyAdded = new List<BtnSlot2D>();
    /// <summary>
    /// Indexes into chemins.roads that ApplyColorOnRoad has already repainted during the current
    /// spread, so two roads sharing a slot do not repaint each other back and forth.
    /// </summary>
    List<int> roadsAlreadyChecked = new List<int>();

    /// <summary>
    /// Builds one tree of paths: starting from btnStart it links the current slot to a neighbour
    /// not yet in the tree, jumps to a random tree slot whenever it cannot go on, and stops once
    /// every slot has at least one open side. It then sets piece types and targets and either
    /// accepts the level or asks Game for a new attempt.
    /// </summary>
    public void GenerateClassicGame() {
        // Set start btn
        if (Game.game2D.btnStart == null) {
            // A random start is chosen only when none was set beforehand; a preset btnStart is
            // reused unchanged.
            Game.game2D.btnStart = Game.game2D.btns[Random.Range(0, Game.game2D.btns.Count)];
            Game.game2D.btnStart.SpType = SlotSpType.Start;
        }

        bool hasNext = true;
        // Slots are handled by index into Game.game2D.btns, and slotID is used as that index
        // throughout this class.
        int curID = Game.game2D.btnStart.slotID;
        List<BtnSlot2D> btnsAlreadyAdded = new List<BtnSlot2D>();
        btnsAlreadyAdded.Add(Game.game2D.btns[curID]);
        // Counts every pass of the loop, jumps included, not only dead ends; at 500 passes the
        // attempt is marked failed.
        int successivFails = 0;
        bool fail = false;

        int nbTrousNoirsCrees = 0;
        // Random.Range with ints excludes the upper bound, and RoundToInt rounds halves to even. A
        // 5 by 4 grid gives (5 + 4) / 2 = 4.5, rounded to 4, so between 1 and 3 holes may be made.
        int maxTrousNoirsAuthorized = Random.Range(1, Mathf.RoundToInt((Game.gameSize.x + Game.gameSize.y) / 2));

        // Create path from start to end
        while (hasNext) {
            if (successivFails >= 500) {
                fail = true;
                hasNext = false;
                break;
            }
            successivFails++;

            // Check if there is free slot.
            bool hasFreeSlot = false;
            // The walk continues while some slot has no opened side at all; once every slot
            // touches the tree the loop ends without failure.
            foreach (BtnSlot2D btnS2D in (Game.game2D.btns)) {
                if (!btnS2D.pathesParams.top.pathOpened
                    && !btnS2D.pathesParams.left.pathOpened
                    && !btnS2D.pathesParams.bottom.pathOpened
                    && !btnS2D.pathesParams.right.pathOpened)
                {
                    hasFreeSlot = true;
                    break;
                }
            }
            hasNext = hasFreeSlot;
            if (hasNext == false) {
                break;
            }


            // Choose a direction is the current btn has maximum two way opened and is not End
            if (Game.game2D.btns[curID].nbPath < 3
                && Game.game2D.btns[curID].nbPath + NbPasDispo(curID) < 4
                && Game.game2D.btns[curID].SpType != SlotSpType.End)
            {
                // Reached only when the current slot has at most two paths, is not an End, and
                // nbPath + NbPasDispo is below 4. For example, nbPath 1 on a slot with two sides
                // lacking a target gives 3, so it may still grow.
                List<bool> pathsChecked = new List<bool>();
                // r indexes pathsChecked in the order top, left, bottom, right, the same codes
                // CreateHole and RemoveHole take as dir, and is cast to Dir for FindTargetID.
                int r = Random.Range(0, 4);
                pathsChecked.Add(Game.game2D.btns[curID].pathesParams.top.pathOpened);
                pathsChecked.Add(Game.game2D.btns[curID].pathesParams.left.pathOpened);
                pathsChecked.Add(Game.game2D.btns[curID].pathesParams.bottom.pathOpened);
                pathsChecked.Add(Game.game2D.btns[curID].pathesParams.right.pathOpened);

                // Check for black holes
                bool useTrouNoir = false;
                // A hole is tried only with loops on, while the cap is not reached, and when the
                // random side r has no target and is not open.
                if (Game.Instance.useLoop) {
                    // Select a direction
                    // Si tous les trous noirs sont créés, on skip
                    if (nbTrousNoirsCrees < maxTrousNoirsAuthorized
                        // Si il n'y a aucune target dans la direction choisie, on skip
                        && Game.FindTargetID(curID, (Dir)r) == -1
                        && !pathsChecked[r])
                    {
                        // Counts the sides whose nextSlotID is -1; a hole is made only when
                        // exactly one side has none, so a slot with two such sides gets no hole.
                        // The hole is then made on side r and counted.
                        int trouNoirCreable = 0;
                        if (Game.game2D.btns[curID].pathesParams.top.nextSlotID == -1) trouNoirCreable ++;
                        if (Game.game2D.btns[curID].pathesParams.left.nextSlotID == -1) trouNoirCreable ++;
                        if (Game.game2D.btns[curID].pathesParams.bottom.nextSlotID == -1) trouNoirCreable ++;
                        if (Game.game2D.btns[curID].pathesParams.right.nextSlotID == -1) trouNoirCreable ++;
                        if (trouNoirCreable == 1) {
                            useTrouNoir = true;
                            nbTrousNoirsCrees++;
                            CreateHole(curID, r);
                        }
                    }
                }
                // Rotates r top, left, bottom, right and back to top until the side has a target
                // and is not open. Right after a hole was made, the first clause is false and r
                // was already seen closed, so r stays on the hole side.
                while ((!useTrouNoir && Game.FindTargetID(curID, (Dir)r) == -1) || pathsChecked[r])
                {
                    if (r + 1 > 3) {
                        r = 0;
                    }
                    else {
                        r++;
                    }
                }

                // FindTargetID gives the ordinary neighbour; for a hole, the target is read from
                // the nextSlotID that CreateHole just stored on that side.
                int targetID = Game.FindTargetID(curID, (Dir)r);
                if (useTrouNoir) {
                    switch ((Dir)r) {
                        case Dir.Top:
                            targetID = Game.game2D.btns[curID].pathesParams.top.nextSlotID;
                            break;
                        case Dir.Left:
                            targetID = Game.game2D.btns[curID].pathesParams.left.nextSlotID;
                            break;
                        case Dir.Bottom:
                            targetID = Game.game2D.btns[curID].pathesParams.bottom.nextSlotID;
                            break;
                        case Dir.Right:
                            targetID = Game.game2D.btns[curID].pathesParams.right.nextSlotID;
                            break;
                    }
                }

                // Check if the target is already on the road
                if (btnsAlreadyAdded.Contains(Game.game2D.btns[targetID])) {
                    // Check if it's the end
                    if (Game.game2D.btns[targetID].nbPath == 1 && Game.game2D.btns[targetID].SpType != SlotSpType.Start) {
                        // A slot already in the tree is never linked a second time, which keeps
                        // the network a tree. A reached slot with a single path that is not the
                        // start becomes an End target.
                        Game.game2D.btns[targetID].SpType = SlotSpType.End;
                        Game.game2D.btns[targetID].type = SlotType.End;
                    }
                    // The hole made in this step led to a slot already in the tree, so the link is
                    // undone and its count given back.
                    if (useTrouNoir) {
                        nbTrousNoirsCrees--;
                        RemoveHole(curID, r);
                    }

                    // Select an other case
                    List<BtnSlot2D> shuffleList = Utils.shuffleClone(btnsAlreadyAdded);
                    // Jumps to a random tree slot that still passes the growth test used above;
                    // shuffling spreads branches over the whole tree. If no slot qualifies, the
                    // attempt has failed.
                    bool isNewPathAvailable = false;
                    foreach (BtnSlot2D btn in shuffleList) {
                        if (btn.nbPath < 3 && btn.nbPath + NbPasDispo(btn.slotID) < 4 && btn.SpType != SlotSpType.End) {
                            curID = btn.slotID;
                            isNewPathAvailable = true;
                            break;
                        }
                    }
                    if (!isNewPathAvailable) {
                        fail = true;
                        hasNext = false;
                        break;
                    }
                }
                else {
                    // connect path
                    switch ((Dir)r) {
                        case Dir.Top:
                            Game.game2D.btns[curID].pathesParams.top.pathOpened = true;
                            Game.game2D.btns[targetID].pathesParams.bottom.pathOpened = true;
                            break;
                        case Dir.Left:
                            Game.game2D.btns[curID].pathesParams.left.pathOpened = true;
                            Game.game2D.btns[targetID].pathesParams.right.pathOpened = true;
                            break;
                        case Dir.Bottom:
                            Game.game2D.btns[curID].pathesParams.bottom.pathOpened = true;
                            Game.game2D.btns[targetID].pathesParams.top.pathOpened = true;
                            break;
                        case Dir.Right:
                            Game.game2D.btns[curID].pathesParams.right.pathOpened = true;
                            Game.game2D.btns[targetID].pathesParams.left.pathOpened = true;
                            break;
                    }
                    // The facing side of the target is always opened together with the side of the
                    // current slot, and both counts rise, so nbPath always equals the number of
                    // open sides on each slot.
                    Game.game2D.btns[curID].nbPath++;
                    Game.game2D.btns[targetID].nbPath++;

                    // The walk continues from the newly linked slot, so it draws long chains
                    // between jumps.
                    curID = targetID;
                    btnsAlreadyAdded.Add(Game.game2D.btns[curID]);
                }
            }
            // Backward to a btn who has maximum two way opened
            else {
                // The current slot is full or an End, so the walk makes the same random jump as
                // after reaching a slot already in the tree.
                List<BtnSlot2D> shuffleList = Utils.shuffleClone(btnsAlreadyAdded);
                bool isNewPathAvailable = false;
                foreach (BtnSlot2D btn in shuffleList) {
                    if (btn.nbPath < 3 && btn.nbPath + NbPasDispo(btn.slotID) < 4 && btn.SpType != SlotSpType.End) {
                        curID = btn.slotID;
                        isNewPathAvailable = true;
                        break;
                    }
                }
                if (!isNewPathAvailable) {
                    fail = true;
                    hasNext = false;
                    break;
                }
            }
        }

        // With loops on, an attempt that ends with no hole in place is rejected, so accepted loop
        // levels always have at least one wrapping link.
        if (Game.Instance.useLoop && nbTrousNoirsCrees <= 0) {
            fail = true;
        }

        // Init bordures
        foreach (BtnSlot2D btn in Game.game2D.btns) {
            // One open side gives an End piece, and a slot with no special role becomes an End
            // target; a start with one side keeps SpType Start but still gets the End shape. The
            // rotation follows the open side: left 0, top 1, right 2, bottom 3.
            if (btn.nbPath == 1) {
                if (btn.SpType == SlotSpType.Nothing) {
                    btn.SpType = SlotSpType.End;
                }
                btn.type = SlotType.End;
                // In solution mode each piece is initialised already turned to the rotation that
                // matches its carved sides.
                if (Game.Instance.solution) {
                    if (btn.pathesParams.left.pathOpened) btn.Init(true, 0);
                    else if (btn.pathesParams.top.pathOpened) btn.Init(true, 1);
                    else if (btn.pathesParams.right.pathOpened) btn.Init(true, 2);
                    else if (btn.pathesParams.bottom.pathOpened) btn.Init(true, 3);
                }

            }
            else if (btn.nbPath == 2) {
                // Two opposite sides make a Straight (0 left-right, 1 top-bottom). Two adjacent
                // sides make a Curve: 0 bottom-left, 1 left-top, 2 top-right, 3 right-bottom.
                if ((btn.pathesParams.left.pathOpened && btn.pathesParams.right.pathOpened) || (btn.pathesParams.top.pathOpened && btn.pathesParams.bottom.pathOpened)) {
                    btn.type = SlotType.Straight;

                    if (Game.Instance.solution) {
                        if (btn.pathesParams.left.pathOpened && btn.pathesParams.right.pathOpened) btn.Init(true, 0);
                        else if (btn.pathesParams.top.pathOpened && btn.pathesParams.bottom.pathOpened) btn.Init(true, 1);
                    }
                }
                else {
                    btn.type = SlotType.Curve;
                    if (Game.Instance.solution) {
                        if (btn.pathesParams.bottom.pathOpened && btn.pathesParams.left.pathOpened) btn.Init(true, 0);
                        else if (btn.pathesParams.left.pathOpened && btn.pathesParams.top.pathOpened) btn.Init(true, 1);
                        else if (btn.pathesParams.top.pathOpened && btn.pathesParams.right.pathOpened) btn.Init(true, 2);
                        else if (btn.pathesParams.right.pathOpened && btn.pathesParams.bottom.pathOpened) btn.Init(true, 3);
                    }
                }
            }
            else if (btn.nbPath == 3) {
                // Three sides make a Cross, with the rotation set by the closed side: top closed
                // 0, right closed 1, bottom closed 2, left closed 3.
                btn.type = SlotType.Cross;
                if (Game.Instance.solution) {
                    if (btn.pathesParams.right.pathOpened && btn.pathesParams.bottom.pathOpened && btn.pathesParams.left.pathOpened) btn.Init(true, 0);
                    else if (btn.pathesParams.bottom.pathOpened && btn.pathesParams.left.pathOpened && btn.pathesParams.top.pathOpened) btn.Init(true, 1);
                    else if (btn.pathesParams.left.pathOpened && btn.pathesParams.top.pathOpened && btn.pathesParams.right.pathOpened) btn.Init(true, 2);
                    else if (btn.pathesParams.top.pathOpened && btn.pathesParams.right.pathOpened && btn.pathesParams.bottom.pathOpened) btn.Init(true, 3);
                }
            }
            // Outside solution mode every slot, including any with no path, gets Init(false, 0)
            // instead of its solved rotation.
            if (!Game.Instance.solution) {
                btn.Init(false, 0);
            }
        }

        //Calculate nb targets
        foreach (BtnSlot2D btnS2D in Game.game2D.btns) {
            // NbTargets is incremented, not assigned, so this count is right only if it starts at
            // zero for the attempt.
            if (btnS2D.SpType == SlotSpType.End) {
                Game.Instance.NbTargets++;
            }
        }

        // Check if the level have to be regenerated
        if (successivesFails < 100) {
            // Retries when the End count is outside minTargets..maxTargets or the walk failed.
            // With minTargets 3 and maxTargets 6, for example, 7 End slots trigger a new attempt.
            if (Game.Instance.NbTargets < Game.Instance.minTargets
                || Game.Instance.NbTargets > Game.Instance.maxTargets
                || fail)
            {
                successivesFails++;
                // Reset and GenerateGame run inside this call, so each retry adds one call level;
                // the cap of 100 on successivesFails bounds that depth.
                Game.Instance.Reset();
                Game.Instance.GenerateGame();
            }
            else {
                Game.game2D.CheckAllLinks();
                if (Game.Instance.useTimer) {
                    // One term per target and one second per other slot. With secondsPerTarget 3,
                    // 4 targets and 25 slots: 3 * 4 + (25 - 4) = 33.
                    Game.maxTimer = Game.secondsPerTarget * Game.Instance.NbTargets + ((Game.game2D != null ? Game.game2D.btns.Count : Game.game3D.btns.Count)-Game.Instance.NbTargets);
                    Game.curTimer = 0;
                    Game.game2D.timerJauge.value = 1;
                }
            }
        }
        else {
            // After 100 regenerations the last attempt is left as generated and the target label
            // shows the failure in red.
            Game.Instance.txt_targets.text = "FAIL...";
            Game.Instance.txt_targets.color = Color.red;
        }
    }

    /// <summary>
    /// Places nbColors coloured sources and grows a road from each. When a road reaches a slot
    /// already on some road it either ends there, or, with colour mixing, joins it and mixes the
    /// two colours; free branches then grow from random road slots. Finishing works as in
    /// GenerateClassicGame, with colour readiness set and the hidden state applied after the links
    /// are checked.
    /// </summary>
    public void GenerateColorGame() {
        if (!Game.Instance.solution) {
            Game.Instance.currentLevel++;
        }
        // Seeding with the level number makes each draw below repeat for the same currentLevel and
        // the same grid state.
        Random.seed = Game.Instance.currentLevel;

        successiveApplyColors = 0;
        roadsAlreadyChecked.Clear();

        // Generate Sources
        int nbColors = Random.Range(Game.Instance.minColors, Game.Instance.maxColors + 1);
        List<Color> colors = new List<Color>();

        chemins.roads.Clear();
        for (int i=0; i<nbColors; i++) {
            // Probes linearly from a random index, wrapping to 0, past slots already marked Start;
            // this needs at least one non-Start slot to end.
            int x = Random.Range(0, Game.game2D.btns.Count);
            while (Game.game2D.btns[x].SpType == SlotSpType.Start) {
                if (x < Game.game2D.btns.Count - 1) {
                    x++;
                }
                else {
                    x = 0;
                }
            }
            BtnSlot2D Source = Game.game2D.btns[x];
            Source.SpType = SlotSpType.Start;

            // While some of the first three base colours is missing, a later source moves its
            // index forward, wrapping, past colours already taken. Sources beyond the third, or
            // once all three base colours are present, keep the random pick.
            int random = Random.Range(0, Game.Instance.typeColor.Length);
            if (colors.Count > 0 && nbColors > 1 && colors.Count <= 3) {
                if (!colors.Contains(Game.Instance.typeColor[0])
                    || !colors.Contains(Game.Instance.typeColor[1])
                    || !colors.Contains(Game.Instance.typeColor[2]))
                {
                    while (colors.Contains(Game.Instance.typeColor[random])) {
                        if (random < Game.Instance.typeColor.Length - 1) {
                            random++;
                        }
                        else {
                            random = 0;
                        }
                    }
                }
            }
            Source.sourceColor = Game.Instance.typeColor[random];
            // Index i of typeColor is stored as SlotTargetColor value i + 1, and each source lists
            // itself as the first of its own linked sources.
            Source.mainColor = (SlotTargetColor)(random + 1);
            Source.sourcesLinked.Add(Source);

            if (!colors.Contains(Source.sourceColor)) {
                colors.Add(Source.sourceColor);
            }

            Game.game2D.btnSources.Add(Source);

            // Road i is made for the i-th source here. Later, moving to an unstarted source uses
            // btnSources.IndexOf as the road index, so the two lists must line up.
            chemins.roads.Add(new Road());
            chemins.roads[i].sourceName = "slot-" + Source.slotID;
            chemins.roads[i].road.Add(Source.slotID);
        }

        // Appends a two-colour mix for each pair of base colours present and the three-colour mix
        // when all three are present; base colours 0 and 1 add mix2Colors[0], 1 and 2 add [1], 0
        // and 2 add [2].
        if (colors.Contains(Game.Instance.typeColor[0]) && colors.Contains(Game.Instance.typeColor[1])) {
            colors.Add(Game.Instance.mix2Colors[0]);
        }
        if (colors.Contains(Game.Instance.typeColor[1]) && colors.Contains(Game.Instance.typeColor[2])) {
            colors.Add(Game.Instance.mix2Colors[1]);
        }
        if (colors.Contains(Game.Instance.typeColor[0]) && colors.Contains(Game.Instance.typeColor[2])) {
            colors.Add(Game.Instance.mix2Colors[2]);
        }
        if (colors.Contains(Game.Instance.typeColor[0]) && colors.Contains(Game.Instance.typeColor[1]) && colors.Contains(Game.Instance.typeColor[2])) {
            colors.Add(Game.Instance.mix3Colors);
        }

        // Create path from start to end
        bool hasNext = true;
        // Starts from a random source and finds the road whose first slot it is.
        int curID = Game.game2D.btnSources[(Random.Range(0, Game.game2D.btnSources.Count))].slotID;
        int icurRoad = -1;
        for (int i=0; i < chemins.roads.Count; i++) {
            if (chemins.roads[i].road[0] == curID) {
                icurRoad = i;
            }
        }
        // All sources count as already placed, so the walk never treats a source as a free slot to
        // take over.
        btnsAlreadyAdded.Clear();
        foreach(BtnSlot2D btnS2D in Game.game2D.btnSources) {
            btnsAlreadyAdded.Add(btnS2D);
        }
        int successivFails = 0;
        bool fail = false;

        int nbTrousNoirsCrees = 0;
        int maxTrousNoirsAuthorized = Random.Range(1, Mathf.RoundToInt((Game.gameSize.x + Game.gameSize.y) / 2));
        int compteur = 0;
        // Limits how many mixing junctions may be made before ends are allowed under mixing.
        // Random.Range excludes the top: 4 colours give 1 or 2, 3 colours give 1, and 2 colours
        // give Range(1, 1), which yields 1.
        int maxChemins = nbColors == 1 ? 1 : Random.Range(1, nbColors - 1);

        while (hasNext) {
            if (successivFails >= 500) {
                fail = true;
                hasNext = false;
                break;
            }
            successivFails++;

            // Check if there is free slot.
            bool hasFreeSlot = false;
            foreach (BtnSlot2D btnS2D in (Game.game2D.btns)) {
                if (!btnS2D.pathesParams.top.pathOpened
                    && !btnS2D.pathesParams.left.pathOpened
                    && !btnS2D.pathesParams.bottom.pathOpened
                    && !btnS2D.pathesParams.right.pathOpened)
                {
                    hasFreeSlot = true;
                    break;
                }
            }
            hasNext = hasFreeSlot;
            if (hasNext == false) {
                break;
            }

            // Both are reset each pass, so a hole made in one pass is undone only by that same
            // pass.
            bool useTrouNoir = false;
            int r = 0;

            // Choose a direction is the current btn has maximum two way opened and is not End
            if (Game.game2D.btns[curID].nbPath < 3
                && Game.game2D.btns[curID].nbPath + NbPasDispo(curID) < 4
                && Game.game2D.btns[curID].SpType != SlotSpType.End)
            {
                // pathsChecked and r follow the same top, left, bottom, right order as in
                // GenerateClassicGame.
                r = Random.Range(0, 4);
                List<bool> pathsChecked = new List<bool>();
                pathsChecked.Add(Game.game2D.btns[curID].pathesParams.top.pathOpened);
                pathsChecked.Add(Game.game2D.btns[curID].pathesParams.left.pathOpened);
                pathsChecked.Add(Game.game2D.btns[curID].pathesParams.bottom.pathOpened);
                pathsChecked.Add(Game.game2D.btns[curID].pathesParams.right.pathOpened);

                // Check for black holes
                if (Game.Instance.useLoop) {
                    // Si tous les trous noirs sont créés, on skip
                    if (nbTrousNoirsCrees < maxTrousNoirsAuthorized
                        // Si il n'y a aucune target dans la direction choisie, on skip
                        && Game.FindTargetID(curID, (Dir)r) == -1
                        && !pathsChecked[r])
                    {
                        int trouNoirCreable = 0;
                        if (Game.game2D.btns[curID].pathesParams.top.nextSlotID == -1) trouNoirCreable++;
                        if (Game.game2D.btns[curID].pathesParams.left.nextSlotID == -1) trouNoirCreable++;
                        if (Game.game2D.btns[curID].pathesParams.bottom.nextSlotID == -1) trouNoirCreable++;
                        if (Game.game2D.btns[curID].pathesParams.right.nextSlotID == -1) trouNoirCreable++;
                        if (trouNoirCreable == 1) {
                            useTrouNoir = true;
                            nbTrousNoirsCrees++;
                            CreateHole(curID, r);
                        }
                    }
                }
                // Select a direction
                int loop = 0;
                // Besides sides with no target or already open, sides that lead to a Start are
                // skipped, so sources never link to each other directly. loop counts rotations;
                // after four, every side has been tried and the attempt fails.
                while ((!useTrouNoir && Game.FindTargetID(curID, (Dir)r) == -1)
                    || (pathsChecked[r] || (Game.FindTargetID(curID, (Dir)r) != -1 && Game.game2D.btns[Game.FindTargetID(curID, (Dir)r)].SpType == SlotSpType.Start)) )
                {
                    if (loop >= 4) {
                        fail = true;
                        hasNext = false;
                        break;
                    }
                    if (r + 1 > 3) {
                        r = 0;
                    }
                    else {
                        r++;
                    }
                    loop++;
                }
                if (!hasNext) {
                    break;
                }
                // As in GenerateClassicGame, a hole target comes from the nextSlotID that
                // CreateHole stored.
                int targetID = Game.FindTargetID(curID, (Dir)r);
                if (useTrouNoir) {
                    switch ((Dir)r) {
                        case Dir.Top:
                            targetID = Game.game2D.btns[curID].pathesParams.top.nextSlotID;
                            break;
                        case Dir.Left:
                            targetID = Game.game2D.btns[curID].pathesParams.left.nextSlotID;
                            break;
                        case Dir.Bottom:
                            targetID = Game.game2D.btns[curID].pathesParams.bottom.nextSlotID;
                            break;
                        case Dir.Right:
                            targetID = Game.game2D.btns[curID].pathesParams.right.nextSlotID;
                            break;
                    }
                }

                // Check if the target is already on the road
                if (btnsAlreadyAdded.Contains(Game.game2D.btns[targetID])) {
                    // A 0..99 roll; below 50 gives the 50 percent chance that allows an end under
                    // mixing.
                    int rColorMix = Random.Range(0, 100);
                    bool endAdded = false;
                    // Check if it's the end
                    if(Game.game2D.btns[targetID].nbPath < 3 && Game.game2D.btns[targetID].SpType != SlotSpType.Start) {
                        // Ending is considered only when the reached slot has fewer than three
                        // paths, is not a source, has exactly one path, and the walker is not
                        // still on its source.
                        if (Game.game2D.btns[targetID].nbPath == 1 && Game.game2D.btns[curID].SpType != SlotSpType.Start) {
                            // Without mixing, any such meeting ends the road. With mixing, it ends
                            // only after enough junctions (compteur above maxChemins) and only for
                            // compatible colours: equal, either side Blanc, or one side a
                            // secondary containing the other primary, such as Violet against Rouge
                            // or Bleu.
                            if ((!Game.Instance.useMixColors)
                                || (Game.Instance.useMixColors
                                    && rColorMix < 50
                                    && nbColors > 1
                                    && compteur > maxChemins
                                    && (Game.game2D.btns[targetID].mainColor == Game.game2D.btns[curID].mainColor
                                        || (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Violet
                                            && (Game.game2D.btns[curID].mainColor == SlotTargetColor.Rouge
                                            || Game.game2D.btns[curID].mainColor == SlotTargetColor.Bleu))
                                        || (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Vert
                                            && (Game.game2D.btns[curID].mainColor == SlotTargetColor.Bleu
                                            || Game.game2D.btns[curID].mainColor == SlotTargetColor.Jaune))
                                        || (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Orange
                                            && (Game.game2D.btns[curID].mainColor == SlotTargetColor.Rouge
                                            || Game.game2D.btns[curID].mainColor == SlotTargetColor.Jaune))
                                        || (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Blanc
                                            || Game.game2D.btns[curID].mainColor == Game.game2D.btns[targetID].mainColor)
                                        || (Game.game2D.btns[curID].mainColor == SlotTargetColor.Violet
                                            && (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Rouge
                                            || Game.game2D.btns[targetID].mainColor == SlotTargetColor.Bleu))
                                        || (Game.game2D.btns[curID].mainColor == SlotTargetColor.Vert
                                            && (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Bleu
                                            || Game.game2D.btns[targetID].mainColor == SlotTargetColor.Jaune))
                                        || (Game.game2D.btns[curID].mainColor == SlotTargetColor.Orange
                                            && (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Rouge
                                            || Game.game2D.btns[targetID].mainColor == SlotTargetColor.Jaune))
                                        || Game.game2D.btns[curID].mainColor == SlotTargetColor.Blanc
                                       )
                                   )
                                )
                            {
                                // Under mixing, meeting a slot of another colour that has linked
                                // sources ends the road at the current slot instead, but only once
                                // the road is past its first slot; the reached slot keeps its
                                // role.
                                if (Game.Instance.useMixColors
                                    && Game.game2D.btns[targetID].sourcesLinked.Count > 0
                                    && Game.game2D.btns[targetID].mainColor != Game.game2D.btns[curID].mainColor) {
                                    if (chemins.roads[icurRoad].road.Count > 1) {
                                        Game.game2D.btns[curID].SpType = SlotSpType.End;
                                        if (!chemins.roads[icurRoad].road.Contains(curID)) {
                                            chemins.roads[icurRoad].road.Add(curID);
                                        }
                                        if (useTrouNoir) {
                                            nbTrousNoirsCrees--;
                                            RemoveHole(curID, r);
                                        }
                                    }
                                }
                                else {
                                    // Otherwise the reached slot itself becomes the End of the
                                    // current road and is recorded on it.
                                    Game.game2D.btns[targetID].SpType = SlotSpType.End;
                                    if (!chemins.roads[icurRoad].road.Contains(targetID)) {
                                        chemins.roads[icurRoad].road.Add(targetID);
                                    }
                                }
                                endAdded = true;
                            }
                        }
                        if (!endAdded) {
                            // A separate 0..99 roll: below 33 gives a one-in-three chance to join
                            // a differently coloured plain slot.
                            int rColorChangeState = Random.Range(0, 100);
                            // Color Change State
                            if (Game.Instance.useMixColors) {
                                // Joins when mixing is on and either the target is a plain slot
                                // with one or two paths, a different colour and the junction
                                // budget not spent, or the target is an End whose colour does not
                                // already contain the current colour.
                                if ((Game.game2D.btns[targetID].SpType != SlotSpType.End
                                        && Game.game2D.btns[curID].mainColor != Game.game2D.btns[targetID].mainColor
                                        && Game.game2D.btns[targetID].nbPath > 0
                                        && Game.game2D.btns[targetID].nbPath < 3
                                        && rColorChangeState < 33
                                        && compteur < maxChemins)
                                 || (Game.game2D.btns[targetID].SpType == SlotSpType.End
                                    && !targetContainColor(targetID, Game.game2D.btns[curID].mainColor)))
                                {
                                    // Counts mixing junctions, which decides whether later
                                    // meetings may end a road.
                                    compteur++;
                                    // connect path
                                    switch ((Dir)r) {
                                        case Dir.Top:
                                            Game.game2D.btns[curID].pathesParams.top.pathOpened = true;
                                            Game.game2D.btns[targetID].pathesParams.bottom.pathOpened = true;
                                            break;
                                        case Dir.Left:
                                            Game.game2D.btns[curID].pathesParams.left.pathOpened = true;
                                            Game.game2D.btns[targetID].pathesParams.right.pathOpened = true;
                                            break;
                                        case Dir.Bottom:
                                            Game.game2D.btns[curID].pathesParams.bottom.pathOpened = true;
                                            Game.game2D.btns[targetID].pathesParams.top.pathOpened = true;
                                            break;
                                        case Dir.Right:
                                            Game.game2D.btns[curID].pathesParams.right.pathOpened = true;
                                            Game.game2D.btns[targetID].pathesParams.left.pathOpened = true;
                                            break;
                                    }
                                    // The target inherits every source feeding the current slot,
                                    // with duplicates skipped.
                                    foreach (BtnSlot2D sourceLinked in Game.game2D.btns[curID].sourcesLinked) {
                                        if (!Game.game2D.btns[targetID].sourcesLinked.Contains(sourceLinked)) {
                                            Game.game2D.btns[targetID].sourcesLinked.Add(sourceLinked);
                                        }
                                    }
                                    Game.game2D.btns[curID].nbPath++;
                                    Game.game2D.btns[targetID].nbPath++;

                                    // Mixes the current colour into the target's colour. Two
                                    // primaries give their secondary (Rouge + Bleu = Violet, Rouge
                                    // + Jaune = Orange, Bleu + Jaune = Vert); a secondary with one
                                    // of its primaries stays that secondary; anything else, or
                                    // Blanc on the current side, gives Blanc. An uncoloured
                                    // target, or one Blanc or outside the listed colours, takes
                                    // the current colour.
                                    SlotTargetColor newColor = SlotTargetColor.None;
                                    switch (Game.game2D.btns[targetID].mainColor) {
                                        case SlotTargetColor.None:
                                            newColor = Game.game2D.btns[curID].mainColor;
                                            break;
                                        case SlotTargetColor.Rouge:
                                            if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Rouge)
                                                newColor = SlotTargetColor.Rouge;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Bleu)
                                                newColor = SlotTargetColor.Violet;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Jaune)
                                                newColor = SlotTargetColor.Orange;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Violet)
                                                newColor = SlotTargetColor.Violet;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Vert)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Orange)
                                                newColor = SlotTargetColor.Orange;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Blanc)
                                                newColor = SlotTargetColor.Blanc;
                                            break;
                                        case SlotTargetColor.Bleu:
                                            if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Bleu)
                                                newColor = SlotTargetColor.Bleu;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Rouge)
                                                newColor = SlotTargetColor.Violet;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Jaune)
                                                newColor = SlotTargetColor.Vert;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Violet)
                                                newColor = SlotTargetColor.Violet;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Vert)
                                                newColor = SlotTargetColor.Vert;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Orange)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Blanc)
                                                newColor = SlotTargetColor.Blanc;
                                            break;
                                        case SlotTargetColor.Jaune:
                                            if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Jaune)
                                                newColor = SlotTargetColor.Jaune;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Bleu)
                                                newColor = SlotTargetColor.Vert;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Rouge)
                                                newColor = SlotTargetColor.Orange;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Violet)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Vert)
                                                newColor = SlotTargetColor.Vert;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Orange)
                                                newColor = SlotTargetColor.Orange;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Blanc)
                                                newColor = SlotTargetColor.Blanc;
                                            break;
                                        case SlotTargetColor.Violet:
                                            if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Jaune)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Bleu)
                                                newColor = SlotTargetColor.Violet;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Rouge)
                                                newColor = SlotTargetColor.Violet;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Violet)
                                                newColor = SlotTargetColor.Violet;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Vert)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Orange)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Blanc)
                                                newColor = SlotTargetColor.Blanc;
                                            break;
                                        case SlotTargetColor.Vert:
                                            if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Jaune)
                                                newColor = SlotTargetColor.Vert;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Bleu)
                                                newColor = SlotTargetColor.Vert;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Rouge)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Violet)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Vert)
                                                newColor = SlotTargetColor.Vert;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Orange)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Blanc)
                                                newColor = SlotTargetColor.Blanc;
                                            break;
                                        case SlotTargetColor.Orange:
                                            if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Jaune)
                                                newColor = SlotTargetColor.Orange;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Bleu)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Rouge)
                                                newColor = SlotTargetColor.Orange;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Violet)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Vert)
                                                newColor = SlotTargetColor.Blanc;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Orange)
                                                newColor = SlotTargetColor.Orange;
                                            else if (Game.game2D.btns[curID].mainColor == SlotTargetColor.Blanc)
                                                newColor = SlotTargetColor.Blanc;
                                            break;
                                        default:
                                            newColor = Game.game2D.btns[curID].mainColor;
                                            break;
                                    }
                                    // Only an End target stores the mixed colour itself; a plain
                                    // target gets it through ApplyColorOnRoad below, which
                                    // repaints the current road.
                                    if (Game.game2D.btns[targetID].SpType == SlotSpType.End) {
                                        Game.game2D.btns[targetID].mainColor = newColor;
                                    }

                                    chemins.roads[icurRoad].road.Add(targetID);
                                    btnsAlreadyAdded.Add(Game.game2D.btns[targetID]);

                                    // Both recursion guards are reset so this spread starts with a
                                    // budget of 50 calls and no road marked.
                                    successiveApplyColors = 0;
                                    roadsAlreadyChecked.Clear();
                                    if (Game.game2D.btns[targetID].SpType != SlotSpType.End) {
                                        ApplyColorOnRoad(chemins.roads[icurRoad], newColor);
                                    }

                                    // Both facing sides record the road's first slot and the mixed
                                    // colour.
                                    switch ((Dir)r) {
                                        case Dir.Top:
                                            // The road's first slot, the one its sourceName names.
                                            Game.game2D.btns[curID].pathesParams.top.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                                            Game.game2D.btns[curID].pathesParams.top.pathColor = newColor;
                                            Game.game2D.btns[targetID].pathesParams.bottom.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                                            Game.game2D.btns[targetID].pathesParams.bottom.pathColor = newColor;
                                            break;
                                        case Dir.Left:
                                            Game.game2D.btns[curID].pathesParams.left.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                                            Game.game2D.btns[curID].pathesParams.left.pathColor = newColor;
                                            Game.game2D.btns[targetID].pathesParams.right.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                                            Game.game2D.btns[targetID].pathesParams.right.pathColor = newColor;
                                            break;
                                        case Dir.Bottom:
                                            Game.game2D.btns[curID].pathesParams.bottom.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                                            Game.game2D.btns[curID].pathesParams.bottom.pathColor = newColor;
                                            Game.game2D.btns[targetID].pathesParams.top.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                                            Game.game2D.btns[targetID].pathesParams.top.pathColor = newColor;
                                            break;
                                        case Dir.Right:
                                            Game.game2D.btns[curID].pathesParams.right.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                                            Game.game2D.btns[curID].pathesParams.right.pathColor = newColor;
                                            Game.game2D.btns[targetID].pathesParams.left.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                                            Game.game2D.btns[targetID].pathesParams.left.pathColor = newColor;
                                            break;
                                    }

                                    curID = targetID;
                                    // Skips the end handling below; the walk goes on from the
                                    // joined slot, carrying the mixed colour.
                                    continue;
                                }
                            }
                        }
                        // Mixing is off or its conditions failed, so the meeting ends this road.
                        endAdded = true;
                    }
                    else {
                        endAdded = true;
                    }
                    if (endAdded) {
                        // The hole made this pass led to a slot already placed, so it is undone
                        // and its count given back.
                        if (useTrouNoir) {
                            nbTrousNoirsCrees--;
                            RemoveHole(curID, r);
                        }

                        // A road that grew past its first slot and stops on a plain slot with a
                        // single path gets that slot as an extra End.
                        if (chemins.roads[icurRoad].road.Count > 1 && Game.game2D.btns[curID].nbPath == 1 && Game.game2D.btns[curID].SpType == SlotSpType.Nothing) {
                            Game.game2D.btns[curID].SpType = SlotSpType.End;
                            if (!chemins.roads[icurRoad].road.Contains(curID)) {
                                chemins.roads[icurRoad].road.Add(curID);
                            }
                        }

                        // Select an other case
                        bool isNewSourceFinded = false;
                        // Sources that have not started take priority, and their road index is
                        // their position in btnSources.
                        foreach (BtnSlot2D btn in Game.game2D.btnSources) {
                            if (btn.nbPath == 0) {
                                curID = btn.slotID;
                                isNewSourceFinded = true;
                                icurRoad = Game.game2D.btnSources.IndexOf(btn);
                                break;
                            }
                        }
                        if (!isNewSourceFinded) {
                            // With every source started, a random placed slot that can still grow
                            // starts a new branch road.
                            List<BtnSlot2D> shuffleList = Utils.shuffleClone(btnsAlreadyAdded);
                            bool isNewPathAvailable = false;
                            foreach (BtnSlot2D btn in shuffleList) {
                                bool sourceAsAPath = false;
                                foreach (Road btnRoad in chemins.roads) {
                                    // Marks slots that already head a branch road (a road named
                                    // after them while they are not a Start), so no slot starts
                                    // two branches.
                                    if(btnRoad.sourceName == "slot-"+btn.slotID && btn.SpType != SlotSpType.Start) {
                                        sourceAsAPath = true;
                                        break;
                                    }
                                }
                                if (btn.nbPath < 3 && btn.nbPath + NbPasDispo(btn.slotID) < 4 && btn.SpType != SlotSpType.End && !sourceAsAPath) {
                                    curID = btn.slotID;
                                    isNewPathAvailable = true;
                                    // A road that never got past its first slot is dropped before
                                    // the new branch road is added, unless that slot is an End.
                                    if (chemins.roads[icurRoad].road.Count == 1 && Game.game2D.btns[chemins.roads[icurRoad].road[0]].SpType != SlotSpType.End) {
                                        chemins.roads.RemoveAt(icurRoad);
                                    }
                                    chemins.roads.Add(new Road());
                                    icurRoad = chemins.roads.Count - 1;
                                    chemins.roads[icurRoad].sourceName = "slot-" + curID;
                                    chemins.roads[icurRoad].road.Add(curID);
                                    break;
                                }
                            }
                            if (!isNewPathAvailable) {
                                fail = true;
                                hasNext = false;
                                break;
                            }
                        }
                    }
                }
                else {
                    // connect path
                    switch ((Dir)r) {
                        case Dir.Top:
                            Game.game2D.btns[curID].pathesParams.top.pathOpened = true;
                            Game.game2D.btns[targetID].pathesParams.bottom.pathOpened = true;

                            // Each opened side records the road's first slot and the current
                            // colour, on both facing sides.
                            Game.game2D.btns[curID].pathesParams.top.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                            Game.game2D.btns[curID].pathesParams.top.pathColor = Game.game2D.btns[curID].mainColor;
                            Game.game2D.btns[targetID].pathesParams.bottom.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                            Game.game2D.btns[targetID].pathesParams.bottom.pathColor = Game.game2D.btns[curID].mainColor;
                            break;
                        case Dir.Left:
                            Game.game2D.btns[curID].pathesParams.left.pathOpened = true;
                            Game.game2D.btns[targetID].pathesParams.right.pathOpened = true;

                            Game.game2D.btns[curID].pathesParams.left.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                            Game.game2D.btns[curID].pathesParams.left.pathColor = Game.game2D.btns[curID].mainColor;
                            Game.game2D.btns[targetID].pathesParams.right.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                            Game.game2D.btns[targetID].pathesParams.right.pathColor = Game.game2D.btns[curID].mainColor;
                            break;
                        case Dir.Bottom:
                            Game.game2D.btns[curID].pathesParams.bottom.pathOpened = true;
                            Game.game2D.btns[targetID].pathesParams.top.pathOpened = true;

                            Game.game2D.btns[curID].pathesParams.bottom.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                            Game.game2D.btns[curID].pathesParams.bottom.pathColor = Game.game2D.btns[curID].mainColor;
                            Game.game2D.btns[targetID].pathesParams.top.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                            Game.game2D.btns[targetID].pathesParams.top.pathColor = Game.game2D.btns[curID].mainColor;
                            break;
                        case Dir.Right:
                            Game.game2D.btns[curID].pathesParams.right.pathOpened = true;
                            Game.game2D.btns[targetID].pathesParams.left.pathOpened = true;

                            Game.game2D.btns[curID].pathesParams.right.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                            Game.game2D.btns[curID].pathesParams.right.pathColor = Game.game2D.btns[curID].mainColor;
                            Game.game2D.btns[targetID].pathesParams.left.sourcesLinked.Add(Game.game2D.btns[chemins.roads[icurRoad].road[0]]);
                            Game.game2D.btns[targetID].pathesParams.left.pathColor = Game.game2D.btns[curID].mainColor;
                            break;
                    }

                    // The target inherits every source feeding the current slot, so each slot
                    // lists all sources upstream of it.
                    foreach (BtnSlot2D sourceLinked in Game.game2D.btns[curID].sourcesLinked) {
                        if (!Game.game2D.btns[targetID].sourcesLinked.Contains(sourceLinked)) {
                            Game.game2D.btns[targetID].sourcesLinked.Add(sourceLinked);
                        }
                    }

                    Game.game2D.btns[curID].nbPath++;
                    Game.game2D.btns[targetID].nbPath++;
                    // A free slot takes the current colour, so a road that meets no other stays
                    // one colour.
                    Game.game2D.btns[targetID].mainColor = Game.game2D.btns[curID].mainColor;

                    curID = targetID;
                    btnsAlreadyAdded.Add(Game.game2D.btns[curID]);
                    chemins.roads[icurRoad].road.Add(curID);
                }
            }
            // Backward to a btn who has maximum two way opened
            else {
                // The current slot cannot grow: start the next unstarted source, or else branch
                // from a random placed slot, as in the meeting case above.
                bool isNewSourceFinded = false;
                foreach (BtnSlot2D btn in Game.game2D.btnSources) {
                    if (btn.nbPath == 0) {
                        curID = btn.slotID;
                        isNewSourceFinded = true;
                        icurRoad = Game.game2D.btnSources.IndexOf(btn);
                        break;
                    }
                }
                if (!isNewSourceFinded) {
                    List<BtnSlot2D> shuffleList = Utils.shuffleClone(btnsAlreadyAdded);
                    bool isNewPathAvailable = false;
                    foreach (BtnSlot2D btn in shuffleList) {
                        bool sourceAsAPath = false;
                        foreach (Road btnRoad in chemins.roads) {
                            if (btnRoad.sourceName == "slot-" + btn.slotID && btn.SpType != SlotSpType.Start) {
                                sourceAsAPath = true;
                                break;
                            }
                        }
                        if (btn.nbPath < 3 && btn.nbPath + NbPasDispo(btn.slotID) < 4 && btn.SpType != SlotSpType.End && !sourceAsAPath) {
                            if (useTrouNoir) {
                                nbTrousNoirsCrees--;
                                RemoveHole(curID, r);
                            }

                            curID = btn.slotID;
                            isNewPathAvailable = true;
                            // A road still at its first slot is removed before the new branch road
                            // is added.
                            if (chemins.roads[icurRoad].road.Count == 1) {
                                chemins.roads.RemoveAt(icurRoad);
                            }
                            chemins.roads.Add(new Road());
                            icurRoad = chemins.roads.Count - 1;
                            chemins.roads[icurRoad].sourceName = "slot-" + curID;
                            chemins.roads[icurRoad].road.Add(curID);
                            break;
                        }
                    }
                    if (!isNewPathAvailable) {
                        fail = true;
                        hasNext = false;
                        break;
                    }
                }
            }
        }

        // With loops on, an attempt with no hole in place is rejected.
        if (Game.Instance.useLoop && nbTrousNoirsCrees <= 0) {
            fail = true;
        }

        // Init bordures
        foreach (BtnSlot2D btn in Game.game2D.btns) {
            if (btn.nbPath == 1) {
                if (btn.SpType == SlotSpType.Nothing) {
                    btn.SpType = SlotSpType.End;
                }
                btn.type = SlotType.End;
                // Unlike GenerateClassicGame, pieces always receive their solved rotation here;
                // the hidden state is applied after the level is accepted.
                if (btn.pathesParams.left.pathOpened) btn.Init(true, 0);
                else if (btn.pathesParams.top.pathOpened) btn.Init(true, 1);
                else if (btn.pathesParams.right.pathOpened) btn.Init(true, 2);
                else if (btn.pathesParams.bottom.pathOpened) btn.Init(true, 3);
            }
            else if (btn.nbPath == 2) {
                if ((btn.pathesParams.left.pathOpened && btn.pathesParams.right.pathOpened) || (btn.pathesParams.top.pathOpened && btn.pathesParams.bottom.pathOpened)) {
                    btn.type = SlotType.Straight;
                    if (btn.pathesParams.left.pathOpened && btn.pathesParams.right.pathOpened) btn.Init(true, 0);
                    else if (btn.pathesParams.top.pathOpened && btn.pathesParams.bottom.pathOpened) btn.Init(true, 1);
                }
                else {
                    btn.type = SlotType.Curve;
                    if (btn.pathesParams.bottom.pathOpened && btn.pathesParams.left.pathOpened) btn.Init(true, 0);
                    else if (btn.pathesParams.left.pathOpened && btn.pathesParams.top.pathOpened) btn.Init(true, 1);
                    else if (btn.pathesParams.top.pathOpened && btn.pathesParams.right.pathOpened) btn.Init(true, 2);
                    else if (btn.pathesParams.right.pathOpened && btn.pathesParams.bottom.pathOpened) btn.Init(true, 3);
                }
            }
            else if (btn.nbPath == 3) {
                btn.type = SlotType.Cross;
                if (btn.pathesParams.right.pathOpened && btn.pathesParams.bottom.pathOpened && btn.pathesParams.left.pathOpened) btn.Init(true, 0);
                else if (btn.pathesParams.bottom.pathOpened && btn.pathesParams.left.pathOpened && btn.pathesParams.top.pathOpened) btn.Init(true, 1);
                else if (btn.pathesParams.left.pathOpened && btn.pathesParams.top.pathOpened && btn.pathesParams.right.pathOpened) btn.Init(true, 2);
                else if (btn.pathesParams.top.pathOpened && btn.pathesParams.right.pathOpened && btn.pathesParams.bottom.pathOpened) btn.Init(true, 3);

            }
        }

        //Calculate nb targets
        foreach (BtnSlot2D btnS2D in Game.game2D.btns) {
            if (btnS2D.SpType == SlotSpType.End) {
                Game.Instance.NbTargets++;
            }
        }

        // Check if the level have to be regenerated
        int nbMaxFails = 100;
        // Same rule as in GenerateClassicGame: out-of-range target counts or a failed walk retry,
        // up to 100 nested attempts in all.
        if (successivesFails < nbMaxFails) {
            if (Game.Instance.NbTargets < Game.Instance.minTargets
                || Game.Instance.NbTargets > Game.Instance.maxTargets
                || fail)
            {
                successivesFails++;
                Game.Instance.Reset();
                Game.Instance.GenerateGame();
            }
            else {
                Game.game2D.CheckAllLinks();
                Game.targetColorsReady = true;
                if (!Game.Instance.solution) {
                    // Outside solution mode every piece is re-initialised with Init(false, 0)
                    // after the first CheckAllLinks and the links are checked again, so the first
                    // check runs on the solved layout.
                    foreach (BtnSlot2D btnS2D in Game.game2D.btns) {
                        btnS2D.Init(false, 0);
                    }
                    Game.game2D.CheckAllLinks();
                    if (Game.Instance.useTimer) {
                        // Same timer rule as in GenerateClassicGame: secondsPerTarget per target
                        // plus one per other slot.
                        Game.maxTimer = Game.secondsPerTarget * Game.Instance.NbTargets + ((Game.game2D != null ? Game.game2D.btns.Count : Game.game3D.btns.Count) - Game.Instance.NbTargets);
                        Game.curTimer = 0f;
                        Game.game2D.timerJauge.value = 1;
                    }
                }
            }
        }
        else {
            // After 100 regenerations the last attempt stays as generated and the label shows the
            // failure in red.
            Game.Instance.txt_targets.text = "FAIL...";
            Game.Instance.txt_targets.color = Color.red;
        }
    }

    /// <summary>
    /// Tells whether a target's colour already contains the given colour. A primary contains only
    /// itself, a secondary contains itself and its two primaries, and Blanc contains everything.
    /// For example, a Vert target with Jaune gives true, while a Rouge target with Violet gives
    /// false.
    /// </summary>
    private bool targetContainColor(int targetID, SlotTargetColor color) {
        if (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Rouge
            && color == SlotTargetColor.Rouge) {
            return true;
        }
        if (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Bleu
            && color == SlotTargetColor.Bleu) {
            return true;
        }
        if (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Jaune
            && color == SlotTargetColor.Jaune) {
            return true;
        }
        if (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Violet) {
            if (color == SlotTargetColor.Violet
                || color == SlotTargetColor.Rouge
                || color == SlotTargetColor.Bleu) {
                return true;
            }
        }
        if (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Vert) {
            if (color == SlotTargetColor.Vert 
                || color == SlotTargetColor.Bleu 
                || color == SlotTargetColor.Jaune) {
                return true;
            }
        }
        if (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Orange) {
            if (color == SlotTargetColor.Orange
                || color == SlotTargetColor.Rouge
                || color == SlotTargetColor.Jaune) {
                return true;
            }
        }
        if (Game.game2D.btns[targetID].mainColor == SlotTargetColor.Blanc) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Repaints the road's non-Start slots with newColor in order and stops after the first End
    /// slot. At each slot it recursively repaints every other unmarked road of more than one slot
    /// that shares it, provided the shared slot is plain.
    /// </summary>
    private void ApplyColorOnRoad(Road road, SlotTargetColor newColor) {
        // All calls of one spread share this budget of 50, set back to 0 by the caller before each
        // top-level spread.
        if (successiveApplyColors >= 50)
            return;

        successiveApplyColors++;
        // Marking the road before walking it keeps a road it crosses from recursing back into it.
        roadsAlreadyChecked.Add(chemins.roads.IndexOf(road));

        for (int i = 0; i < road.road.Count; i++) {
            BtnSlot2D btn = Game.game2D.btns[road.road[i]];
            // Sources keep their own colour; End slots are repainted and then end the walk below.
            if (btn.SpType != SlotSpType.Start) {
                btn.mainColor = newColor;
            }

            // Only plain slots pass a colour on to other roads, so a road never spreads beyond a
            // Start or End slot it shares.
            for (int a = 0; a < chemins.roads.Count; a++) {
                if (!roadsAlreadyChecked.Contains(a)
                    && (chemins.roads[a].road.Contains(btn.slotID)
                    && chemins.roads[a].road.Count > 1
                    && btn.SpType == SlotSpType.Nothing))
                {
                    ApplyColorOnRoad(chemins.roads[a], newColor);
                }
            }

            if (btn.SpType == SlotSpType.End)
                return;
        }
    }

    /// <summary>
    /// Links side dir of an edge slot (0 top, 1 left, 2 bottom, 3 right) to the slot on the
    /// opposite edge of the same column or row, storing nextSlotID on both facing sides. The
    /// arithmetic assumes row-major IDs of width gameSize.x and only lands on the opposite edge for
    /// a slot on the matching edge.
    /// </summary>
    public void CreateHole(int slotSelected, int dir) {
        int targetID = -1;
        // top
        if (dir == 0) {
            // Top of row 0 wraps to the last row. On a 4 by 3 grid, slot 2 gives 2 + (3 - 1) * 4 =
            // 10.
            targetID = Game.game2D.btns[slotSelected].slotID + ((int)Game.gameSize.y - 1) * (int)Game.gameSize.x;
            Game.game2D.btns[slotSelected].pathesParams.top.nextSlotID = targetID;
            Game.game2D.btns[targetID].pathesParams.bottom.nextSlotID = slotSelected;
        }
        // left
        else if (dir == 1) {
            // Left of column 0 wraps to the last column of the same row. On a 4 by 3 grid, slot 8
            // gives 8 + 3 = 11.
            targetID = Game.game2D.btns[slotSelected].slotID + ((int)Game.gameSize.x - 1);
            Game.game2D.btns[slotSelected].pathesParams.left.nextSlotID = targetID;
            Game.game2D.btns[targetID].pathesParams.right.nextSlotID = slotSelected;
        }
        // bottom
        else if (dir == 2) {
            // Bottom of the last row wraps to row 0. On a 4 by 3 grid, slot 10 gives 10 - 8 = 2.
            targetID = Game.game2D.btns[slotSelected].slotID - ((int)Game.gameSize.y - 1) * (int)Game.gameSize.x;
            Game.game2D.btns[slotSelected].pathesParams.bottom.nextSlotID = targetID;
            Game.game2D.btns[targetID].pathesParams.top.nextSlotID = slotSelected;
        }
        // Right
        else if (dir == 3) {
            // Right of the last column wraps to column 0. On a 4 by 3 grid, slot 11 gives 11 - 3 =
            // 8.
            targetID = Game.game2D.btns[slotSelected].slotID - ((int)Game.gameSize.x - 1);
            Game.game2D.btns[slotSelected].pathesParams.right.nextSlotID = targetID;
            Game.game2D.btns[targetID].pathesParams.left.nextSlotID = slotSelected;
        }

        // Both slots refresh their borders so the new link is shown.
        Game.game2D.btns[slotSelected].SetBordures();
        Game.game2D.btns[targetID].SetBordures();
    }

    /// <summary>
    /// Undoes CreateHole for the same slot and dir: it recomputes the opposite slot with the same
    /// arithmetic and sets both facing nextSlotID values back to -1. It must get the exact pair
    /// CreateHole got, or it clears sides of the wrong slot.
    /// </summary>
    private void RemoveHole(int slotSelected, int dir) {
        int targetID = -1;
        // top
        if (dir == 0) {
            targetID = Game.game2D.btns[slotSelected].slotID + ((int)Game.gameSize.y - 1) * (int)Game.gameSize.x;
            Game.game2D.btns[slotSelected].pathesParams.top.nextSlotID = -1;
            Game.game2D.btns[targetID].pathesParams.bottom.nextSlotID = -1;
        }
        // left
        else if (dir == 1) {
            targetID = Game.game2D.btns[slotSelected].slotID + ((int)Game.gameSize.x - 1);
            Game.game2D.btns[slotSelected].pathesParams.left.nextSlotID = -1;
            Game.game2D.btns[targetID].pathesParams.right.nextSlotID = -1;
        }
        // bottom
        else if (dir == 2) {
            targetID = Game.game2D.btns[slotSelected].slotID - ((int)Game.gameSize.y - 1) * (int)Game.gameSize.x;
            Game.game2D.btns[slotSelected].pathesParams.bottom.nextSlotID = -1;
            Game.game2D.btns[targetID].pathesParams.top.nextSlotID = -1;
        }
        // Right
        else if (dir == 3) {
            targetID = Game.game2D.btns[slotSelected].slotID - ((int)Game.gameSize.x - 1);
            Game.game2D.btns[slotSelected].pathesParams.right.nextSlotID = -1;
            Game.game2D.btns[targetID].pathesParams.left.nextSlotID = -1;
        }

        // Both slots refresh their borders after the link is cleared.
        Game.game2D.btns[slotSelected].SetBordures();
        Game.game2D.btns[targetID].SetBordures();
    }
    

    /// <summary>
    /// Tells whether an x by y row-major grid has a neighbour on side dir of slotID, with row 0 at
    /// the top. On a 4 by 3 grid: slot 2 has no top (2 - 4 &lt; 0), slot 4 has no left (3 % 4 ==
    /// 3), slot 3 has no right (4 % 4 == 0), slot 9 has no bottom (13 &gt; 11).
    /// </summary>
    public static bool CheckCanConnect(int slotID, Dir dir, int x, int y) {
        switch (dir) {
            case Dir.Top:
                if (slotID - x < 0)
                    return false;
                return true;
            case Dir.Left:
                if (slotID - 1 < 0 || (slotID - 1) % x == x - 1)
                    return false;
                return true;
            case Dir.Bottom:
                if (slotID + x > x * y - 1)
                    return false;
                return true;
            case Dir.Right:
                if (slotID + 1 > x * y - 1 || (slotID + 1) % x == 0)
                    return false;
                return true;
        }
        // Reached only for a dir outside the four listed sides.
        return false;
    }

    /// <summary>
    /// Counts the sides with no neighbour, meaning grid edges that have not been linked by a hole.
    /// </summary>
    public static int NbPasDispo(int slotID) {
        // Counts the sides where FindTargetID returns -1. A result of 2 means the growth test
        // nbPath + NbPasDispo < 4 lets the slot grow only while it has at most one path.
        int nbNotAvailable = 0;
        for(int i = 0; i < 4; i++) {
            if (Game.FindTargetID(slotID, (Dir)i) == -1) {
                nbNotAvailable++;
            } 
        }
        return nbNotAvailable;
    }
}
