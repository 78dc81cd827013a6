// Part of the stand-in of the Unity engine: Animation and Animator (no clips exist here, so a clip ends as it starts).
namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        // The clip (blank, like all art here) has no length: it is over at once.
        public bool Play(string animation, PlayMode mode) { return true; }

        public void Stop() { }
    }

    public sealed class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
    }
}
