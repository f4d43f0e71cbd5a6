/*
 * Represents one calendar day cell. Calendar fills in day, month, year and isCurrent, then calls
 * EnableBtn or DisableBtn to set the look and click sound. It calls UpdateDay last to relabel the
 * cell and replay its scale tween. The done marker tracks the daily-challenge preference for the
 * level this date maps to, both on enable and on later changes. Clicks reach the home screen only
 * while the cell is enabled.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class CalendarDayButton : MonoBehaviour {
    public int day;
    public int month;
    public int year;

    public Text txt_day;
    private UITweenScale ts;
    private AdvancedButton advBtn;

    public Image btnImg;
    public Outline txtOut;

    public BtnSpritesState BtnSprites;
    public BtnColorsState BtnColors;
    public BtnColorsState TxtColors;
    public BtnColorsState OutColors;
    public bool isCurrent = false;

    public GameObject SpriteDone;

    private bool isInteractable = false;

    void OnEnable()
    {
        Prefs.Instance.pref_dailyChallengeDone.onchange += StateChange;
    }

    void OnDisable()
    {
        if(Prefs.Instance != null)
            Prefs.Instance.pref_dailyChallengeDone.onchange -= StateChange;
    }
    
    /// <summary>
    /// Only changes for this cell's level index update the marker, shown when the stored value is
    /// above zero. Dates that map to the same level share that state.
    /// </summary>
    void StateChange(int index, int value)
    {
		if (index != dailyLvlID())
			return;

		if (value > 0)
            SpriteDone.SetActive(true);
        else
            SpriteDone.SetActive(false);
    }

    /// <summary>
    /// Stops a running tween so each refresh restarts it. Day 7 is shown as "07", and the object is
    /// renamed "Day-07".
    /// </summary>
    public void UpdateDay()
    {
        if (ts == null)
            ts = GetComponent<UITweenScale>();

        if (advBtn == null)
            advBtn = GetComponent<AdvancedButton>();

        if (advBtn.ui == null)
            advBtn.ui = FindObjectOfType<UI>();
 
		if (ts.isPlaying)
			ts.Stop();
		
        name = "Day-" + day.ToString("D2");   
        txt_day.text = day.ToString("D2");

        ts.Play();
    }

    /// <summary>
    /// everLocked picks the look for days before install over the one for future days. Either way
    /// the done marker is hidden and clicks are ignored.
    /// </summary>
    public void DisableBtn(bool everLocked)
    {
        if (advBtn == null)
            advBtn = GetComponent<AdvancedButton>();

        isInteractable = false;
        advBtn.clipSound = Sounds.Instance.sfx_locked;

        if (everLocked)
        {
            btnImg.sprite = BtnSprites.SpriteEverLocked;
            btnImg.color = BtnColors.ColorEverLocked;
            txt_day.color = TxtColors.ColorEverLocked;
			txtOut.effectColor = OutColors.ColorEverLocked;
        }
        else
        {
            btnImg.sprite = BtnSprites.SpriteOff;
            btnImg.color = BtnColors.ColorOff;
            txt_day.color = TxtColors.ColorOff;
			txtOut.effectColor = OutColors.ColorOff;
        }
        SpriteDone.SetActive(false);
    }

    public void EnableBtn()
    {   
        if (advBtn == null)
            advBtn = GetComponent<AdvancedButton>();

        isInteractable = true;
        advBtn.clipSound = Sounds.Instance.sfx_click;

        if (isCurrent)
        {
            btnImg.sprite = BtnSprites.SpriteCurrent;
            btnImg.color = BtnColors.ColorCurrent;
            txt_day.color = TxtColors.ColorCurrent;
			txtOut.effectColor = OutColors.ColorCurrent;
        }
        else
        {
            btnImg.sprite = BtnSprites.SpriteOn;
            btnImg.color = BtnColors.ColorOn;
            txt_day.color = TxtColors.ColorOn;
			txtOut.effectColor = OutColors.ColorOn;
        }

		// day, month and year must already be set, because the level index is computed from them.
		StateChange(dailyLvlID(), Prefs.Instance.pref_dailyChallengeDone[dailyLvlID()]);
    }

    public void Click()
    {
        if (!isInteractable)
            return;

        if (Game.game3D != null)
        { 
            Game.game3D.home.ClickDailyChallenge(day, month, year);
        }
    }
	
	
	/// <summary>
	/// day, month and year must form a valid date, since the DateTime constructor throws otherwise.
	/// </summary>
	private int dailyLvlID()
	{		
		DateTime dateClick = new DateTime(year, month, day);	
		return Calendar.GetLevelFromDate( dateClick);
	}
}
