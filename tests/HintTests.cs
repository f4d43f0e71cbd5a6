/*
 * Covers the hint button of the 3D scene. With a finished video, the hint solves the board and is
 * kept for that level, while a skipped video gives nothing. On a solved board the hint does
 * nothing. Otherwise it opens a sliding puzzle, and solving that puzzle shows the solution; short
 * or blocked swipes must leave the puzzle as it is.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class HintTests
{
    static bool Solved(Game3D game)
    {
        // True when every target is fed from a start; with no targets at all, All returns true.
        return game.btns.Where(b => b.SpType == SlotSpType.End).All(b => b.linkedToStart);
    }

    [Fact]
    public void AFinishedVideoShowsTheSolvedBoardAndTheHintIsKept()
    {
        Play.Start3D();
        Play.Level(2);
        Advertisement.standInResult = ShowResult.Finished;
        Play.Tap("Canvas/InGame/Hint");
        Game3D game = Game.game3D;
        Assert.True(game.solution);
        Assert.True(Solved(game));
        Assert.Equal(2, Prefs.Instance.pref_lastLevelWithHint.val);
        Assert.Equal(1, Prefs.Instance.pref_nbHintUsed.val);
        Driver.Run(3f);
        Assert.True(game.goodJob.activeSelf);

        // The same level again: the hint shows the solution with no video.
        Advertisement.standInResult = null;
        // No ad result is set now, yet the level that was last hinted gets its hint again without
        // a video.
        Play.Tap("Canvas/GoodJob/Retry");
        Assert.False(game.icn_videoHint.activeSelf);
        Play.Tap("Canvas/InGame/Hint");
        Assert.True(Solved(game));
    }

    [Fact]
    public void ASkippedVideoGivesNoHint()
    {
        Play.Start3D();
        Play.Level(2);
        Advertisement.standInResult = ShowResult.Skipped;
        Play.Tap("Canvas/InGame/Hint");
        Assert.False(Game.Instance.solution);
        Assert.False(Game.isWatchingVideo);
        Assert.True(Game.Instance.ingame.activeSelf);
    }

    [Fact]
    public void HintDoesNothingOnceTheLevelIsSolved()
    {
        Play.Start3D();
        Play.Level(2);
        Play.SolveLevel(2);
        Play.Tap("Canvas/InGame/Hint");
        Assert.False(Game.game3D.puzzle.activeSelf);
        // Nothing was recorded as hinted, so this preference stays at 0.
        Assert.Equal(0, Prefs.Instance.pref_lastLevelWithHint.val);
    }

    [Fact]
    public void ThePuzzleSolvedByUndoingItsShuffleShowsTheSolution()
    {
        Play.Start3D();
        Play.Level(2);
        Play.Tap("Canvas/InGame/Hint");
        Puzzle puzzle = Object.FindObjectOfType<Puzzle>();
        Assert.NotNull(puzzle);
        Assert.False(Game.Instance.ingame.activeSelf);

        // Reads Puzzle's private soluce list by reflection, so renaming that field breaks the test
        // at run time, not at compile time. The moves are then swiped in list order.
        var moves = (List<PuzzleMove>)typeof(Puzzle).GetField("soluce", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(puzzle);
        foreach (PuzzleMove move in moves)
        {
            // Each swipe is 300 px along the move's direction; any direction other than Top,
            // Bottom or Left is taken as Right.
            Vector2 swipe = move.moveDir == Dir.Top ? new Vector2(0, 300) : move.moveDir == Dir.Bottom ? new Vector2(0, -300)
                : move.moveDir == Dir.Left ? new Vector2(-300, 0) : new Vector2(300, 0);
            Driver.Drag(puzzle.slots[move.slotID].slot.GetChild(0).gameObject, swipe.x, swipe.y);
            Driver.Run(0.4f);
        }

        Assert.False(puzzle.gameObject.activeSelf);
        Assert.True(Game.Instance.solution);
        Assert.True(Solved(Game.game3D));
        Assert.Equal(1, Prefs.Instance.pref_nbPuzzleDone.val);
    }

    [Fact]
    public void AShortSwipeOrOneTowardsAnEdgeMovesNothing()
    {
        Play.Start3D();
        Play.Level(2);
        Play.Tap("Canvas/InGame/Hint");
        Puzzle puzzle = Object.FindObjectOfType<Puzzle>();
        int empty = System.Array.FindIndex(puzzle.slots, s => s.isEmpty);
        int side = puzzle.checkDir(empty, Dir.Left) != -1 ? puzzle.checkDir(empty, Dir.Left) : puzzle.checkDir(empty, Dir.Right);
        // side is the empty slot's left neighbour if it has one, else its right one. A lower index
        // than the empty slot is taken as lying to its left, so the swipe goes right (+1).
        float towardsEmpty = side < empty ? 1f : -1f;
        GameObject tile = puzzle.slots[side].slot.GetChild(0).gameObject;

        // A 50 px swipe is too short to move the tile.
        Driver.Drag(tile, towardsEmpty * 50f, 0f);
        Driver.Run(0.4f);
        Assert.True(puzzle.slots[empty].isEmpty);

        // A tile of the left column swiped left.
        Slot edge = puzzle.slots.First(s => !s.isEmpty && puzzle.checkDir(System.Array.IndexOf(puzzle.slots, s), Dir.Left) == -1);
        GameObject edgeTile = edge.slot.GetChild(0).gameObject;
        Driver.Drag(edgeTile, -300f, 0f);
        Driver.Run(0.4f);
        Assert.Same(edge.slot, edgeTile.transform.parent);
        Assert.True(puzzle.slots[empty].isEmpty);

        // The same tile swiped 300 px towards the gap moves into it and sits at that slot's
        // origin.
        Driver.Drag(tile, towardsEmpty * 300f, 0f);
        Driver.Run(0.4f);
        Assert.Same(puzzle.slots[empty].slot, tile.transform.parent);
        Assert.Equal(Vector3.zero, tile.transform.localPosition);

        Play.Tap("Canvas/Puzzle/Back");
        Assert.True(Game.Instance.ingame.activeSelf);
        // Back leaves the puzzle without showing the solution.
        Assert.False(Game.Instance.solution);
    }
}
