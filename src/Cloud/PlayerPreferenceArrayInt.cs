using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// Ints kept in PlayerPrefs, one key a cell: key_0, key_1...
    /// </summary>
    [System.Serializable]
    public class PlayerPreferenceArrayInt
    {
        public string key;

        public int this[int index]
        {
            get { return PlayerPrefs.GetInt(key + "_" + index, 0); }
            set { PlayerPrefs.SetInt(key + "_" + index, value); }
        }
    }
}
