using System;
using System.Globalization;
using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// A date kept in PlayerPrefs under key, as round-trip text (2026-12-13T10:00:00.0000000);
    /// DateTime.MinValue while unset.
    /// </summary>
    [Serializable]
    public class PlayerPreferenceDateTime
    {
        public string key;

        public DateTime val
        {
            get
            {
                string text = PlayerPrefs.GetString(key, string.Empty);
                return text.Length == 0 ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            set { PlayerPrefs.SetString(key, value.ToString("o", CultureInfo.InvariantCulture)); }
        }
    }
}
