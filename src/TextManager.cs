using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the game's strings, one "key=text" a line, into translate.
/// </summary>
public class TextManager : MonoBehaviour
{
    public static Dictionary<string, string> translate = new Dictionary<string, string>();

    public TextAsset strings;

    void Awake()
    {
        foreach (string line in strings.text.Split('\n'))
        {
            int sep = line.IndexOf('=');
            if (sep > 0)
                translate[line.Substring(0, sep)] = line.Substring(sep + 1).TrimEnd('\r');
        }
    }
}
