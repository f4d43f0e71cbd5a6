using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One side of a slot: the slot it leads to, whether the slot opens there, and the water that
/// goes through it.
/// </summary>
[System.Serializable]
public class PathParams
{
    public int nextSlotID = -1;
    public bool pathOpened;
    public List<BtnSlot2D> sourcesLinked = new List<BtnSlot2D>();
    public SlotTargetColor pathColor;
}

[System.Serializable]
public class PathesParams
{
    public PathParams top = new PathParams();
    public PathParams left = new PathParams();
    public PathParams bottom = new PathParams();
    public PathParams right = new PathParams();
}

/// <summary>
/// A river slot and its rules: its openings come from its type and rotation, and water flows from
/// the start (classic) or the sources (colours) through sides open on both slots. In 2D it is an
/// image turned with the rotation and coloured by its water; a tap turns it.
/// </summary>
public class BtnSlot2D : MonoBehaviour, IPointerClickHandler
{
    public int slotID;
    public SlotType type;
    public SlotSpType SpType;
    public int rotation;
    public PathesParams pathesParams = new PathesParams();
    // Sides opened by LevelsGenerator while it builds a level.
    public int nbPath;

    public bool linkedToStart;
    public bool alreadyChecked;
    public float delayAnimRiver;
    // Delay between a slot and the next one down the river.
    public float timeBetweenRivers = 0.1f;

    [Header("Colors")]
    public SlotTargetColor mainColor;
    public Color sourceColor;
    public List<BtnSlot2D> sourcesLinked = new List<BtnSlot2D>();
    public List<bool> sourcesChecked = new List<bool>();
    public int nbColorChecked;
    public bool colorChecked;

    [Header("2D")]
    public Image img;
    public Color waterColor = new Color(0.3f, 0.6f, 1f);
    public Color dryColor = Color.grey;

    bool targetFilled;

    // Openings at rotation 0, by SlotType: none, Left+Right, Bottom+Left, Right+Bottom+Left, Left.
    static readonly Dir[][] baseOpenings = new Dir[][]
    {
        new Dir[0],
        new Dir[] { Dir.Left, Dir.Right },
        new Dir[] { Dir.Bottom, Dir.Left },
        new Dir[] { Dir.Right, Dir.Bottom, Dir.Left },
        new Dir[] { Dir.Left },
    };

    // The base colours in each SlotTargetColor (Rouge 1, Bleu 2, Jaune 4): a mix holds those of its
    // parts, which gives LevelsGenerator's table.
    static readonly int[] baseColors = new int[] { 0, 1, 2, 4, 3, 6, 5, 7 };

    public PathParams Side(Dir dir)
    {
        switch (dir)
        {
            case Dir.Top: return pathesParams.top;
            case Dir.Left: return pathesParams.left;
            case Dir.Bottom: return pathesParams.bottom;
            default: return pathesParams.right;
        }
    }

    static BtnSlot2D GetSlot(int id)
    {
        if (Game.Instance is Game3D)
            return Game.game3D.btns[id];
        return Game.game2D.btns[id];
    }

    /// <summary>
    /// Sets the rotation (r, or a random one) and opens the sides of the type turned r quarters
    /// clockwise, which takes Left to Top, Top to Right, Right to Bottom and Bottom to Left.
    /// </summary>
    public void Init(bool fixedRotation, int r)
    {
        rotation = fixedRotation ? r : Random.Range(0, 4);
        for (int d = 0; d < 4; d++)
            Side((Dir)d).pathOpened = false;
        foreach (Dir open in baseOpenings[(int)type])
            Side((Dir)(((int)open + 3 * rotation) % 4)).pathOpened = true;
        ShowRotation();
    }

    protected virtual void ShowRotation()
    {
        img.transform.localEulerAngles = new Vector3(0f, 0f, -90f * rotation);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Game.GamePaused() || Game.Instance.solution || Game.clickLocked)
            return;

