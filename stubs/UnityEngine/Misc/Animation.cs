// Part of the stand-in of the Unity engine: Animation and Animator (a clip has no length here: it ends at once, on the
// values that Resources/Animations/<clip>.anim.txt gives, where the game reads them; other clips end as they start).
namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        // The clip (blank, like all art here) has no length: it is over at once, on its end values.
        public bool Play(string animation, PlayMode mode)
        {
            Resources.ApplyClip(gameObject, animation);
            return true;
        }

        public void Stop() { }
    }

    public sealed class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
    }
}
