// Stand-in for the Unity engine (not Unity's code): silent audio clips and sources whose time follows game time.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float m_Length;

        public float length { get { return m_Length; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f;
        float m_Time;
        bool m_Playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool isPlaying { get { return m_Playing; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = m_Clip == null ? 0f : Mathf.Clamp(value, 0f, m_Clip.length); }
        }

        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled) return;
            m_Time = 0f;
            m_Playing = true;
        }

        public void Stop() { m_Playing = false; m_Time = 0f; }

        void OnDisable() { Stop(); }

        /// <summary>
        /// Not in Unity: each frame moves a playing source's time on by game time, wrapping a loop
        /// and otherwise stopping at the clip's end, where Unity plays real sound on its own clock.
        /// </summary>
        internal void Advance(float dt)
        {
            if (!m_Playing) return;
            if (m_Clip == null) { Stop(); return; }
            float length = m_Clip.length;
            m_Time += dt;
            if (m_Time < length) return;
            if (m_Loop && length > 0f)
                while (m_Time >= length) m_Time -= length;
            else
                Stop();
        }
    }
}
