/*
 * Runs a sliding-tile puzzle. OnEnable calls Reset, which puts every tile back into the slot with
 * the same index and gives it a piece from one randomly chosen puzzle. It then calls InitGame,
 * which moves one tile to the poubelle box and shuffles the board with 15 random moves of the
 * empty slot. TileMove moves tiles into the empty slot and calls CheckEndGame. When every filled
 * slot again holds its own tile, the game records the success and returns to the in-game view. The
 * tiles and slots lists must line up by index with each puzzle's pieces.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Slot
{
    public Transform slot;
    public UnityEngine.UI.Image img;
    /// <summary>
    /// Marks the slot with no tile; Melange and TileMove read this flag to find where a tile may go
    /// and update it on each move.
    /// </summary>
    public bool isEmpty;
}

[System.Serializable]
public class PuzzleMove
{
    public Dir moveDir;
    public int slotID = -1;
}

[System.Serializable]
public class Puzzles
{
    public List<Sprite> pieces = new List<Sprite>();
}

public class Puzzle : MonoBehaviour
{
    public Transform poubelle;        // 取り除いたタイルを入れる箱

    /// <summary>
    /// Each tile's resting local position inside its slot, taken from the first tile when the
    /// puzzle is enabled.
    /// </summary>
    Vector3 initPos;

    public bool isMoving = false;

    public List<Puzzles> puzzles = new List<Puzzles>();
    public Slot[] slots = new Slot[0];
    public List<Transform> tiles = new List<Transform>();
    public int gameSizeX = 3;
    public int gameSizeY = 3;

    public AnimationCurve moveCurve = AnimationCurve.Linear(0,0,1,1);

    List<PuzzleMove> soluce = new List<PuzzleMove>();

    /// <summary>
    /// Index of the tile taken off the board, so slot 2 starts as the empty one.
    /// </summary>
    int tileToRemove = 2;

    void OnEnable()
    {
        // Read before Reset moves the tiles, so every tile is later placed at this same local
        // offset.
        initPos = tiles[0].localPosition;
        Reset();
        InitGame();
    }

    void Reset()
    {
        // The chosen puzzle needs at least tiles.Count pieces, because piece i is shown in slot i.
        int index = Random.Range(0, puzzles.Count);

        // とりあえずリセット
        for (int i = 0; i < tiles.Count; ++i)
        {
            tiles[i].name = "Tile" + i.ToString("D2");
            slots[i].slot.name = "Slot" + i.ToString("D2");
            tiles[i].SetParent(slots[i].slot);
            tiles[i].localPosition = initPos;
            tiles[i].localScale = Vector3.one;
            slots[i].img.sprite = puzzles[index].pieces[i];
            //最初は空のコンテナはなし
            slots[i].isEmpty = false;
        }

        soluce.Clear();
        isMoving = false;
    }

    void InitGame()
    {
        tiles[tileToRemove].SetParent(poubelle);
        tiles[tileToRemove].localScale = Vector3.one;
        slots[tileToRemove].isEmpty = true;

        // Shuffling by legal moves from the solved layout means the board can always be solved.
        Melange();
    }

    void Melange()
    {
        // Number of random moves made while shuffling; the soluce list gets the same number of
        // entries.
        int soluceLength = 15;
        int wantingIgnoreDir = -1;

        for(int i = 0; i < soluceLength; i++)
        {
            soluce.Add(new PuzzleMove());
        }

        for (int i = 0; i < soluceLength; i++)
        {
            //0:Top,1:Left,2:Bottom,3:Right
            int moveToDir = Random.Range(0, 4);

            //直前の移動を戻さない
            if (i > 0 && moveToDir == wantingIgnoreDir)
            {
                // A pick that would undo the previous move is turned to the next direction.
                moveToDir++;
                moveToDir %= 4;
            }

            //そこにある駒は移動
            int dirTarget = -1;
            //空いているコンテナ番号
            int emptySlot = -1;
            // Finds the first slot flagged empty; after InitGame this is the slot of the removed
            // tile.
            for (int j = 0; j < slots.Length; j++)
            {
                if (slots[j].isEmpty)
                {
                    emptySlot = j;
                    break;
                }
            }

            //回りたい方向が戻すであってはだめなので、
            while (dirTarget == -1 || moveToDir == wantingIgnoreDir)
            {
                //移動できるかを調べて、できないとき-1
                dirTarget = checkDir(emptySlot, (Dir)moveToDir);

                if (dirTarget == -1 || moveToDir == wantingIgnoreDir)
                {
                    // Turns through the directions in order until the neighbour exists and is not
                    // the reverse of the last move; in a corner of a 3x3 grid, only two directions
                    // are legal.
                    moveToDir = (moveToDir + 1) % 4;
                }
            }

            //次は逆方向を避ける
            wantingIgnoreDir = (moveToDir + 2) % 4;

            //回そうとしている駒を持ってくる
            int tileTarget = GetTile(dirTarget);

            // The tile next to the empty slot, in the chosen direction, slides into the empty
            // slot, and its old slot becomes the new empty one.
            tiles[tileTarget].SetParent(slots[emptySlot].slot);
            tiles[tileTarget].localPosition = initPos;
            tiles[tileTarget].localScale = Vector3.one;

            //コンテナの確認を行う
            slots[emptySlot].isEmpty = false;
            slots[dirTarget].isEmpty = true;

            //手順の差し込み
            PuzzleMove newP = new PuzzleMove();
            //回るコンテナの番号を記録
            newP.slotID = emptySlot;
            //回した方向を記録
            newP.moveDir = (Dir)moveToDir;
            // Filled from the end, so the list starts with the last shuffle move and can be
            // replayed to undo the shuffle.
            soluce[soluceLength - 1 - i] = newP;
        }
    }

    /// <summary>
    /// Returns the index in tiles of the first child of the slot; it returns -1 when the slot is
    /// empty or that child is not in the list.
    /// </summary>
    int GetTile(int slotID)
    {
        Transform tr = null;

        if (!slots[slotID].isEmpty)
        {
            tr = slots[slotID].slot.GetChild(0);
            
            for (int j = 0; j < tiles.Count; j++)
            {
                if (tiles[j] == tr)
                {
                    return j;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Gives the neighbouring slot index on a grid numbered row by row, or -1 at an edge. On a 3x3
    /// grid, Left from slot 3 gives 2, but 2 % 3 == 2 is the last column of the row above, so the
    /// result is -1. Right from slot 2 gives 3, and 3 % 3 == 0, so the result is also -1.
    /// </summary>
    public int checkDir(int slotID, Dir dir)
    {
        switch (dir)
        {
            case Dir.Top:
                if (slotID - gameSizeX >= 0)
                    return slotID - gameSizeX;
                return -1;
            case Dir.Left:
                if (slotID - 1 >= 0 && (slotID - 1) % gameSizeX != gameSizeX - 1)
                    return slotID - 1;
                return -1;
            case Dir.Bottom:
                if (slotID + gameSizeX <= gameSizeX * gameSizeY - 1)
                    return slotID + gameSizeX;
                return -1;
            case Dir.Right:
                if (slotID + 1 <= gameSizeX * gameSizeY - 1 && (slotID + 1) % gameSizeX != 0)
                    return slotID + 1;
                return -1;
            default:
                return -1;
        }
    }

    public void CheckEndGame()
    {
        // The empty slot is skipped, so the board counts as solved while the removed tile is still
        // off it.
        for (int i = 0; i < slots.Length; i++)
        {
            if (!slots[i].isEmpty)
            {
                //番号がコンテナに置かれている絵とちゃんと対応しているか
                if (tiles[i] != tiles[GetTile(i)])
                {
                    return;
                }
            }
        }

        PuzzleSolved();
    }

    void PuzzleSolved()
    {
        // The level number is padded to four digits in the tracking path, so level 42 becomes
        // 0042.
        if(Game.game3D.isDaily)
            PluginScript.Instance.track("HintPuzzleSolved/DailyChallenge/" + Game.Instance.dailyLvlID().ToString("D4"));
        else
            PluginScript.Instance.track("HintPuzzleSolved/" + Game.Instance.currentLevel.ToString("D4"));

        Prefs.Instance.pref_nbPuzzleDone.val++;

        Game.Instance.puzzle.SetActive(false);
        Game.Instance.ingame.SetActive(true);
        Game.Instance.SetSolution(true);
    }
}
