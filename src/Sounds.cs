/*
 * Maps the Music and SFX enums to audio clips set in the inspector and forwards play and stop
 * calls to SoundEventManager.I. PlaySound, PlaySoundLoop and PlayMusic do nothing while that clip
 * is already playing. The PlaySoundMulti calls skip that check. PlaySoundLoopFor starts a loop and
 * a coroutine that stops it after a set time. Only one such timer is kept in loopingSound, and
 * StopSoundLoop cancels it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public enum Music
{
    Home,
    InGame,
}

public enum SFX
{
    None,
    Click,
    Back,
    GoodJob,
    Turn,
    Target,
    Water,
    GameOver,
    Timer,
    EndTimer,
    NextPage,
    Locked,
    Buisson,
}

public class Sounds : MonoBehaviour
{
    [Header("Music")]
    public RefAudioClip music_home;
    public RefAudioClip music_ingame;
    [Header("jingles")]
    public RefAudioClip sfx_goodJob;
    public RefAudioClip sfx_gameOver;
    [Header("UI")]
    public RefAudioClip sfx_click;
    public RefAudioClip sfx_black;
    public RefAudioClip sfx_nextPage;
    public RefAudioClip sfx_locked;

    [Header("InGame")]
    public RefAudioClip sfx_turnSlot;
    public RefAudioClip sfx_target;
    public RefAudioClip sfx_water;
    public RefAudioClip sfx_timer;
    public RefAudioClip sfx_timerEnd;
    public RefAudioClip sfx_buisson;

    IEnumerator loopingSound;

    static Sounds instance = null;
    public static Sounds Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Sounds>();
            }
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            // A duplicate removes only this component; its GameObject stays. Instance is not kept
            // across scene loads here.
            Destroy(this);
            return;
        }
        instance = this;
    }

    //SOUNDS EVENT MANAGER

    public void PlaySound(SFX sfx)
    {
        // Skips the call while the same clip is still playing, so a fast repeat does not stack the
        // sound.
        if (SoundEventManager.I.findcfg(GetSfx(sfx)).isPlaying) return;
        SoundEventManager.I.Play(GetSfx(sfx), 0);
    }

    public void PlaySound(SFX sfx, float delay)
    {
        if (SoundEventManager.I.findcfg(GetSfx(sfx)).isPlaying) return;
        SoundEventManager.I.Play(GetSfx(sfx), delay);
    }

    public void PlaySound(SFX sfx, System.Action onFinish, float delay)
    {
        if (SoundEventManager.I.findcfg(GetSfx(sfx)).isPlaying) return;
        SoundEventManager.I.Play(GetSfx(sfx), onFinish, delay);
    }

    public void PlaySoundMulti(SFX sfx)
    {
        // No is-playing check, so several copies of the clip can overlap.
        SoundEventManager.I.PlayMulti(GetSfx(sfx), 0);
    }

    public void PlaySoundMulti(SFX sfx, float delay)
    {
        SoundEventManager.I.PlayMulti(GetSfx(sfx), delay);
    }

    public void PlaySoundMulti(SFX sfx, System.Action onFinish, float delay)
    {
        SoundEventManager.I.PlayMulti(GetSfx(sfx), onFinish, delay);
    }

    public void PlaySoundLoop(SFX sfx, float delay = 0, float startTime = 0)
    {
        if (SoundEventManager.I.findcfg(GetSfx(sfx)).isPlaying) return;
        SoundEventManager.I.PlayLoop(GetSfx(sfx), delay, startTime);
    }

    public void StopSoundLoop(SFX sfx, float timeFadeOut = 0f)
    {
        if (!SoundEventManager.I.findcfg(GetSfx(sfx)).isPlaying) return;
        // Cancels the pending timer from PlaySoundLoopFor, whichever sound it was set for.
        if (loopingSound != null) StopCoroutine(loopingSound);
        loopingSound = null;
        if (timeFadeOut == 0f)
        {
            SoundEventManager.I.StopLoopNow(GetSfx(sfx));
        }
        else
        {
            // Turns the fade time into a volume fraction for StopLoop. A 0.5 s fade on a 2 s clip
            // gives 1 - 0.5 / 2 = 0.75.
            float lowerVol = 1 - (timeFadeOut / SoundEventManager.I.findcfg(GetSfx(sfx)).length);
            SoundEventManager.I.StopLoop(GetSfx(sfx), lowerVol);
        }
    }

    public void PlaySoundLoopFor(SFX sfx, float delay = 0, float startTime = 0, float time = 0f, float timeFadeOut = 0f)
    {
        // When the loop is already playing, it keeps playing and only its stop timer is restarted.
        PlaySoundLoop(sfx, delay, startTime);
        // Set timer to stop Sound, in place of an earlier one still waiting
        if (loopingSound != null) StopCoroutine(loopingSound);
        // Keeps the coroutine in loopingSound so that a later call or StopSoundLoop can cancel it.
        StartCoroutine(loopingSound = delayStopLoopAuto(sfx, time, timeFadeOut));
    }
     
    IEnumerator delayStopLoopAuto(SFX sfx, float time = 0, float timeFadeOut = 0)
    {
        // With the default time of 0, the loop stops after one wait.
        yield return new WaitForSeconds(time);
        StopSoundLoop(sfx, timeFadeOut);
    }

    public void PlayMusic(Music music, float delay = 0f, float startTime = 0f)
    {
        if (SoundEventManager.I.findcfg(GetMusic(music)).isPlaying) return;
        SoundEventManager.I.PlayLoop(GetMusic(music), delay, startTime);
    }

    public void StopMusic(Music music, float timeFadeOut = 0f)
    {
        if (!SoundEventManager.I.findcfg(GetMusic(music)).isPlaying) return;
        if (timeFadeOut == 0f)
        {
            SoundEventManager.I.StopLoopNow(GetMusic(music));
        }
        else
        {
            float lowerVol = 1 - (timeFadeOut / SoundEventManager.I.findcfg(GetMusic(music)).length);
            SoundEventManager.I.StopLoop(GetMusic(music), lowerVol);
        }
    }

    RefAudioClip GetMusic(Music music)
    {
        switch (music)
        {
            case Music.Home:
                return music_home;
            case Music.InGame:
                return music_ingame;
            default:
                // Any value without a clip gives null.
                return null;
        }
    }

    RefAudioClip GetSfx(SFX sfx)
    {
        switch (sfx)
        {
            case SFX.Click:
                return sfx_click;
            case SFX.Back:
                return sfx_black;
            case SFX.Turn:
                return sfx_turnSlot;
            case SFX.Target:
                return sfx_target;
            case SFX.Water:
                return sfx_water;
            case SFX.GoodJob:
                return sfx_goodJob;
            case SFX.GameOver:
                return sfx_gameOver;
            case SFX.Timer:
                return sfx_timer;
            case SFX.EndTimer:
                return sfx_timerEnd;
            case SFX.NextPage:
                return sfx_nextPage;
            case SFX.Buisson:
                return sfx_buisson;
            case SFX.Locked:
                return sfx_locked;
            default:
                // SFX.None and any value without a clip give null; every other SFX member has a
                // case above.
                return null;
        }
    }
}
