using System.Collections;
using UnityEngine;

/// <summary>
/// The rate prompt, shown when the number of levels done is one of counts.
/// </summary>
public class AskFor : MonoBehaviour
{
    public GameObject panel;
    public int[] counts = new int[0];

    System.Action onYes;
    System.Action onClose;

    static AskFor instance;
    public static AskFor Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AskFor>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Shows the prompt after delay and returns true when it is due; onClose runs when it closes.
    /// </summary>
    public bool CheckNeedToShow(System.Action onYes, System.Action onClose, float delay)
    {
        if (System.Array.IndexOf(counts, Prefs.Instance.pref_nbLvlsDone.val) < 0)
            return false;

        this.onYes = onYes;
        this.onClose = onClose;
        StartCoroutine(Show(delay));
        return true;
    }

    IEnumerator Show(float delay)
    {
        yield return new WaitForSeconds(delay);
        panel.SetActive(true);
    }

    public void ClickYes()
    {
        PluginScript.Instance.rate();
        if (onYes != null)
            onYes();
        Close();
    }

    public void ClickNo()
    {
        Close();
    }

    void Close()
    {
        panel.SetActive(false);
        if (onClose != null)
            onClose();
    }
}
