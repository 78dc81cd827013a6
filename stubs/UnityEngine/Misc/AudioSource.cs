// Part of the stand-in of the Unity engine: AudioSource (silent; plays over game time for its clip's length, or until stopped when looping).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        bool m_Playing;
        bool m_Paused;
        float m_StartTime;
        float m_PauseTime;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null || !isActiveAndEnabled)
                    return false;
                // Here a clip counts as playing for its length as measured in Time.time. Unity
                // follows the real audio playback instead.
                return m_Loop || Time.time - m_StartTime < m_Clip.length;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        public void Stop() { m_Playing = m_Paused = false; }

        public void Pause()
        {
            if (!m_Playing || m_Paused)
                return;
            m_Paused = true;
            m_PauseTime = Time.time;
        }

        // Goes on from where it was paused.
        public void UnPause()
        {
            if (!m_Paused)
                return;
            m_Paused = false;
            m_StartTime += Time.time - m_PauseTime;
        }
    }
}
