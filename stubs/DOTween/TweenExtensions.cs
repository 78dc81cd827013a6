// Stand-in for DOTween (Demigiant), namespace DG.Tweening: the settings (TweenSettingsExtensions) and controls
// (TweenExtensions) that src chains on tweens and sequences.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.m_Loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops == 0 ? 1 : loops;
            t.m_LoopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.m_Target = target;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tweener
        {
            t.m_OnWaypointChange = action;
            return t;
        }

        /// <summary>On a Color tween: when alphaOnly is true only the alpha changes.</summary>
        public static Tweener SetOptions(this Tweener t, bool alphaOnly)
        {
            t.m_AlphaOnly = alphaOnly;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(s.Duration, t, false);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.AddTween(s.LastInsert, t, false);
            return s;
        }

        public static Sequence Prepend(this Sequence s, Tween t)
        {
            s.AddTween(0f, t, true);
            return s;
        }

        // A sequence never made (null) takes nothing: the panels chain on one they left unset.
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null)
                return s;
            s.AddInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s == null)
                return s;
            s.AddCallback(s.Duration, callback, false);
            return s;
        }

        public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(0f, callback, true);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.AddCallback(atPosition, callback, false);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween (a tween nested in a Sequence is controlled by its Sequence only).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && t.m_Parent == null)
            {
                t.DoKill(complete);
            }
        }

        public static void Complete(this Tween t)
        {
            Complete(t, false);
        }

        /// <summary>Sends the tween to its end; withCallbacks also fires the Sequence's own callbacks on the way.</summary>
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null && t.m_Parent == null)
            {
                t.DoComplete(withCallbacks);
            }
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.m_Parent == null && !t.m_IsKilled)
            {
                t.m_IsPlaying = false;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.m_Parent == null && !t.m_IsKilled)
            {
                t.m_IsPlaying = true;
            }
            return t;
        }

        /// <summary>Sends the tween to the given time (callbacks on the way are not fired), then pauses or plays it.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || t.m_Parent != null || t.m_IsKilled)
            {
                return;
            }
            if (to < t.m_Elapsed)
            {
                t.Rewind();
            }
            t.m_DelayElapsed = t.m_Delay;
            t.GotoTime(to, false);
            t.m_IsPlaying = andPlay;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && !t.m_IsKilled && t.m_IsPlaying && !t.m_IsComplete;
        }
    }
}
