using UnityEngine;

/// <summary>
/// Fades a CanvasGroup out, and in PingPong back in.
/// </summary>
public class UITweenAlpha : UITween
{
    public CanvasGroup group;

    public void LevelDisappear()
    {
        Play();
    }

    protected override void Apply(float t)
    {
        group.alpha = 1f - t;
    }
}
