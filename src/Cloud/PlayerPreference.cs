using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// An int kept in PlayerPrefs under key; a change of value calls the listeners.
    /// </summary>
    [System.Serializable]
    public class PlayerPreference
    {
        public string key;
        System.Action onchange;

        public int val
        {
            get { return PlayerPrefs.GetInt(key, 0); }
            set
            {
                if (value == val)
                    return;
                PlayerPrefs.SetInt(key, value);
                if (onchange != null)
                    onchange();
            }
        }

        public void addOnChange(System.Action action)
        {
            onchange += action;
        }
    }
}
