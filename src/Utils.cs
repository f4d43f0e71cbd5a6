using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Seconds as minutes and two-digit seconds, rounded up so a countdown shows 0:00 only when it
    /// runs out: 6 gives "0:06", 75 gives "1:15".
    /// </summary>
    public static string ToTimeMMSS(float seconds)
    {
        int s = Mathf.CeilToInt(seconds);
        return (s / 60) + ":" + (s % 60).ToString("D2");
    }

    /// <summary>
    /// A shuffled copy of the list, drawn from UnityEngine.Random so a seeded generation repeats.
    /// </summary>
    public static List<T> shuffleClone<T>(List<T> list)
    {
        List<T> clone = new List<T>(list);
        for (int i = clone.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = clone[i];
            clone[i] = clone[j];
            clone[j] = tmp;
        }
        return clone;
    }
}
