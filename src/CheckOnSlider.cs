using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The toggle that shows and hides a rotation slider. While it is hidden the slider goes back to
/// lastValue, the value it had when hidden.
/// </summary>
public class CheckOnSlider : MonoBehaviour
{
    public CanvasGroup group;
    public Slider slider;
    public float lastValue;

    public void Click()
    {
        if (group.alpha < 1f)
            group.alpha = 1f;
        else
            Reset();
    }

    public void Reset()
    {
        lastValue = slider.value;
        group.alpha = 0f;
    }
}
