// Stand-in for the game's native platform plug-in (not the real one): ads are on, the dpi is the
// screen's, and rate and track are written to the console.
using UnityEngine;

public class PluginScript : MonoBehaviour
{
    public bool pub = true;

    static PluginScript instance;
    public static PluginScript Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PluginScript>();
            }
            return instance;
        }
    }

    public float dpi()
    {
        return Screen.dpi;
    }

    public void rate()
    {
        Debug.Log("PluginScript: rate");
    }

    public void track(string path)
    {
        Debug.Log("PluginScript: track " + path);
    }
}
