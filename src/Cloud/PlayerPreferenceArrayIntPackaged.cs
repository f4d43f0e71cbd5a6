using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// Ints kept together under one PlayerPrefs key as "v0,v1,..."; a cell past the end reads 0
    /// and writing it grows the array. A change is sent to onchange(index, value).
    /// </summary>
    [System.Serializable]
    public class PlayerPreferenceArrayIntPackaged
    {
        public string key;
        public event System.Action<int, int> onchange;

        public int this[int index]
        {
            get
            {
                List<string> cells = Cells();
                return index < cells.Count ? int.Parse(cells[index]) : 0;
            }
            set
            {
                if (value == this[index])
                    return;
                List<string> cells = Cells();
                while (cells.Count <= index)
                    cells.Add("0");
                cells[index] = value.ToString();
                PlayerPrefs.SetString(key, string.Join(",", cells));
                if (onchange != null)
                    onchange(index, value);
            }
        }

        List<string> Cells()
        {
            string text = PlayerPrefs.GetString(key, string.Empty);
            return text.Length == 0 ? new List<string>() : new List<string>(text.Split(','));
        }
    }
}
