using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// Flags kept in PlayerPrefs as 0 or 1, one key a cell: key_0, key_1...
    /// </summary>
    [System.Serializable]
    public class PlayerPreferenceArrayBool
    {
        public string key;

        public bool this[int index]
        {
            get { return PlayerPrefs.GetInt(key + "_" + index, 0) != 0; }
            set { PlayerPrefs.SetInt(key + "_" + index, value ? 1 : 0); }
        }
    }
}
