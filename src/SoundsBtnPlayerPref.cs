/*
 * Links a sound button, and optionally a slider, to a float preference. It subscribes to the
 * preference's onchange so the slider and the button sprites follow the stored value, and it
 * removes those handlers on destroy. A click switches the value between 0 and 1. The global button
 * sets music and effects along with itself, and a music or effects button updates the global one
 * to match.
 */
using CloudOnce;
using UnityEngine;
using UnityEngine.UI;

public class SoundsBtnPlayerPref : MonoBehaviour
{
	public bool isMusicBtn;
	public bool isSfxBtn;
	public bool isGlobalBtn = true;
	public ScriptFieldPlayerPreferenceFloat preference;
	public ScriptFieldPlayerPreferenceFloat globalPreferences;
	public ScriptFieldPlayerPreferenceFloat musicPreferences;
	public ScriptFieldPlayerPreferenceFloat sfxPreferences;

	public bool switchBtnState;
	public Image Btn;
	/// <summary>
	/// Index 0 is shown when the preference is above 0, and index 1 when it is 0.
	/// </summary>
	public Sprite[] BtnImages = new Sprite[2];

	public Image Icn;
	public Sprite[] IcnImages = new Sprite[2];

	public bool useSlider;
	public Slider slider;
	private System.Action<float> followSlider;
	private System.Action<float> followState;

    private void Start()
    {
		if (useSlider)
		{
            // The handler is kept in a field so OnDestroy can remove the same delegate.
            preference.f.onchange += followSlider = delegate (float val) {
                slider.value = val;
            };
			slider.onValueChanged.AddListener(OnSlider);
		}

		if (switchBtnState)
		{
            preference.f.onchange += followState = delegate (float val) {
                SetState(val > 0);
            };
		}
    }

    private void OnDestroy()
    {
		// The preferences outlive this button, so their handlers go with it.
		preference.f.onchange -= followSlider;
		preference.f.onchange -= followState;
    }

    private void OnEnable()
	{
        // onchange fires only on changes, so the sprites are set from the stored value each time
        // the button is shown.
        SetState(preference.f.val > 0);
    }

	public void OnClick()
	{
		// Only a value of exactly 1 counts as on here, so a slider value such as 0.5 is switched
		// to 1 by a click.
		if (preference.f.val == 1)
		{
			// Désactive
			preference.f.val = 0;

            if (isGlobalBtn)
			{
				CommonAnalytics.TrackPauseSoundOff();
				musicPreferences.f.val = 0;
				sfxPreferences.f.val = 0;
			}
			else
			{
				if (isMusicBtn)
				{
					CommonAnalytics.TrackSettingsMusicOff();
					// Global stays on while the other channel is still on, and goes to 0 only when
					// both are off.
					if (sfxPreferences.f.val > 0) globalPreferences.f.val = 1;
					else globalPreferences.f.val = 0;
				}
				
				if (isSfxBtn)
				{
					CommonAnalytics.TrackSettingsSoundOff();
					if (musicPreferences.f.val > 0) globalPreferences.f.val = 1;
					else globalPreferences.f.val = 0;
				}
			}
		}
		else
		{
			// Active
			preference.f.val = 1;

            if (isGlobalBtn)
			{
				CommonAnalytics.TrackPauseSoundOn();
				musicPreferences.f.val = 1;
				sfxPreferences.f.val = 1;
			}
			else
			{
				// Turning either channel on also turns global on.
				globalPreferences.f.val = 1;
                if (isMusicBtn)
                {
                    CommonAnalytics.TrackSettingsMusicOn();
                }

                if (isSfxBtn)
                {
                    CommonAnalytics.TrackSettingsSoundOn();
                }
            }
		}
	}

	public void OnSlider(float val)
	{
        if (!useSlider) return;
        // Setting slider.value from onchange calls this again with the same value, so the check
        // stops a write back to the preference.
        if (val != preference.f.val) preference.f.val = val;
	}

	private void SetState(bool actif)
	{
        if (!switchBtnState) return;
		Btn.sprite = actif ? BtnImages[0] : BtnImages[1];
		Icn.sprite = actif ? IcnImages[0] : IcnImages[1];
	}
}
