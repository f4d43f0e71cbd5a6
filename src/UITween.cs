/*
 * Runs a coroutine that waits delay seconds, then calls the subclass's Apply with curve values as
 * t climbs from 0 to 1 over time seconds and, in PingPong, falls back to 0. Play stops any running
 * tween first, so anim holds at most one coroutine.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the small UI tweens: after delay, Apply gets 0 to 1 through curve over time seconds,
/// and back to 0 in PingPong.
/// </summary>
public abstract class UITween : MonoBehaviour
{
    public float delay;
    public float time = 0.3f;
    public AnimMode mode;
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
    public bool isPlaying;

    IEnumerator anim;

    public void Play()
    {
        Stop();
        StartCoroutine(anim = Run());
    }

    public void Stop()
    {
        if (anim != null)
            StopCoroutine(anim);
        anim = null;
        isPlaying = false;
    }

    void OnDisable()
    {
        anim = null;
        isPlaying = false;
    }

    IEnumerator Run()
    {
        isPlaying = true;
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        for (float t = 0f; t < 1f; t += Time.deltaTime / time)
        {
            Apply(curve.Evaluate(t));
            yield return null;
        }
        // The loop steps by frame time and can stop short of 1, so the end value is applied here
        // exactly: with time 0.3 at 60 fps, t last reaches about 0.94 inside the loop.
        Apply(curve.Evaluate(1f));

        if (mode == AnimMode.PingPong)
        {
            for (float t = 1f; t > 0f; t -= Time.deltaTime / time)
            {
                Apply(curve.Evaluate(t));
                yield return null;
            }
            Apply(curve.Evaluate(0f));
        }

        isPlaying = false;
        anim = null;
    }

    protected abstract void Apply(float t);
}
