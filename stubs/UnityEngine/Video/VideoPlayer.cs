// Part of the stand-in of the Unity engine: UnityEngine.Video (a blank clip: prepared at once, and over as soon as it plays).
namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoClip : Object { }

    public sealed class VideoPlayer : Behaviour
    {
        [SerializeField] VideoClip m_Clip;
        [SerializeField] VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.Direct;
        Texture m_Texture;
        bool m_Prepared;

        public VideoClip clip { get { return m_Clip; } set { m_Clip = value; m_Prepared = false; } }

        public VideoAudioOutputMode audioOutputMode { get { return m_AudioOutputMode; } set { m_AudioOutputMode = value; } }

        // The frame shown: a blank picture once prepared.
        public Texture texture { get { return m_Texture; } }

        public bool isPrepared { get { return m_Prepared; } }

        // Blank clips have no frames: playing ends at once.
        public bool isPlaying { get { return false; } }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        public void Prepare()
        {
            if (m_Texture == null)
                m_Texture = new Texture2D(16, 16);
            m_Prepared = true;
        }

        public void Play() { Prepare(); }

        public void Stop()
        {
            m_Prepared = false;
            m_Texture = null;
        }
    }
}