        Turn(false);
    }

    /// <summary>
    /// A quarter turn clockwise, then the water is traced again.
    /// </summary>
    public virtual void Turn(bool silent)
    {
        Init(true, (rotation + 1) % 4);
        if (!silent)
            Sounds.Instance.PlaySoundMulti(SFX.Turn);
        Game.Instance.CheckAllLinks();
    }

    public void TurnReverse(int nb)
    {
        Init(true, ((rotation - nb) % 4 + 4) % 4);
    }

    /// <summary>
    /// Links each side to the grid neighbour there, -1 at the board's edge. Loop data or
    /// CreateHole set the wraps afterwards.
    /// </summary>
    public void CheckNeighbours()
    {
        for (int d = 0; d < 4; d++)
            Side((Dir)d).nextSlotID = Game.FindTargetID(slotID, (Dir)d);
        targetFilled = false;
        SetBordures();
    }

    /// <summary>
    /// True when the side leads to the opposite edge of the board.
    /// </summary>
    protected bool IsWrap(Dir dir)
    {
        int next = Side(dir).nextSlotID;
        return next != -1 && next != Game.FindTargetID(slotID, dir);
    }

    public virtual void SetBordures()
    {
    }

    /// <summary>
    /// Water here goes on through every open side whose linked slot opens on the facing side. In
    /// colours each source's water goes on until every slot it reaches lists it.
    /// </summary>
    public void CheckLinked()
    {
        linkedToStart = true;
        alreadyChecked = true;

        for (int d = 0; d < 4; d++)
        {
            PathParams side = Side((Dir)d);
            if (!side.pathOpened || side.nextSlotID == -1)
                continue;

            BtnSlot2D next = GetSlot(side.nextSlotID);
            PathParams facing = next.Side((Dir)((d + 2) % 4));
            if (!facing.pathOpened)
                continue;

            if (!next.linkedToStart)
                next.delayAnimRiver = delayAnimRiver + timeBetweenRivers;

            if (Game.Instance.gameMode == GameMode.Colors)
            {
                bool newWater = false;
                foreach (BtnSlot2D source in sourcesLinked)
                {
                    AddSource(side, source);
                    AddSource(facing, source);
                    if (!next.sourcesLinked.Contains(source))
                    {
                        next.sourcesLinked.Add(source);
                        newWater = true;
                    }
                }
                if (!newWater)
                    continue;
            }
            else if (next.alreadyChecked)
                continue;

            next.CheckLinked();
            next.SetColor();
        }
    }

    static void AddSource(PathParams side, BtnSlot2D source)
    {
        if (side.sourcesLinked.Contains(source))
            return;
        side.sourcesLinked.Add(source);
        side.pathColor = MixColors(side.pathColor, source.mainColor);
    }

    public static SlotTargetColor MixColors(SlotTargetColor a, SlotTargetColor b)
    {
        return (SlotTargetColor)System.Array.IndexOf(baseColors, baseColors[(int)a] | baseColors[(int)b]);
    }

    /// <summary>
    /// The colour of the water here: the mix of every source that reaches the slot.
    /// </summary>
    public SlotTargetColor WaterColor()
    {
        SlotTargetColor color = SlotTargetColor.None;
        foreach (BtnSlot2D source in sourcesLinked)
            color = MixColors(color, source.mainColor);
        return color;
    }

    public void SetStartColor()
    {
        sourceColor = ConvertEnumToColor(mainColor);
    }

    public Color ConvertEnumToColor(SlotTargetColor color)
    {
        switch (color)
        {
            case SlotTargetColor.Rouge:
            case SlotTargetColor.Bleu:
            case SlotTargetColor.Jaune:
                return Game.Instance.typeColor[(int)color - 1];
            case SlotTargetColor.Violet:
            case SlotTargetColor.Vert:
            case SlotTargetColor.Orange:
                return Game.Instance.mix2Colors[(int)color - (int)SlotTargetColor.Violet];
            case SlotTargetColor.Blanc:
                return Game.Instance.mix3Colors;
            default:
                return waterColor;
        }
    }

    protected Color ShownWaterColor()
    {
        return Game.Instance.gameMode == GameMode.Colors ? ConvertEnumToColor(WaterColor()) : waterColor;
    }

    public virtual void SetColor()
    {
        img.color = linkedToStart ? ShownWaterColor() : dryColor;
    }

    /// <summary>
    /// A target counts into NbConnected when water reaches it (classic) or water of exactly its
    /// colour (colours).
    /// </summary>
    public void CheckTargetReady()
    {
        bool filled = linkedToStart && (Game.Instance.gameMode == GameMode.Classic || WaterColor() == mainColor);
        if (filled)
        {
            Game.Instance.NbConnected++;
            if (!targetFilled)
                Sounds.Instance.PlaySoundMulti(SFX.Target);
        }
        targetFilled = filled;
    }
}
