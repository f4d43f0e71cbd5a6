/*
 * Adds every manager component to one root object named Managers and fills in the values an
 * inspector would hold. Preference keys come from reflection, the sounds get empty clips of fixed
 * lengths, and TextManager reads strings.txt when that file exists.
 */
using System.Reflection;
using Cloud;
using UnityEngine;

/// <summary>
/// The scene's managers with their inspector values: every preference with its key, sounds with
/// silent clips, the plug-in and ad stand-ins, the cloud save, the strings and the generator.
/// </summary>
public static class Managers
{
    public static GameObject Create()
    {
        GameObject managers = Build.Obj("Managers", null);

        Prefs prefs = managers.AddComponent<Prefs>();
        foreach (FieldInfo field in typeof(Prefs).GetFields())
        {
            object pref = field.GetValue(prefs);
            // A public Prefs field whose value has a field named key gets its own field name as
            // that key, so pref_volSfx is stored under pref_volSfx. Null values and values without
            // key are skipped.
            FieldInfo key = pref == null ? null : pref.GetType().GetField("key");
            if (key != null)
                key.SetValue(pref, field.Name);
        }
        // The global, music and effects volumes default to 1, full volume.
        prefs.pref_volGlob.defaultValue = prefs.pref_volMus.defaultValue = prefs.pref_volSfx.defaultValue = 1f;

        Sounds sounds = managers.AddComponent<Sounds>();
        foreach (FieldInfo field in typeof(Sounds).GetFields())
        {
            RefAudioClip clip = field.GetValue(sounds) as RefAudioClip;
            if (clip == null)
                continue;
            clip.isMusic = field.Name.StartsWith("music");
            // Fields starting with music get 60 s, sfx_water and sfx_timer get 2 s, and all others
            // get 0.5 s. At 44100 Hz mono, that is 2,646,000, 88,200 or 22,050 samples.
            float seconds = clip.isMusic ? 60f : field.Name == "sfx_water" || field.Name == "sfx_timer" ? 2f : 0.5f;
            clip.clip = AudioClip.Create(field.Name, (int)(seconds * 44100), 1, 44100, false);
        }

        managers.AddComponent<SoundEventManager>();
        managers.AddComponent<PluginScript>();
        managers.AddComponent<VideoReward>();
        managers.AddComponent<CloudSave>();
        // strings stays null when strings.txt is absent.
        managers.AddComponent<TextManager>().strings = Build.Data("strings.txt");
        managers.AddComponent<LevelsGenerator>();
        return managers;
    }
}
