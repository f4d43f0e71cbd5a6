/*
 * Plays the daily challenge through its calendar in a fresh 3D scene, on a save folder that is new
 * for each test, so every preference written here starts empty. PlayDay opens the calendar from
 * home, steps back to the date's month and taps its day. The tests then check locked, current and
 * done days and the in-game arrows between days, and that a device culture with another calendar
 * still opens on today's month.
 */
using System;
using System.Globalization;
using StandIn;
using UnityEngine;
using Xunit;

public class DailyTests
{
    static DateTime Today { get { return DateTime.Now.Date; } }

    static CalendarDayButton Day(int day)
    {
        // Days are named with two digits, so day 5 is Day-05.
        return Play.Find("Canvas/DailyChallenge/Days/Day-" + day.ToString("D2")).GetComponent<CalendarDayButton>();
    }

    static void PlayDay(DateTime date)
    {
        Play.Tap("Canvas/HomeScreen/Daily");
        // Each Prev tap steps the shown month back by one, and only the month number is compared.
        while (Calendar.Month != date.Month)
            Play.Tap("Canvas/DailyChallenge/Prev");
        Play.Tap("Canvas/DailyChallenge/Days/Day-" + date.Day.ToString("D2"));
        Driver.Run(1f);
    }

    [Fact]
    public void ADailyLevelPlayedFromTheCalendarGetsItsDoneMark()
    {
        Play.Start3D();
        PlayDay(Today);
        Game3D game = Game.game3D;
        Assert.True(game.isDaily && game.dailyUI.activeSelf);
        int level = Calendar.GetLevelFromDate(Today);
        Assert.Equal(level, game.currentLevel);
        Assert.Equal(Calendar.GetStringDate(Today, DayFormat.YearMonthDay).ToUpper(), game.txt_levelDaily.text);

        Play.Solve(Play.Line("dailyLevels.txt", level), Play.Line("dailySoluces.txt", level));
        Driver.Run(3f);
        Assert.True(game.goodJob.activeSelf);
        // Done flags are indexed by daily level number and hold 1 once that level is solved.
        Assert.Equal(1, Prefs.Instance.pref_dailyChallengeDone[level]);

        // Next from today's level goes home.
        Play.Tap("Canvas/GoodJob/Next");
        Assert.True(game.home.homeScreen.activeSelf);
        Play.Tap("Canvas/HomeScreen/Daily");
        Assert.True(Day(Today.Day).SpriteDone.activeSelf);
    }

    [Fact]
    public void TheCalendarLocksDaysBeforeInstallAndAfterToday()
    {
        Play.Start3D();
        // Forty days back always lies in an earlier month, since no month has more than 31 days.
        // If that day is the 1st, one more day back is used instead. This keeps install.Day - 1 at
        // least 1, so a locked day always exists in the install month.
        DateTime install = Today.AddDays(Today.AddDays(-40).Day == 1 ? -41 : -40);
        Prefs.Instance.pref_installDate.val = install;
        Play.Tap("Canvas/HomeScreen/Daily");
        CalendarDayButton today = Day(Today.Day);
        Assert.Equal(today.BtnColors.ColorCurrent, today.btnImg.color);
        // On the month's last day there is no next day to check.
        if (Today.Day < DateTime.DaysInMonth(Today.Year, Today.Month))
            Assert.Equal(today.BtnColors.ColorOff, Day(Today.Day + 1).btnImg.color);
        Assert.False(Play.Find("Canvas/DailyChallenge/Next").GetComponent<AdvancedButton>().interactable);

        while (Calendar.Month != install.Month)
            Play.Tap("Canvas/DailyChallenge/Prev");
        Assert.False(Play.Find("Canvas/DailyChallenge/Prev").GetComponent<AdvancedButton>().interactable);
        CalendarDayButton locked = Day(install.Day - 1);
        Assert.Equal(locked.BtnColors.ColorEverLocked, locked.btnImg.color);
        Assert.Equal(Sounds.Instance.sfx_locked, locked.GetComponent<AdvancedButton>().clipSound);
        Assert.Equal(locked.BtnColors.ColorOn, Day(install.Day).btnImg.color);

        // A locked day doesn't start a level; a done level shows on its day at once.
        Play.Tap("Canvas/DailyChallenge/Days/Day-" + (install.Day - 1).ToString("D2"));
        Assert.False(Game.game3D.ingame.activeSelf);
        Prefs.Instance.markDone(Calendar.GetLevelFromDate(install), true);
        Assert.True(Day(install.Day).SpriteDone.activeSelf);
        Assert.False(locked.SpriteDone.activeSelf);

        // A device calendar of another era still opens on this month, its last.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // th-TH defaults to the Thai Buddhist calendar, whose year numbers differ from the
        // Gregorian ones. Even so, Calendar.Year must still equal the Gregorian year, and Next
        // must stay off.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        try
        {
            Play.Tap("Canvas/DailyChallenge/Close");
            Play.Tap("Canvas/HomeScreen/Daily");
            Assert.Equal(Today.Year, Calendar.Year);
            Assert.False(Play.Find("Canvas/DailyChallenge/Next").GetComponent<AdvancedButton>().interactable);
        }
        finally
        {
            // The culture is restored even when an assert fails, because the tests run one after
            // another in one process and the next test would otherwise inherit it.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TheArrowsMoveADayAndStopAtInstallAndToday()
    {
        Play.Start3D();
        Prefs.Instance.pref_installDate.val = Today.AddDays(-1);
        PlayDay(Today);
        Game3D game = Game.game3D;

        game.LoadWeekly(true);
        Driver.Run(1.2f);
        // Called on today, the last day allowed, LoadWeekly(true) leaves the day unchanged.
        Assert.Equal(Today, game.curDayLaunched);
        Assert.False(game.btnRight.interactable);

        Play.Tap("Canvas/InGame/Daily/Left");
        Driver.Run(1.2f);
        Assert.Equal(Today.AddDays(-1), game.curDayLaunched);
        Assert.Equal(Calendar.GetLevelFromDate(Today.AddDays(-1)), game.currentLevel);
        Assert.False(game.btnLeft.interactable);
        // The in-game group is fully shown again once the day change has run.
        Assert.Equal(1f, game.ingameAlpha.alpha);

        game.LoadWeekly(false);
        Driver.Run(1.2f);
        // Yesterday is the install day, so LoadWeekly(false) stays there too.
        Assert.Equal(Today.AddDays(-1), game.curDayLaunched);
    }
}
