using Cloud;
using UnityEngine;

namespace CloudOnce
{
    /// <summary>
    /// Points at a PlayerPreferenceFloat field of a component, the way a scene names it: the
    /// component and the field's name.
    /// </summary>
    [System.Serializable]
    public class ScriptFieldPlayerPreferenceFloat
    {
        public MonoBehaviour script;
        public string field;

        public PlayerPreferenceFloat f
        {
            get { return (PlayerPreferenceFloat)script.GetType().GetField(this.field).GetValue(script); }
        }
    }
}
