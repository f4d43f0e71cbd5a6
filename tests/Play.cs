using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the scenes as the start does, on preferences of the test's own, and plays them.
/// </summary>
public static class Play
{
    /// <summary>
    /// A first launch: nothing saved, no ad ready.
    /// </summary>
    public static void Start3D(bool withLists = true)
    {
        string save = Path.Combine(Path.GetTempPath(), "river-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", save);
        Restart3D(withLists);
    }

    /// <summary>
    /// Quits and starts again on what was saved.
    /// </summary>
    public static void Restart3D(bool withLists = true)
    {
        Fresh();
        Scene3D.Load(withLists);
        Driver.Frame();
    }

    public static void Start2D()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "river-tests", Guid.NewGuid().ToString("N")));
        Fresh();
        Scene2D.Load();
        Driver.Frame();
    }

    /// <summary>
    /// A new process: nothing in the scene, and the game's statics as a first start has them.
    /// </summary>
    static void Fresh()
    {
        Driver.Clear();
        Game.clickLocked = Game.alreadyGJ = Game.alreadyGO = Game.isWatchingVideo = false;
    }

    /// <summary>
    /// An empty 3x3 board of the 3D scene, for a level line's cells.
    /// </summary>
    public static Game3D Board3x3(GameMode mode)
    {
        Start3D();
        Game3D game = Game.game3D;
        game.size = GameSize.Size03x03;
        Game.gameSize = new Vector2(3, 3);
        game.gameMode = mode;
        game.CreateGrid();
        return game;
    }

    public static GameObject Find(string path)
    {
        GameObject go = Driver.Find(path);
        Assert.NotNull(go);
        return go;
    }

    public static void Tap(string path)
    {
        Driver.Tap(Find(path));
    }

    /// <summary>
    /// Classic play from the home screen, at the level after the best one reached.
    /// </summary>
    public static void Level(int level)
    {
        Prefs.Instance.pref_levelsProgress.val = level - 1;
        Tap("Canvas/HomeScreen/Play");
        Driver.Run(1f);
        Assert.Equal(level, Game.Instance.currentLevel);
    }

    /// <summary>
    /// Taps each slot of the board from the rotations of a level line to those of its solution
    /// line: a tap is a quarter turn clockwise.
    /// </summary>
    public static void Solve(string levelLine, string solutionLine)
    {
        string[] cells = levelLine.Split(':').Last().Split('_');
        string[] solved = solutionLine.Split(':').Last().Split('_');
        for (int i = 0; i < cells.Length; i++)
            for (int taps = (solved[i][2] - cells[i][2] + 4) % 4; taps > 0; taps--)
                Tap("Board/Grid/" + i);
    }

    public static string Line(string file, int level)
    {
        return File.ReadAllLines(Path.Combine(Application.dataPath, file))[level - 1];
    }

    public static void SolveLevel(int level)
    {
        Solve(Line("levels.txt", level), Line("soluces.txt", level));
    }
}
