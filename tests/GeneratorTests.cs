/*
 * Checks level generation in the 2D scene. A classic board must keep its targets in range and its
 * solution must fill them all. A colour level must come out identical on two generations, and loop
 * wraps must pair up both ways. The debug browser must load 3x3 levels from the editor files and
 * move on to the next one.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class GeneratorTests
{
    [Fact]
    public void AGeneratedClassicLevelKeepsItsTargetsInRangeAndItsSolutionFillsThem()
    {
        Play.Start2D();
        Game2D game = Game.game2D;
        Assert.Equal(25, game.btns.Count);
        Assert.InRange(game.NbTargets, game.minTargets, game.maxTargets);
        // Each target the generator counted must be an End slot on the board.
        Assert.Equal(game.NbTargets, game.btns.Count(b => b.SpType == SlotSpType.End));

        BtnSlot2D slot = game.btns[12];
        int rotation = slot.rotation;
        Play.Tap("Canvas/Board/Grid/12");
        // One tap adds a quarter turn, and rotation wraps from 3 back to 0.
        Assert.Equal((rotation + 1) % 4, slot.rotation);

        Play.Tap("Canvas/Board/Solution");
        Assert.True(game.solution);
        Assert.Equal(game.NbTargets, game.NbConnected);
        Assert.True(game.goodJob.activeSelf);
    }

    static string Board(Game2D game)
    {
        // Each slot becomes four digits (type, SpType, rotation, mainColor), and slots are joined
        // by underscores, so two boards compare as plain strings.
        return string.Join("_", game.btns.Select(b => (int)b.type + "" + (int)b.SpType + b.rotation + (int)b.mainColor));
    }

    [Fact]
    public void AColourLevelSeededByItsNumberComesOutTheSameTwice()
    {
        Play.Start2D();
        Game2D game = Game.game2D;
        Play.Tap("Canvas/Board/Colors");
        Play.Tap("Canvas/Board/Next");
        Assert.Equal(GameMode.Colors, game.gameMode);
        string first = Board(game);
        Assert.Contains(game.btns, b => b.SpType == SlotSpType.End && b.mainColor != SlotTargetColor.None);

        Play.Tap("Canvas/Board/Colors");
        Play.Tap("Canvas/Board/Next");
        // Generating the same colour level a second time must give the identical board.
        Assert.Equal(first, Board(game));
    }

    [Fact]
    public void ALoopLevelWrapsBothWays()
    {
        Play.Start2D();
        Game2D game = Game.game2D;
        Play.Tap("Canvas/Board/Loop");
        Play.Tap("Canvas/Board/Next");
        Assert.True(game.useLoop);

        // A wrap is a side whose link is set (not -1) but leads somewhere other than the plain
        // neighbour that FindTargetID gives.
        var wraps = game.btns.SelectMany(b => new[] { Dir.Top, Dir.Left, Dir.Bottom, Dir.Right }
            .Where(d => b.Side(d).nextSlotID != -1 && b.Side(d).nextSlotID != Game.FindTargetID(b.slotID, d))
            .Select(d => (slot: b, dir: d))).ToList();
        Assert.NotEmpty(wraps);
        // The slot a wrap leads to must link back through the side two steps round from dir, which
        // is taken here as the opposite side.
        foreach (var (slot, dir) in wraps)
            Assert.Equal(slot.slotID, game.btns[slot.Side(dir).nextSlotID].Side((Dir)(((int)dir + 2) % 4)).nextSlotID);
    }

    [Fact]
    public void TheLevelBrowserLoadsTheEditorLevelFiles()
    {
        Play.Start3D(false);
        Play.Tap("Canvas/Debug/Play");
        Game3D game = Game.game3D;
        Assert.Equal(9, game.btns.Count);
        Assert.Equal(1, game.currentLevel);
        Assert.NotNull(game.btnStart);

        // Next comes once the level is solved.
        Play.Solve(Play.Line("Editor/LevelsData/Levels/Size03x03/classic.txt", 1), Play.Line("Editor/LevelsData/Soluces/Size03x03/classic.txt", 1));
        Driver.Run(3f);
        Play.Tap("Canvas/Debug/Next");
        Assert.Equal(2, game.currentLevel);
        Assert.Equal(9, game.btns.Count);

        Play.Tap("Canvas/Debug/Colors");
        Play.Tap("Canvas/Debug/Play");
        Assert.Equal(GameMode.Colors, game.gameMode);
        Assert.Equal(2, game.btnSources.Count);
    }
}
