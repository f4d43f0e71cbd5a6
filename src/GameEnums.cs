public enum GameSize
{
    Size03x03,
    Size04x04,
    Size05x05,
    Size06x06,
    Size07x07,
    Size08x08,
    Size09x09,
    Size10x10,
}

public enum GameMode
{
    Classic,
    Colors,
}

/// <summary>
/// Sides of a slot, in the order of PathesParams and of LevelsGenerator's direction index.
/// </summary>
public enum Dir
{
    Top,
    Left,
    Bottom,
    Right,
}

/// <summary>
/// Slot shapes, as the first digit of a level entry.
/// </summary>
public enum SlotType
{
    Empty,
    Straight,
    Curve,
    Cross,
    End,
}

/// <summary>
/// Slot roles: level data uses 0 plain, 1 start, 2 target. Empty is the cleared state of a pooled
/// slot.
/// </summary>
public enum SlotSpType
{
    Nothing,
    Start,
    End,
    Empty,
}

/// <summary>
/// Water colours. 1 to 3 are Game.typeColor[0..2]; Violet, Vert and Orange are the mixes of two of
/// them (Game.mix2Colors), Blanc the mix of all three (Game.mix3Colors).
/// </summary>
public enum SlotTargetColor
{
    None,
    Rouge,
    Bleu,
    Jaune,
    Violet,
    Vert,
    Orange,
    Blanc,
}

public enum PanType
{
    GoodJob,
    GameOver,
    ExtraTime,
}

public enum DayFormat
{
    Year,
    YearMonth,
    YearMonthDay,
    Month,
    MonthDay,
    Day,
}

public enum AnimMode
{
    Once,
    PingPong,
}
