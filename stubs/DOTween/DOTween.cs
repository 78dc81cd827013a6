// Stand-in for DOTween (Demigiant), namespace DG.Tweening: the DOTween entry class, its enums and callbacks, and the
// hidden runner object that advances every playing tween over the engine's game time each frame.
// Written from the calls in src; only the members src uses.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        LocalAxisAdd
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D,
        Sidescroller2D
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            DOTweenRunner.Add(s);
            return s;
        }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.Make(getter, setter, endValue, duration, Mathf.LerpUnclamped, null);
        }

        public static Tweener To(Core.DOGetter<int> getter, Core.DOSetter<int> setter, int endValue, float duration)
        {
            return ShortcutExtensions.Make(getter, setter, endValue, duration, (a, b, p) => (int)System.Math.Round(a + (b - a) * (double)p), null);
        }

        public static Tweener To(Core.DOGetter<ulong> getter, Core.DOSetter<ulong> setter, ulong endValue, float duration)
        {
            return ShortcutExtensions.Make(getter, setter, endValue, duration, (a, b, p) => (ulong)System.Math.Round(a + ((double)b - a) * p), null);
        }


        public static Tweener To(Core.DOGetter<Vector2> getter, Core.DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.Make(getter, setter, endValue, duration, Vector2.LerpUnclamped, null);
        }


        public static Tweener To(Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, Color endValue, float duration)
        {
            return ShortcutExtensions.MakeColor(getter, setter, endValue, duration, null);
        }

        /// <summary>Kills the tweens whose target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in DOTweenRunner.Playing())
            {
                if (ReferenceEquals(t.m_Target, targetOrId))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (Tween t in DOTweenRunner.Playing())
            {
                t.DoKill(complete);
                count++;
            }
            return count;
        }

        public static int Pause(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in DOTweenRunner.Playing())
            {
                if (ReferenceEquals(t.m_Target, targetOrId) && t.m_IsPlaying)
                {
                    t.m_IsPlaying = false;
                    count++;
                }
            }
            return count;
        }

        public static int Play(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in DOTweenRunner.Playing())
            {
                if (ReferenceEquals(t.m_Target, targetOrId) && !t.m_IsPlaying)
                {
                    t.m_IsPlaying = true;
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// The hidden object (created on first use, kept across scene loads) whose Update advances the top-level tweens.
    /// </summary>
    public sealed class DOTweenRunner : MonoBehaviour
    {
        private static DOTweenRunner s_Instance;

        private readonly List<Tween> m_Tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<DOTweenRunner>();
            }
            s_Instance.m_Tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            if (s_Instance != null)
            {
                s_Instance.m_Tweens.Remove(tween);
            }
        }

        /// <summary>A copy of the top-level tweens that are not killed.</summary>
        internal static List<Tween> Playing()
        {
            List<Tween> list = new List<Tween>();
            if (s_Instance != null)
            {
                foreach (Tween t in s_Instance.m_Tweens)
                {
                    if (!t.m_IsKilled && t.m_Parent == null)
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in m_Tweens.ToArray())
            {
                if (t.m_IsKilled || t.m_Parent != null)
                {
                    continue;
                }
                try
                {
                    t.Tick(dt);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    t.DoKill(false);
                }
            }
            m_Tweens.RemoveAll(t => t.m_IsKilled || t.m_Parent != null);
        }

        private void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
