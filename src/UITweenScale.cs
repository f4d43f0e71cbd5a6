using UnityEngine;

/// <summary>
/// Scales its object from "from" to "to".
/// </summary>
public class UITweenScale : UITween
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.one;

    protected override void Apply(float t)
    {
        transform.localScale = from + (to - from) * t;
    }
}
