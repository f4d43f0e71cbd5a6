using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads a scene (the 3D game; "2d" the random level generator; "nolist" the 3D level
/// browser), runs its frames and reads commands from standard input:
///   click PATH | drag PATH DX DY | wait SECONDS | show | background | foreground | quit
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "3d";
        if (scene == "2d")
            Scene2D.Load();
        else
            Scene3D.Load(scene != "nolist");
        Driver.Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            if (words[0] == "quit")
                break;
            Console.WriteLine("> " + line.Trim());
            Run(words);
        }
    }

    static void Run(string[] words)
    {
        GameObject target = words.Length > 1 ? Driver.Find(words[1]) : null;
        switch (words[0])
        {
            case "click":
            case "drag":
                if (target == null || !target.activeInHierarchy)
                {
                    Console.WriteLine("no active object " + (words.Length > 1 ? words[1] : ""));
                    return;
                }
                if (words[0] == "click")
                    Driver.Tap(target);
                else
                    Driver.Drag(target, float.Parse(words[2]), float.Parse(words[3]));
                Driver.Frame();
                break;
            case "wait":
                Driver.Run(float.Parse(words[1]));
                break;
            case "show":
                Show();
                break;
            case "background":
                Driver.ApplicationPause(true);
                break;
            case "foreground":
                Driver.ApplicationPause(false);
                break;
            default:
                Console.WriteLine("commands: click PATH | drag PATH DX DY | wait SECONDS | show | background | foreground | quit");
                break;
        }
    }

    /// <summary>
    /// What the screen shows: every active Text, the active screens, and the board and puzzle as
    /// text, standing in for the renderer.
    /// </summary>
    static void Show()
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            Console.WriteLine(Path(text.transform) + ": " + text.text);

        foreach (Selectable selectable in UnityEngine.Object.FindObjectsOfType<Selectable>())
        {
            if (selectable is Slider slider)
                Console.WriteLine(Path(slider.transform) + ": " + slider.value.ToString("0.00"));
            else if (!selectable.interactable)
                Console.WriteLine(Path(selectable.transform) + ": off");
        }
        foreach (SoundsBtnPlayerPref sound in UnityEngine.Object.FindObjectsOfType<SoundsBtnPlayerPref>())
            if (sound.switchBtnState)
                Console.WriteLine(Path(sound.transform) + ": " + (sound.Btn.sprite == sound.BtnImages[0] ? "on" : "off"));
        CalendarDayButton[] days = UnityEngine.Object.FindObjectsOfType<CalendarDayButton>();
        if (days.Length > 0)
            Console.WriteLine("days: " + string.Join(" ", days.Select(Day)));

        GameObject canvas = Driver.Find("Canvas");
        List<string> screens = new List<string>();
        foreach (Transform child in canvas.transform)
            if (child.gameObject.activeSelf && child.GetComponent<RectTransform>() != null)
                screens.Add(child.name);
        Console.WriteLine("screens: " + string.Join(" ", screens));

        Game game = Game.Instance;
        List<BtnSlot2D> slots = game is Game3D ? Game.game3D.btns.ConvertAll(s => (BtnSlot2D)s) : Game.game2D.btns;
        if (slots.Count > 0 && game.ingame.activeSelf)
            Board(slots);

        if (game is Game3D && Game.game3D.tutoHand.gameObject.activeInHierarchy)
        {
            Transform slot = Game.game3D.tutoHand.parent;
            Console.WriteLine("hand: " + Path(slot.parent) + "/" + slot.GetSiblingIndex());
        }

        Puzzle puzzle = UnityEngine.Object.FindObjectOfType<Puzzle>();
        if (puzzle != null)
            Console.WriteLine("puzzle: " + string.Join(" ", puzzle.slots.Select(s => s.isEmpty ? "--" : s.slot.GetChild(0).name.Substring(4))));
    }

    // Box-drawing glyph for each set of open sides, indexed by top 1, left 2, bottom 4, right 8.
    const string glyphs = " ╵╴┘╷│┐┤╶└─┴┌├┬┼";

    /// <summary>
    /// One row of cells a line: each cell its shape, its role (S start or source, T target) and
    /// its water (~ in classic, the colour's initial in colours; a target's wanted colour after
    /// a slash), then the sides that wrap.
    /// </summary>
    static void Board(List<BtnSlot2D> slots)
    {
        int width = (int)Game.gameSize.x;
        List<string> wraps = new List<string>();
        for (int y = 0; y < slots.Count / width; y++)
        {
            List<string> cells = new List<string>();
            for (int x = 0; x < width; x++)
            {
                BtnSlot2D slot = slots[y * width + x];
                int open = 0;
                for (int d = 0; d < 4; d++)
                {
                    if (slot.Side((Dir)d).pathOpened)
                        open |= new int[] { 1, 2, 4, 8 }[d];
                    int next = slot.Side((Dir)d).nextSlotID;
                    if (next != -1 && next != Game.FindTargetID(slot.slotID, (Dir)d) && slot.slotID < next)
                        wraps.Add(slot.slotID + "-" + next);
                }
                string role = slot.SpType == SlotSpType.Start ? "S" : slot.SpType == SlotSpType.End ? "T" : " ";
                string water = !slot.linkedToStart ? " " : Game.Instance.gameMode == GameMode.Classic ? "~" : Initial(slot.WaterColor());
                string wanted = slot.SpType == SlotSpType.End && Game.Instance.gameMode == GameMode.Colors ? "/" + Initial(slot.mainColor) : "  ";
                cells.Add(glyphs[open] + role + water + wanted);
            }
            Console.WriteLine("board: " + string.Join(" ", cells));
        }
        if (wraps.Count > 0)
            Console.WriteLine("wraps: " + string.Join(" ", wraps));
    }

    /// <summary>
    /// A calendar day by its look: x locked for good, - not yet open, . open, * today, and v done.
    /// </summary>
    static string Day(CalendarDayButton day)
    {
        Color color = day.btnImg.color;
        string state = color == day.BtnColors.ColorEverLocked ? "x" : color == day.BtnColors.ColorOff ? "-" : color == day.BtnColors.ColorCurrent ? "*" : ".";
        return day.day.ToString("D2") + state + (day.SpriteDone.activeSelf ? "v" : "");
    }

    static string Initial(SlotTargetColor color)
    {
        return "-rbyvgow".Substring((int)color, 1);
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
