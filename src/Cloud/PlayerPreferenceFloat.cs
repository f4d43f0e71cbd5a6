using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// A float kept in PlayerPrefs under key; a change of value is sent to onchange.
    /// </summary>
    [System.Serializable]
    public class PlayerPreferenceFloat
    {
        public string key;
        public float defaultValue;
        public event System.Action<float> onchange;

        public float val
        {
            get { return PlayerPrefs.GetFloat(key, defaultValue); }
            set
            {
                if (value == val)
                    return;
                PlayerPrefs.SetFloat(key, value);
                if (onchange != null)
                    onchange(value);
            }
        }
    }
}
