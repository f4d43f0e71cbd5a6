/*
 * Builds the hidden daily challenge panel on the canvas and wires a Calendar to its month label,
 * its month arrows and 31 day buttons. The panel is stored in home.dailyChallenge, so its own
 * Close button and the home screen's Daily button can hide and show it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily challenge calendar: month title, previous and next month, and 31 day buttons, each
/// with its button, scale tween, image, outlined text and done mark.
/// </summary>
public static class CalendarScreen
{
    public static void Create(Game3D game, Home home, Transform canvas, UI ui)
    {
        home.dailyChallenge = Build.Ui("DailyChallenge", canvas, false);
        Transform panel = home.dailyChallenge.transform;
        Calendar calendar = home.dailyChallenge.AddComponent<Calendar>();
        calendar.txt_date = Build.Label("Month", panel);
        calendar.btnPrev = Build.Button("Prev", panel, ui, calendar.PreviousMonth);
        calendar.btnNext = Build.Button("Next", panel, ui, calendar.NextMonth);
        Build.Button("Close", panel, ui, () => home.dailyChallenge.SetActive(false));

        Transform days = Build.Ui("Days", panel).transform;
        calendar.days = new CalendarDayButton[31];
        for (int i = 0; i < 31; i++)
        {
            // Names run Day-01 to Day-31, and days[i] holds day i + 1. The button starts with no
            // listeners, and day.Click is added below once the day component exists.
            AdvancedButton button = Build.Button("Day-" + (i + 1).ToString("D2"), days, ui);
            button.gameObject.AddComponent<UITweenScale>();
            CalendarDayButton day = button.gameObject.AddComponent<CalendarDayButton>();
            day.btnImg = button.gameObject.AddComponent<Image>();
            day.txt_day = Build.Label("Text", button.transform);
            day.txtOut = day.txt_day.gameObject.AddComponent<Outline>();
            day.SpriteDone = Build.Ui("Done", button.transform, false);
            // Program.Day prints x for a day whose image colour equals this grey, so the two must
            // stay in step.
            day.BtnColors.ColorEverLocked = new Color(0.3f, 0.3f, 0.3f);
            // The chained assignment gives all four states one and the same blank sprite.
            day.BtnSprites.SpriteEverLocked = day.BtnSprites.SpriteOn = day.BtnSprites.SpriteOff = day.BtnSprites.SpriteCurrent = Build.Blank();
            button.onClick.AddListener(day.Click);
            calendar.days[i] = day;
        }
    }
}
