// Stand-in for DOTween (Demigiant), namespace DG.Tweening: Tween, Tweener and Sequence.
// A tween plays over game time once started (after its delay), loops as set, and fires its callbacks;
// a Sequence places tweens and callbacks on its own timeline and drives them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Keeps each tween's timing state and turns elapsed time into applied values and fired
    /// callbacks. Tick advances a top-level tween by a scaled step, uses up its delay first, then
    /// calls GotoTime, which runs Startup once, clamps the time to the full length, calls Apply and
    /// fires OnUpdate and OnComplete. A Tweener's Apply finds the loop and the time inside it,
    /// reverses odd Yoyo loops, eases the result and passes it to its setter. A Sequence keeps its
    /// items sorted by position and then by insertion order, with prepended items first. It removes
    /// nested tweens from DOTweenRunner and drives them itself, through GotoTime or Rewind. Its
    /// callbacks fire as the timeline crosses them, in reverse order when going back.
    /// </summary>
    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object m_Target;
        internal float m_Duration;
        internal int m_Loops = 1;
        internal LoopType m_LoopType = LoopType.Restart;
        internal float m_Delay;
        internal float m_DelayElapsed;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_AutoKill = true;
        internal bool m_IsPlaying = true;
        internal bool m_IsKilled;
        internal bool m_IsComplete;
        internal bool m_Started;
        internal float m_Elapsed;
        internal Sequence m_Parent;

        internal TweenCallback m_OnUpdate;
        internal TweenCallback m_OnComplete;

        /// <summary>Length of all loops (infinite loops count as one inside a Sequence).</summary>
        internal float FullDuration
        {
            get { return m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops; }
        }

        internal float NestedDuration
        {
            get { return m_Duration * (m_Loops < 0 ? 1 : m_Loops); }
        }

        internal bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object o = m_Target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        /// <summary>One frame of a top-level tween.</summary>
        internal void Tick(float dt)
        {
            if (m_IsKilled || !m_IsPlaying || m_IsComplete)
            {
                return;
            }
            if (TargetDestroyed)
            {
                DoKill(false);
                return;
            }
            dt *= timeScale;
            if (m_DelayElapsed < m_Delay)
            {
                m_DelayElapsed += dt;
                if (m_DelayElapsed < m_Delay)
                {
                    return;
                }
                dt = m_DelayElapsed - m_Delay;
                m_DelayElapsed = m_Delay;
            }
            GotoTime(Math.Min(m_Elapsed + dt, FullDuration), true);
            if (m_IsComplete && m_AutoKill)
            {
                DoKill(false);
            }
        }

        /// <summary>Moves the tween to the given time over all its loops, starting it if needed.</summary>
        internal void GotoTime(float time, bool callbacks)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            float full = m_Parent != null ? NestedDuration : FullDuration;
            if (time > full)
            {
                time = full;
            }
            float from = m_Elapsed;
            m_Elapsed = time;
            Apply(from, time, callbacks);
            bool fire = callbacks || m_Parent == null;
            if (m_OnUpdate != null && fire)
            {
                m_OnUpdate();
            }
            if (!m_IsComplete && time >= full)
            {
                m_IsComplete = true;
                if (m_OnComplete != null && fire)
                {
                    m_OnComplete();
                }
            }
        }

        /// <summary>Sends a started tween back to its beginning, without callbacks.</summary>
        internal virtual void Rewind()
        {
            if (m_Started)
            {
                Apply(m_Elapsed, 0f, false);
            }
            m_Elapsed = 0f;
            m_DelayElapsed = 0f;
            m_IsComplete = false;
        }

        internal void DoKill(bool complete)
        {
            if (m_IsKilled)
            {
                return;
            }
            // completed as Complete() does: a sequence's inserted callbacks are not fired
            if (complete && m_Loops >= 0 && !m_IsComplete)
            {
                GotoTime(FullDuration, false);
            }
            m_IsKilled = true;
            m_IsPlaying = false;
        }

        internal void DoComplete(bool callbacks)
        {
            if (m_IsKilled || m_Loops < 0)
            {
                return;
            }
            if (!m_IsComplete)
            {
                GotoTime(FullDuration, callbacks);
            }
            if (m_AutoKill && m_Parent == null)
            {
                DoKill(false);
            }
        }

        /// <summary>The loop that the given time falls in, and the time inside that loop.</summary>
        internal void Split(float time, out int loop, out float local)
        {
            if (m_Duration <= 0f)
            {
                loop = 0;
                local = 0f;
                return;
            }
            loop = (int)Math.Floor(time / m_Duration);
            int loops = m_Parent != null && m_Loops < 0 ? 1 : m_Loops;
            if (loops >= 0 && loop >= loops)
            {
                loop = loops - 1;
            }
            local = time - loop * m_Duration;
            if (local > m_Duration)
            {
                local = m_Duration;
            }
        }

        protected abstract void Startup();

        /// <summary>Applies the tween's state going from one time to another (over all loops).</summary>
        internal abstract void Apply(float from, float to, bool callbacks);
    }

    public class Tweener : Tween
    {
        internal Action m_Startup;
        internal Action<float> m_Setter;
        internal TweenCallback<int> m_OnWaypointChange;
        internal bool m_AlphaOnly;
        internal int m_LastWaypoint = -1;

        protected override void Startup()
        {
            if (m_Startup != null)
            {
                m_Startup();
            }
        }

        internal override void Apply(float from, float to, bool callbacks)
        {
            if (TargetDestroyed)
            {
                return;
            }
            int loop;
            float local;
            Split(to, out loop, out local);
            float p = m_Duration > 0f ? local / m_Duration : 1f;
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
            {
                p = 1f - p;
            }
            m_Setter(EaseCurve.Evaluate(m_Ease, p));
        }

        /// <summary>Called by a path tween's setter with the index of the last path point passed (0 = the start).</summary>
        internal void ReportWaypoint(int waypoint)
        {
            if (waypoint != m_LastWaypoint)
            {
                m_LastWaypoint = waypoint;
                if (m_OnWaypointChange != null)
                {
                    m_OnWaypointChange(waypoint);
                }
            }
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float m_Position;
            public int m_Order;
            public Tween m_Tween;
            public TweenCallback m_Callback;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private int m_NextOrder;
        private float m_LastInsert;
        private bool m_Ran;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
        }

        protected override void Startup()
        {
        }

        internal void AddTween(float position, Tween t, bool prepend)
        {
            if (t == null || t.m_Parent != null || t.m_IsKilled)
            {
                return;
            }
            t.m_Parent = this;
            t.m_IsPlaying = false;
            DOTweenRunner.Remove(t);
            float length = t.m_Delay + t.NestedDuration;
            if (prepend)
            {
                foreach (Item i in m_Items)
                {
                    i.m_Position += length;
                }
                m_Duration += length;
                position = 0f;
            }
            m_Items.Add(new Item { m_Position = position + t.m_Delay, m_Order = prepend ? -(++m_NextOrder) : ++m_NextOrder, m_Tween = t });
            m_LastInsert = position;
            m_Duration = Math.Max(m_Duration, position + length);
            Sort();
        }

        internal void AddCallback(float position, TweenCallback callback, bool prepend)
        {
            if (callback == null)
            {
                return;
            }
            m_Items.Add(new Item { m_Position = position, m_Order = prepend ? -(++m_NextOrder) : ++m_NextOrder, m_Callback = callback });
            Sort();
        }

        internal void AddInterval(float interval)
        {
            m_Duration += interval;
        }

        internal float Duration
        {
            get { return m_Duration; }
        }

        internal float LastInsert
        {
            get { return m_LastInsert; }
        }

        private void Sort()
        {
            m_Items.Sort((a, b) => a.m_Position != b.m_Position ? a.m_Position.CompareTo(b.m_Position) : a.m_Order.CompareTo(b.m_Order));
        }

        internal override void Rewind()
        {
            if (m_Started)
            {
                Run(Local(m_Elapsed), 0f, false, false);
            }
            m_Ran = false;
            m_Elapsed = 0f;
            m_DelayElapsed = 0f;
            m_IsComplete = false;
        }

        private float Local(float time)
        {
            int loop;
            float local;
            Split(time, out loop, out local);
            local = Eased(local);
            return m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? m_Duration - local : local;
        }

        /// <summary>A Sequence's ease reshapes its timeline (kept inside the timeline).</summary>
        private float Eased(float local)
        {
            if (m_Ease == Ease.Linear || m_Duration <= 0f)
            {
                return local;
            }
            return m_Duration * Math.Max(0f, Math.Min(1f, EaseCurve.Evaluate(m_Ease, local / m_Duration)));
        }

        internal override void Apply(float from, float to, bool callbacks)
        {
            if (to < from)
            {
                Run(Local(from), Local(to), callbacks, false);
                return;
            }
            int loopFrom, loopTo;
            float localFrom, localTo;
            Split(from, out loopFrom, out localFrom);
            Split(to, out loopTo, out localTo);
            bool fresh = !m_Ran;
            m_Ran = true;
            for (int loop = loopFrom; loop <= loopTo; loop++)
            {
                float a = Eased(loop == loopFrom ? localFrom : 0f);
                float b = Eased(loop == loopTo ? localTo : m_Duration);
                bool loopStart = fresh || loop != loopFrom;
                if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
                {
                    Run(m_Duration - a, m_Duration - b, callbacks, loopStart);
                }
                else
                {
                    if (loop != loopFrom && m_LoopType == LoopType.Restart)
                    {
                        Run(m_Duration, 0f, false, false);
                    }
                    Run(a, b, callbacks, loopStart);
                }
                fresh = false;
            }
        }

        /// <summary>Moves the timeline from a to b inside one loop, in time order (or reverse order going back).</summary>
        private void Run(float a, float b, bool callbacks, bool includeStart)
        {
            if (b >= a)
            {
                foreach (Item i in m_Items.ToArray())
                {
                    if (m_IsKilled)
                    {
                        return;
                    }
                    if (i.m_Callback != null)
                    {
                        bool crossed = (i.m_Position > a || (includeStart && i.m_Position >= a)) && i.m_Position <= b;
                        if (callbacks && crossed && !m_IsKilled)
                        {
                            i.m_Callback();
                        }
                    }
                    else if (i.m_Position <= b && !i.m_Tween.m_IsKilled)
                    {
                        Tween t = i.m_Tween;
                        float time = Math.Min(b - i.m_Position, t.NestedDuration);
                        if (!t.m_Started || time != t.m_Elapsed || (time >= t.NestedDuration && !t.m_IsComplete))
                        {
                            if (!t.m_Started || time >= t.m_Elapsed)
                            {
                                t.GotoTime(time, callbacks);
                            }
                            else
                            {
                                t.Rewind();
                                t.GotoTime(time, callbacks);
                            }
                        }
                    }
                }
            }
            else
            {
                Item[] items = m_Items.ToArray();
                for (int n = items.Length - 1; n >= 0; n--)
                {
                    Item i = items[n];
                    if (i.m_Callback != null)
                    {
                        if (callbacks && i.m_Position >= b && i.m_Position < a && !m_IsKilled)
                        {
                            i.m_Callback();
                        }
                    }
                    else if (i.m_Tween.m_Started && !i.m_Tween.m_IsKilled)
                    {
                        Tween t = i.m_Tween;
                        float time = Math.Max(0f, Math.Min(b - i.m_Position, t.NestedDuration));
                        t.m_IsComplete = false;
                        if (t is Sequence)
                        {
                            t.GotoTime(time, callbacks);
                        }
                        else
                        {
                            t.m_Elapsed = time;
                            t.Apply(time, time, callbacks);
                        }
                    }
                }
            }
        }
    }
}
