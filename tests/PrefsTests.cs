/*
 * Checks that the preferences singleton keeps its values across a restart, that its byte form made
 * by length, fill and sync round-trips the list of done days, and that done days come back when
 * the local prefs file is gone. It also checks that the settings buttons, the effects slider, the
 * home music and a fading sound loop follow the volume preferences. Every test begins with
 * Play.Start3D.
 */
using System;
using System.IO;
using Cloud;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PrefsTests
{
    [Fact]
    public void PreferencesSurviveARestart()
    {
        Play.Start3D();
        Prefs.Instance.pref_levelsProgress.val = 4;
        Prefs.Instance.pref_volMus.val = 0.25f;
        Prefs.Instance.markDone(3, true);

        Play.Restart3D();
        Assert.Equal(4, Prefs.Instance.pref_levelsProgress.val);
        Assert.Equal(0.25f, Prefs.Instance.pref_volMus.val);
        Assert.Equal(1, Prefs.Instance.pref_dailyChallengeDone[3]);
        // Global volume was never set in this test, so 1 is the value a restart gives it by
        // default.
        Assert.Equal(1f, Prefs.Instance.pref_volGlob.val);
    }

    [Fact]
    public void FillThenSyncRestoresTheDoneDaysAndTheirCount()
    {
        Play.Start3D();
        Prefs.Instance.markDone(3, true);
        Prefs.Instance.markDone(5, true);
        // Day 3 is marked a second time, yet the count read back below is 2, so a repeated day is
        // not added again.
        Prefs.Instance.markDone(3, true);
        byte[] data = new byte[Prefs.Instance.length()];
        Prefs.Instance.fill(data, 0);
        // The tests take the layout to be a 4-byte count followed by 4 bytes per day, so two days
        // give 4 + 2 × 4 = 12.
        Assert.Equal(12, data.Length);

        Play.Start3D();
        Prefs.Instance.sync(data, 0, data.Length, new DataVersion(1));
        Assert.Equal(1, Prefs.Instance.pref_dailyChallengeDone[3]);
        Assert.Equal(1, Prefs.Instance.pref_dailyChallengeDone[5]);
        Assert.Equal(2, Prefs.Instance.pref_dailyChallengeDone_indices_length.val);
        // The indices keep the order in which the days were first marked: 3 at position 0 and 5 at
        // position 1.
        Assert.Equal(5, Prefs.Instance.pref_dailyChallengeDone_indices[1]);
        // Synced days don't count as levels played here.
        Assert.Equal(0, Prefs.Instance.pref_nbLvlsDone.val);
    }

    [Fact]
    public void SyncKeepsOnlyTheDaysThatFitInTheBuffer()
    {
        Play.Start3D();
        byte[] data = new byte[12];
        // The count claims three days, but 12 bytes hold only the count and two entries, so only
        // days 4 and 6 are read.
        BitConverter.GetBytes(3).CopyTo(data, 0);
        BitConverter.GetBytes(4).CopyTo(data, 4);
        BitConverter.GetBytes(6).CopyTo(data, 8);

        Prefs.Instance.sync(data, 0, data.Length, new DataVersion(1));
        Assert.Equal(2, Prefs.Instance.pref_dailyChallengeDone_indices_length.val);
        Assert.Equal(1, Prefs.Instance.pref_dailyChallengeDone[6]);
    }

    [Fact]
    public void DoneDaysComeBackFromTheCloudCopy()
    {
        Play.Start3D();
        Prefs.Instance.markDone(2, true);
        Prefs.Instance.markDone(6, true);

        // The local prefs file is removed, so after the restart the done days must come from the
        // copy kept under Cloud.
        File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
        Play.Restart3D();
        Assert.Equal(1, Prefs.Instance.pref_dailyChallengeDone[2]);
        Assert.Equal(1, Prefs.Instance.pref_dailyChallengeDone[6]);
    }

    [Fact]
    public void SoundButtonsFollowTheGlobalSwitch()
    {
        Play.Start3D();
        Prefs prefs = Prefs.Instance;
        Play.Tap("Canvas/HomeScreen/Settings");

        // From the default state, Sound mutes global, music and effects together.
        Play.Tap("Canvas/Settings/Sound");
        Assert.Equal(new[] { 0f, 0f, 0f }, new[] { prefs.pref_volGlob.val, prefs.pref_volMus.val, prefs.pref_volSfx.val });

        Play.Tap("Canvas/Settings/Music");
        // Music turns global and music back to 1 but leaves effects at 0.
        Assert.Equal(new[] { 1f, 1f, 0f }, new[] { prefs.pref_volGlob.val, prefs.pref_volMus.val, prefs.pref_volSfx.val });

        Play.Tap("Canvas/Settings/Music");
        Assert.Equal(0f, prefs.pref_volGlob.val);

        Play.Tap("Canvas/Settings/Effects");
        Play.Tap("Canvas/Settings/Music");
        Play.Tap("Canvas/Settings/Effects");
        // After tapping Effects, Music and Effects again, the three volumes end at 1, 1 and 0.
        Assert.Equal(new[] { 1f, 1f, 0f }, new[] { prefs.pref_volGlob.val, prefs.pref_volMus.val, prefs.pref_volSfx.val });

        Driver.Drag(Play.Find("Canvas/Settings/EffectsVolume/Slider"), 200f, 0f);
        // Dragging the slider by 200 along x is expected to set the effects volume to 0.5, checked
        // to three decimals.
        Assert.Equal(0.5f, prefs.pref_volSfx.val, 3);

        // A destroyed slider no longer follows the preference.
        Slider slider = Play.Find("Canvas/Settings/EffectsVolume/Slider").GetComponent<Slider>();
        UnityEngine.Object.Destroy(Play.Find("Canvas/Settings/EffectsVolume"));
        prefs.pref_volSfx.val = 0.8f;
        Assert.Equal(0.5f, slider.value, 3);

        // The home music plays at global x music, and follows a change.
        AudioSource music = SoundEventManager.I.findcfg(Sounds.Instance.music_home).sources[0];
        Assert.True(music.isPlaying);
        prefs.pref_volMus.val = 0.5f;
        // Global is 1 here, so the source volume is 1 × 0.5.
        Assert.Equal(0.5f, music.volume, 3);
    }

    [Fact]
    public void ALoopStoppedWithAFadeGoesQuietThenStops()
    {
        Play.Start3D();
        SoundEventManager.ClipCfg water = SoundEventManager.I.findcfg(Sounds.Instance.sfx_water);
        Sounds.Instance.PlaySoundLoop(SFX.Water);
        Driver.Run(3f);
        Assert.True(water.isPlaying);

        // Halfway through the 1-second fade the loop still plays at a middle volume; after 1.1
        // seconds in total it has stopped.
        Sounds.Instance.StopSoundLoop(SFX.Water, 1f);
        Driver.Run(0.5f);
        Assert.True(water.isPlaying);
        Assert.InRange(water.sources[0].volume, 0.3f, 0.7f);

        Driver.Run(0.6f);
        Assert.False(water.isPlaying);
    }
}
