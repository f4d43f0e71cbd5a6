/*
 * Plays RefAudioClips through AudioSources that it adds to its own GameObject. It keeps one
 * ClipCfg per RefAudioClip reference, which findcfg creates on first use. Each play runs as a
 * PlayClip coroutine: it waits out its delay, picks or adds a source, and sets that source's
 * volume from Volume. StopLoopNow bumps the cfg's stops counter; any delayed play, onFinish wait
 * or fade that saw an earlier value then gives up. UpdateVolumes pushes preference changes to
 * every source; Start subscribes it and OnDestroy removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays RefAudioClips on AudioSources of its own object. Music plays at pref_volGlob x
/// pref_volMus, effects at pref_volGlob x pref_volSfx, and both follow those preferences when
/// they change.
/// </summary>
public class SoundEventManager : MonoBehaviour
{
    /// <summary>
    /// The sources playing one clip. A play waiting for its delay already counts as playing, and
    /// a stop cancels it.
    /// </summary>
    public class ClipCfg
    {
        public RefAudioClip refClip;
        public List<AudioSource> sources = new List<AudioSource>();
        /// <summary>
        /// Number of PlayClip coroutines still waiting out their delay.
        /// </summary>
        public int pending;
        /// <summary>
        /// Bumped by each StopLoopNow and never reset.
        /// </summary>
        public int stops;
        /// <summary>
        /// Factor in Volume. It is lowered only by FadeOut, and each play or stop sets it back to
        /// 1.
        /// </summary>
        public float fade = 1f;

        public bool isPlaying
        {
            get { return pending > 0 || sources.Exists(s => s.isPlaying); }
        }

        public float length
        {
            get { return refClip.clip != null ? refClip.clip.length : 0f; }
        }
    }

    /// <summary>
    /// Keyed by reference, so two RefAudioClips holding the same AudioClip get separate cfgs and
    /// sources.
    /// </summary>
    Dictionary<RefAudioClip, ClipCfg> cfgs = new Dictionary<RefAudioClip, ClipCfg>();

    static SoundEventManager instance;
    public static SoundEventManager I
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundEventManager>();
            }
            return instance;
        }
    }

    void Start()
    {
        Prefs.Instance.pref_volGlob.onchange += UpdateVolumes;
        Prefs.Instance.pref_volMus.onchange += UpdateVolumes;
        Prefs.Instance.pref_volSfx.onchange += UpdateVolumes;
    }

    void OnDestroy()
    {
        if (Prefs.Instance == null)
            return;
        Prefs.Instance.pref_volGlob.onchange -= UpdateVolumes;
        Prefs.Instance.pref_volMus.onchange -= UpdateVolumes;
        Prefs.Instance.pref_volSfx.onchange -= UpdateVolumes;
    }

    public ClipCfg findcfg(RefAudioClip clip)
    {
        ClipCfg cfg;
        if (!cfgs.TryGetValue(clip, out cfg))
        {
            cfg = new ClipCfg();
            cfg.refClip = clip;
            cfgs[clip] = cfg;
        }
        return cfg;
    }

    public void Play(RefAudioClip clip, float delay)
    {
        Play(clip, null, delay);
    }

    public void Play(RefAudioClip clip, System.Action onFinish, float delay)
    {
        StartCoroutine(PlayClip(findcfg(clip), false, false, delay, 0f, onFinish));
    }

    public void PlayMulti(RefAudioClip clip, float delay)
    {
        PlayMulti(clip, null, delay);
    }

    public void PlayMulti(RefAudioClip clip, System.Action onFinish, float delay)
    {
        StartCoroutine(PlayClip(findcfg(clip), true, false, delay, 0f, onFinish));
    }

    public void PlayLoop(RefAudioClip clip, float delay, float startTime)
    {
        StartCoroutine(PlayClip(findcfg(clip), false, true, delay, startTime, null));
    }

    public void StopLoopNow(RefAudioClip clip)
    {
        ClipCfg cfg = findcfg(clip);
        cfg.stops++;
        // Zeroing pending is safe because waiting plays exit at the stops check before their
        // decrement, so pending never goes below 0.
        cfg.pending = 0;
        cfg.fade = 1f;
        foreach (AudioSource source in cfg.sources)
            source.Stop();
    }

    /// <summary>
    /// Fades the clip out over the part of its length past lowerVol, then stops it: lowerVol 0.75
    /// on a 4 s clip fades over 1 s.
    /// </summary>
    public void StopLoop(RefAudioClip clip, float lowerVol)
    {
        ClipCfg cfg = findcfg(clip);
        StartCoroutine(FadeOut(cfg, (1f - lowerVol) * cfg.length));
    }

    IEnumerator PlayClip(ClipCfg cfg, bool multi, bool loop, float delay, float startTime, System.Action onFinish)
    {
        int stops = cfg.stops;
        cfg.pending++;
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        // A StopLoopNow during the delay cancels this play.
        if (stops != cfg.stops)
            yield break;
        cfg.pending--;
        // pending is decremented before this check, so a cfg with no clip does not stay reported
        // as playing.
        if (cfg.refClip.clip == null)
            yield break;

        // A single play reuses the clip's first source; a multi play takes a free one.
        AudioSource source = cfg.sources.Count > 0 && !multi ? cfg.sources[0] : cfg.sources.Find(s => !s.isPlaying);
        // When every source is busy, or there is none yet, another is added. The list only grows,
        // and later multi plays reuse any idle source.
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            cfg.sources.Add(source);
        }
        source.clip = cfg.refClip.clip;
        source.loop = loop;
        cfg.fade = 1f;
        source.volume = Volume(cfg);
        source.Play();
        source.time = startTime;

        if (onFinish == null)
            yield break;
        // onFinish runs when the clip ends and also when a stop cancels it. A looping source ends
        // only through a stop.
        while (source.isPlaying && stops == cfg.stops)
            yield return null;
        onFinish();
    }

    IEnumerator FadeOut(ClipCfg cfg, float time)
    {
        int stops = cfg.stops;
        // With time 1 s, fade is about 0.75 at t 0.25 s. When time is 0 (lowerVol 1 or no clip),
        // the loop is skipped and the clip stops at once.
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            if (stops != cfg.stops)
                yield break;
            cfg.fade = 1f - t / time;
            foreach (AudioSource source in cfg.sources)
                source.volume = Volume(cfg);
            yield return null;
        }
        // If another stop came during the fade, this one leaves the sources alone.
        if (stops == cfg.stops)
            StopLoopNow(cfg.refClip);
    }

    float Volume(ClipCfg cfg)
    {
        Prefs prefs = Prefs.Instance;
        // Clip volume 1, fade 0.5, pref_volGlob 0.8 and pref_volSfx 0.5 give 0.2.
        return cfg.refClip.volume * cfg.fade * prefs.pref_volGlob.val * (cfg.refClip.isMusic ? prefs.pref_volMus.val : prefs.pref_volSfx.val);
    }

    /// <summary>
    /// value is ignored; every source is recomputed, because any of the three preferences may have
    /// changed.
    /// </summary>
    void UpdateVolumes(float value)
    {
        foreach (ClipCfg cfg in cfgs.Values)
            foreach (AudioSource source in cfg.sources)
                source.volume = Volume(cfg);
    }
}
