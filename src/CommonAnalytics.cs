/// <summary>
/// Hands each game event on to the platform plug-in as one path, such as "GoodJob/0012" or
/// "Pause/DailyChallenge/0003".
/// </summary>
public static class CommonAnalytics
{
    /// <summary>
    /// Formats as at least four digits: level 12 gives "0012", 12345 stays "12345", and -12 gives
    /// "-0012".
    /// </summary>
    public class Level
    {
        public int level;

        public Level(int level)
        {
            this.level = level;
        }

        public override string ToString()
        {
            return level.ToString("D4");
        }
    }

    /// <summary>
    /// Prefixes the mode and a slash: ModeLevel("DailyChallenge", 3) gives "DailyChallenge/0003".
    /// Any method taking a Level accepts it.
    /// </summary>
    public class ModeLevel : Level
    {
        public string mode;

        public ModeLevel(string mode, int level) : base(level)
        {
            this.mode = mode;
        }

        public override string ToString()
        {
            return mode + "/" + base.ToString();
        }
    }

    /// <summary>
    /// Each public method builds its path here and passes it unchanged to
    /// PluginScript.Instance.track.
    /// </summary>
    static void Track(string path)
    {
        PluginScript.Instance.track(path);
    }

    /// <summary>
    /// Concatenation calls the virtual ToString, so a ModeLevel adds its mode: TrackPause(new
    /// ModeLevel("DailyChallenge", 3)) sends "Pause/DailyChallenge/0003". A null level adds
    /// nothing, giving "NewGame/".
    /// </summary>
    public static void TrackNewGame(Level level) { Track("NewGame/" + level); }
    public static void TrackPause(Level level) { Track("Pause/" + level); }
    public static void TrackPauseResume(Level level) { Track("Pause/Resume/" + level); }
    public static void TrackPauseRetry(Level level) { Track("Pause/Retry/" + level); }
    public static void TrackGoodJob(Level level) { Track("GoodJob/" + level); }
    public static void TrackGoodJobNext(Level level) { Track("GoodJob/Next/" + level); }
    public static void TrackGoodJobRetry(Level level) { Track("GoodJob/Retry/" + level); }
    public static void TrackGameOver(Level level) { Track("GameOver/" + level); }
    public static void TrackGameOverRetry(Level level) { Track("GameOver/Retry/" + level); }

    public static void TrackEndScreen() { Track("EndScreen"); }
    public static void TrackEndScreenRate() { Track("EndScreen/Rate"); }

    /// <summary>
    /// from is appended as given, so TrackUnityAds("Home") sends "UnityAds/Show/Home".
    /// </summary>
    public static void TrackUnityAds(string from) { Track("UnityAds/Show/" + from); }
    public static void TrackUnityAdsFailed(string from) { Track("UnityAds/Failed/" + from); }
    public static void TrackUnityAdsSkipped(string from) { Track("UnityAds/Skipped/" + from); }
    public static void TrackUnityAdsReward(string from) { Track("UnityAds/Reward/" + from); }

    public static void TrackPauseSoundOff() { Track("Pause/SoundOff"); }
    public static void TrackPauseSoundOn() { Track("Pause/SoundOn"); }
    public static void TrackSettingsMusicOff() { Track("Settings/MusicOff"); }
    public static void TrackSettingsMusicOn() { Track("Settings/MusicOn"); }
    public static void TrackSettingsSoundOff() { Track("Settings/SoundOff"); }
    public static void TrackSettingsSoundOn() { Track("Settings/SoundOn"); }
}
