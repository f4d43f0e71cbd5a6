using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sliding puzzle screen: a 3x3 of slots 200 px apart, each holding its tile (a TileMove with
/// its button), one picture set of blank pieces, the removed-tile box and Back.
/// </summary>
public static class PuzzleScreen
{
    public static void Create(Game3D game, Transform canvas, UI ui)
    {
        game.puzzle = Build.Ui("Puzzle", canvas, false);
        Puzzle puzzle = game.puzzle.AddComponent<Puzzle>();
        puzzle.poubelle = Build.Ui("RemovedTile", game.puzzle.transform, false).transform;

        Puzzles pictures = new Puzzles();
        Transform grid = Build.Ui("Grid", game.puzzle.transform).transform;
        puzzle.slots = new Slot[9];
        for (int i = 0; i < 9; i++)
        {
            Slot slot = new Slot();
            slot.img = Build.Ui<Image>("Slot" + i.ToString("D2"), grid);
            slot.slot = slot.img.transform;
            slot.slot.localPosition = new Vector3(200 * (i % 3), -200 * (i / 3), 0);
            puzzle.slots[i] = slot;

            AdvancedButton tile = Build.Button("Tile" + i.ToString("D2"), slot.slot, ui);
            tile.gameObject.AddComponent<Image>();
            tile.gameObject.AddComponent<TileMove>();
            puzzle.tiles.Add(tile.transform);
            pictures.pieces.Add(Build.Blank());
        }
        puzzle.puzzles.Add(pictures);

        Build.Button("Back", game.puzzle.transform, ui, game.Puzzle_ClickBack);
    }
}
