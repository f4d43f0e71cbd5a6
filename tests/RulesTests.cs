/*
 * Checks the game rules: the daily level number taken from a date, neighbour lookup on a grid for
 * Game.FindTargetID and Puzzle.checkDir, how slot openings turn with rotation, how water spreads
 * through a 3×3 board, and how target colours mix.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests
{
    [Fact]
    public void DailyLevelCountsTheDaysFromReleaseAndCycles()
    {
        Play.Start3D();
        int n = Game.nbMaxDailyLevels;

        // Levels repeat every n days. The day before release wraps to level n, release day is
        // level 1, release plus n is level 1 again, and release plus n + 1 is level 2.
        Assert.Equal(n, Calendar.GetLevelFromDate(Calendar.releaseDate.AddDays(-1)));
        Assert.Equal(1, Calendar.GetLevelFromDate(Calendar.releaseDate));
        Assert.Equal(2, Calendar.GetLevelFromDate(Calendar.releaseDate.AddDays(n + 1)));
    }

    [Fact]
    public void NeighboursStopAtEachBoardEdge()
    {
        // On a 5×5 board ids run row by row from 0, so 7 is row 1, column 2. Its neighbours are 2
        // above, 6 to the left, 12 below and 8 to the right. The ids 2, 10, 22 and 14 lie on the
        // top, left, bottom and right edges.
        Game.gameSize = new Vector2(5, 5);
        Assert.Equal(-1, Game.FindTargetID(2, Dir.Top));
        Assert.Equal(-1, Game.FindTargetID(10, Dir.Left));
        Assert.Equal(-1, Game.FindTargetID(22, Dir.Bottom));
        Assert.Equal(-1, Game.FindTargetID(14, Dir.Right));
        Assert.Equal(new[] { 2, 6, 12, 8 }, new[] { Dir.Top, Dir.Left, Dir.Bottom, Dir.Right }.Select(d => Game.FindTargetID(7, d)));

        StandIn.Driver.Clear();
        GameObject go = new GameObject("Puzzle");
        go.SetActive(false);
        Puzzle puzzle = go.AddComponent<Puzzle>();
        Assert.Equal(-1, puzzle.checkDir(1, Dir.Top));
        Assert.Equal(-1, puzzle.checkDir(3, Dir.Left));
        Assert.Equal(-1, puzzle.checkDir(7, Dir.Bottom));
        Assert.Equal(-1, puzzle.checkDir(2, Dir.Right));
        // For Puzzle the expected ids fit a 3×3 grid: 4 is the centre and 1, 3, 7 and 5 are its
        // neighbours.
        Assert.Equal(new[] { 1, 3, 7, 5 }, new[] { Dir.Top, Dir.Left, Dir.Bottom, Dir.Right }.Select(d => puzzle.checkDir(4, d)));
    }

    [Fact]
    public void OpeningsTurnClockwiseWithTheRotation()
    {
        StandIn.Driver.Clear();
        GameObject go = new GameObject("Slot", typeof(RectTransform));
        BtnSlot2D slot = go.AddComponent<BtnSlot2D>();
        // An Image is assigned to img before any call to Init.
        slot.img = go.AddComponent<Image>();

        // Openings at rotations 0 to 3, as T(op) L(eft) B(ottom) R(ight).
        var expected = new (SlotType, string[])[]
        {
            (SlotType.Empty, new[] { "", "", "", "" }),
            (SlotType.End, new[] { "L", "T", "R", "B" }),
            (SlotType.Straight, new[] { "LR", "TB", "LR", "TB" }),
            (SlotType.Curve, new[] { "LB", "TL", "TR", "BR" }),
            (SlotType.Cross, new[] { "LBR", "TLB", "TLR", "TBR" }),
        };
        foreach (var (type, openings) in expected)
        {
            slot.type = type;
            for (int r = 0; r < 4; r++)
            {
                // Each pass re-initialises the same slot with rotation r. An End's single opening
                // moves from L to T, R and B, so one step turns openings clockwise.
                slot.Init(true, r);
                // Each open side is written as the first letter of its Dir name, in the order Top,
                // Left, Bottom, Right, which is the order the expected strings use.
                string open = string.Concat(new[] { Dir.Top, Dir.Left, Dir.Bottom, Dir.Right }.Where(d => slot.Side(d).pathOpened).Select(d => d.ToString()[0]));
                Assert.True(open == openings[r], type + " at " + r + ": " + open);
            }
        }
    }

    [Fact]
    public void WaterStopsAtASideThatDoesNotFaceAnOpening()
    {
        Game3D game = Play.Board3x3(GameMode.Classic);

        // The start opens right into a straight turned upright, behind which a target opens left.
        game.LoadClassicGame("412_101_420_000_000_000_000_000_000");
        Assert.False(game.btns[1].linkedToStart);
        Assert.False(game.btns[2].linkedToStart);
        // While the straight is upright it does not face the start's opening, so neither it nor
        // the target behind it is reached.
        Assert.Equal(0, game.NbConnected);

        // One turn lays the straight flat, which links the target and raises the count to 1.
        game.btns[1].Turn(true);
        Assert.True(game.btns[2].linkedToStart);
        Assert.Equal(1, game.NbConnected);
    }

    [Fact]
    public void ColoursMixAsTheGeneratorsTable()
    {
        // Two primaries give a secondary. A secondary with its missing primary gives Blanc. A
        // colour already in the mix changes nothing, and None leaves the other colour as it is.
        Assert.Equal(SlotTargetColor.Violet, BtnSlot2D.MixColors(SlotTargetColor.Rouge, SlotTargetColor.Bleu));
        Assert.Equal(SlotTargetColor.Vert, BtnSlot2D.MixColors(SlotTargetColor.Jaune, SlotTargetColor.Bleu));
        Assert.Equal(SlotTargetColor.Orange, BtnSlot2D.MixColors(SlotTargetColor.Rouge, SlotTargetColor.Jaune));
        Assert.Equal(SlotTargetColor.Blanc, BtnSlot2D.MixColors(SlotTargetColor.Violet, SlotTargetColor.Jaune));
        Assert.Equal(SlotTargetColor.Violet, BtnSlot2D.MixColors(SlotTargetColor.Violet, SlotTargetColor.Rouge));
        Assert.Equal(SlotTargetColor.Bleu, BtnSlot2D.MixColors(SlotTargetColor.None, SlotTargetColor.Bleu));
    }
}
