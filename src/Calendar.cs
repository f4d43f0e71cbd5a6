/*
 * Shows one month of day buttons, from the month the game was installed up to the current month.
 * The Year and Month statics move as the arrows are used. UpdateCalendar sets which arrows work,
 * writes the localised title, hides slots past the month's length, and enables or locks each day.
 * GetLevelFromDate maps any date onto a daily level by counting days from releaseDate and wrapping
 * at Game.nbMaxDailyLevels.
 */
using UnityEngine;
using System;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.UI;

public class Calendar : MonoBehaviour {
    public Text txt_date;
    public CalendarDayButton[] days;
    private DateTime date;
    /// <summary>
    /// Month currently shown, kept static and reset to today whenever the calendar is enabled.
    /// </summary>
    public static int Year = 1;
    public static int Month = 1;

    public AdvancedButton btnPrev;
    public AdvancedButton btnNext;

    /// <summary>
    /// Day zero of the daily level cycle.
    /// </summary>
    public static DateTime releaseDate = new DateTime(2017, 11, 10);

    private void OnEnable () 
	{
        date = DateTime.Now;
		Year = date.Year;
		Month = date.Month;
		
		DateTime lastDayPlayedTmp = new DateTime (date.Year, date.Month, date.Day);

		if (Prefs.Instance.pref_lastDayPlayed.val != lastDayPlayedTmp)
		{
			Prefs.Instance.pref_lastDayPlayed.val = lastDayPlayedTmp;
		}
		
		UpdateCalendar();
    }

    /// <summary>
    /// The install month is the lower bound: stepping back from it does nothing.
    /// </summary>
    public void PreviousMonth()
    {
        if (Prefs.Instance.pref_installDate.val.Year == Year)
            if (Prefs.Instance.pref_installDate.val.Month == Month)
                return;

        if (Month == 1)
        {
            // In January this steps back one month: 15 Jan 2024 becomes 15 Dec 2024, then 15 Dec
            // 2023.
            date = date.AddMonths(11).AddYears(-1);
            Month = 12;
            Year--;
        }
        else
        {
            date = date.AddMonths(-1);
            Month--;
        }

        UpdateCalendar();
    }

    /// <summary>
    /// The current month is the upper bound: stepping forward from it does nothing.
    /// </summary>
    public void NextMonth()
    {
        if (DateTime.Now.Year == Year)
            if (DateTime.Now.Month == Month)
                return;

        if (Month == 12)
        {
            date = date.AddMonths(-11).AddYears(1);
            Month = 1;
            Year++;
        }
        else
        {
            date = date.AddMonths(1);
            Month++;
        }

        UpdateCalendar();
    }

    private void UpdateCalendar()
    {
       if (Prefs.Instance.pref_installDate.val.Year == Year && Prefs.Instance.pref_installDate.val.Month == Month)
		{
			btnPrev.interactable = false;
		}
		else
		{	
			btnPrev.interactable = true;
		}
		
		if (DateTime.Now.Year == Year && DateTime.Now.Month == Month)
		{
			btnNext.interactable = false;
		}
		else
		{	
			btnNext.interactable = true;
		}
		
		txt_date.text = GetStringDate(date, DayFormat.YearMonth).ToUpper();

        // Slots beyond the month's length are hidden; with 31 slots, a 28-day February hides slots
        // 29 to 31.
        int _daysInMonth = DateTime.DaysInMonth(Year, Month);
        for (int i = 0; i < days.Length; i++)
        {
            if (i < _daysInMonth)
            {
                if (!days[i].gameObject.activeSelf)
                {
                    days[i].gameObject.SetActive(true);
                }
                days[i].day = (i+1);
                days[i].month = Month;
                days[i].year = Year;
                days[i].isCurrent = false;
                // With install on the 10th and today the 20th of the shown month, days 1–9 are
                // ever-locked and days 10–20 are enabled with the 20th current. Days 21 onward are
                // locked with the off look.
                if (Prefs.Instance.pref_installDate.val.Year == Year && Prefs.Instance.pref_installDate.val.Month == Month)
                {
                    if (DateTime.Now.Year == Year && DateTime.Now.Month == Month)
                    {
                        if ((i+1) > DateTime.Now.Day || ( (i+1) < Prefs.Instance.pref_installDate.val.Day) )
                        {
                            days[i].DisableBtn((i+1) < Prefs.Instance.pref_installDate.val.Day);
                        }
                        else
                        {
                            if ((i+1) == DateTime.Now.Day)
                            {
                                days[i].isCurrent = true;
                            }
                            days[i].EnableBtn();
                        }
                    }
                    else
                    {
                        if ((i+1) < Prefs.Instance.pref_installDate.val.Day)
                        {
                            days[i].DisableBtn(true);
                        }
                        else
                        {
                            days[i].EnableBtn();
                        }
                    }
                }
                else
                {
                    if (DateTime.Now.Year == Year && DateTime.Now.Month == Month)
                    {
                        if ((i+1) > DateTime.Now.Day)
                        {
                            days[i].DisableBtn(false);
                        }
                        else
                        {
                            if ((i+1) == DateTime.Now.Day)
                            {
                                days[i].isCurrent = true;
                            }
                            days[i].EnableBtn();
                        }
                    }
                    else
                    {
                        days[i].EnableBtn();
                    }
                }

                days[i].UpdateDay();
            }
            else
            {
                if (days[i].gameObject.activeSelf)
                {
                    days[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Uses the date format of the first culture, in GetCultures order, whose English name starts
    /// with the system language name. Exceptions are ignored, and the current culture is used if
    /// nothing matches.
    /// </summary>
    public static string GetStringDate(DateTime _date, DayFormat _format)
    {
        DateTimeFormatInfo formatInfo = null;
        CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
        foreach (CultureInfo cultureInfo in cultures)
        {
            try
            {
                if (cultureInfo.EnglishName.ToLower().StartsWith(Application.systemLanguage.ToString().ToLower()))
                {
                    formatInfo = cultureInfo.DateTimeFormat;
                    break;
                }
            }
            catch (Exception e)
            {

            }
        }
        if (formatInfo == null)
            formatInfo = DateTimeFormatInfo.CurrentInfo;

        string result = string.Empty;
        switch (_format)
        {
            case (DayFormat.Year):
                result = _date.Year.ToString();
                break;
            case (DayFormat.YearMonth):
                result = _date.ToString(formatInfo.YearMonthPattern, formatInfo);
                break;
            case (DayFormat.YearMonthDay):
                string _month = formatInfo.GetMonthName(_date.Month);
                // Replaces the month name in the year-month text with the month-day text. For
                // patterns "MMMM yyyy" and "MMMM d", 10 Nov 2017 gives "November 10 2017".
                result = _date.ToString(formatInfo.YearMonthPattern, formatInfo).Replace(_month, _date.ToString(formatInfo.MonthDayPattern, formatInfo));
                break;
            case (DayFormat.Month):
                result = formatInfo.GetMonthName(_date.Month);
                break;
            case (DayFormat.MonthDay):
                result = _date.ToString(formatInfo.MonthDayPattern, formatInfo);
                break;
            case (DayFormat.Day):
                result = _date.Day.ToString();
                break;

        }

        return result;
    }

    /// <summary>
    /// Maps a date to a level from 1 to nbMaxDailyLevels that repeats every nbMaxDailyLevels days;
    /// releaseDate itself gives level 1.
    /// </summary>
    public static int GetLevelFromDate(DateTime date)
    {
        // Days counts whole days only, so a time of day later than midnight does not move the
        // result.
        int daysAfterRelease = (date - releaseDate).Days;

        if (daysAfterRelease < 0)
        {
            // Dates before release are shifted up by whole cycles until positive; the division is
            // integer, so the ceiling sees a whole number. With nbMaxDailyLevels 100, -250 becomes
            // -250 + 100 × (2 + 1) = 50, giving level 51.
            daysAfterRelease = daysAfterRelease + (Game.nbMaxDailyLevels * (Mathf.Abs(Mathf.CeilToInt(daysAfterRelease / Game.nbMaxDailyLevels)) + 1));
        }

        return (daysAfterRelease % Game.nbMaxDailyLevels) + 1;
    }
}

/// <summary>
/// Per-state colours for a day cell: ever-locked before the install day, off for future days, on
/// for playable days, and current for today.
/// </summary>
[System.Serializable]
public class  BtnColorsState
{
    public Color ColorEverLocked = Color.grey;
    public Color ColorOn = Color.white;
    public Color ColorOff = Color.grey;
    public Color ColorCurrent = Color.green;
}

/// <summary>
/// The matching sprites for the same four day-cell states.
/// </summary>
[System.Serializable]
public class  BtnSpritesState
{
    public Sprite SpriteEverLocked;
    public Sprite SpriteOn;
    public Sprite SpriteOff;
    public Sprite SpriteCurrent;
}
