// Stand-in for the Spine runtime (spine-csharp), namespace Spine: skeleton data, skeleton, bones, animations, events,
// track entries and the AnimationState that plays animations on tracks over time and fires Start/Complete/End, and
// Event when a track's time passes one of its animation's events. Skeleton data is art: a blank placeholder that has
// every animation asked for (each lasting ANIMATION_DURATION seconds) and every bone asked for (at the origin); its
// animations hold only the events given to it (AddEvent; spine-unity's data asset gives those the game ships).
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        /// <summary>How long every animation of blank skeleton data lasts, in seconds.</summary>
        public const float ANIMATION_DURATION = 1f;

        private readonly Dictionary<string, SpineAnimation> m_Animations = new Dictionary<string, SpineAnimation>();
        private readonly Dictionary<string, List<Event>> m_Events = new Dictionary<string, List<Event>>();

        public SkeletonData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public float Height { get; private set; }

        public SpineAnimation FindAnimation(string animationName)
        {
            if (animationName == null)
            {
                return null;
            }
            SpineAnimation a;
            if (!m_Animations.TryGetValue(animationName, out a))
            {
                a = new SpineAnimation(animationName, ANIMATION_DURATION);
                List<Event> events;
                if (m_Events.TryGetValue(animationName, out events))
                {
                    a.Events.AddRange(events);
                }
                m_Animations.Add(animationName, a);
            }
            return a;
        }

        /// <summary>Gives the animation of that name an event at time seconds (before the animation is first asked for).</summary>
        public void AddEvent(string animationName, string eventName, float time)
        {
            List<Event> events;
            if (!m_Events.TryGetValue(animationName, out events))
            {
                events = new List<Event>();
                m_Events.Add(animationName, events);
            }
            events.Add(new Event(time, new EventData(eventName)));
        }
    }

    /// <summary>
    /// Spine's Animation. Named apart from UnityEngine.Animation: src never names this type, and a file that has both
    /// using UnityEngine and using Spine names the engine's Animation bare.
    /// </summary>
    public class SpineAnimation
    {
        public SpineAnimation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        public float Duration { get; set; }

        /// <summary>The animation's events, each at its Time.</summary>
        internal List<Event> Events { get; } = new List<Event>();
    }

    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public float Time { get; private set; }

        public EventData Data { get; private set; }
    }

    public class Bone
    {
        public Bone(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>A blank skeleton's bones hang from its root at the origin: world equals local.</summary>
        public float WorldX { get { return X; } }

        public float WorldY { get { return Y; } }
    }

    public class Skeleton
    {
        private readonly Dictionary<string, Bone> m_Bones = new Dictionary<string, Bone>();

        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }

        public bool FlipX { get; set; }

        public Bone FindBone(string boneName)
        {
            if (boneName == null)
            {
                return null;
            }
            Bone b;
            if (!m_Bones.TryGetValue(boneName, out b))
            {
                b = new Bone(boneName);
                m_Bones.Add(boneName, b);
            }
            return b;
        }
    }

    public class TrackEntry
    {
        internal float m_Delay;
        internal bool m_Started;
        internal bool m_Ended;
        internal bool m_CompletedOnce;

        public SpineAnimation Animation { get; internal set; }

        internal bool Loop { get; set; }

        internal float TrackTime { get; set; }

        internal TrackEntry Next { get; set; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        private enum EventKind
        {
            Start,
            Complete,
            End,
            Event
        }

        private readonly SkeletonData m_Data;
        private readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();
        private readonly Queue<(EventKind Kind, TrackEntry Entry, Event Event)> m_Queue = new Queue<(EventKind Kind, TrackEntry Entry, Event Event)>();
        private bool m_Draining;

        public AnimationState(SkeletonData data)
        {
            m_Data = data;
        }

        public float TimeScale { get; set; } = 1f;

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Complete;
        public event TrackEntryDelegate End;
        public event TrackEntryEventDelegate Event;

        /// <summary>Plays the animation on the track now, ending what played there (and dropping what was queued).</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = NewEntry(trackIndex, animationName, loop);
            TrackEntry current = GetCurrent(trackIndex);
            if (current != null)
            {
                current.Next = null;
                EndEntry(current);
            }
            SetCurrent(trackIndex, entry);
            Drain();
            return entry;
        }

        /// <summary>
        /// Queues the animation after the last one on the track; delay &lt;= 0 means when that one has played once
        /// (plus delay), else delay seconds after it started.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = NewEntry(trackIndex, animationName, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.m_Delay = delay > 0f ? delay : 0f;
                SetCurrent(trackIndex, entry);
                if (entry.m_Delay > 0f)
                {
                    entry.TrackTime = -entry.m_Delay;
                }
                Drain();
                return entry;
            }
            while (last.Next != null)
            {
                last = last.Next;
            }
            last.Next = entry;
            entry.m_Delay = delay > 0f ? delay : System.Math.Max(0f, last.Animation.Duration + delay);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                ClearTrack(i);
            }
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
            {
                return;
            }
            current.Next = null;
            m_Tracks[trackIndex] = null;
            EndEntry(current);
            Drain();
        }

        /// <summary>Advances every track by delta seconds (scaled by TimeScale and each entry's TimeScale).</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry entry = m_Tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float step = delta;
                float previous = entry.TrackTime;
                entry.TrackTime += step;
                QueueEvents(entry, previous);
                QueueCompletes(entry, previous);
                while (entry.Next != null && entry.TrackTime >= entry.Next.m_Delay && m_Tracks[i] == entry)
                {
                    TrackEntry next = entry.Next;
                    float over = entry.TrackTime - next.m_Delay;
                    entry.Next = null;
                    EndEntry(entry);
                    SetCurrent(i, next);
                    next.TrackTime = over;
                    QueueEvents(next, 0f);
                    QueueCompletes(next, 0f);
                    entry = next;
                }
            }
            Drain();
        }

        /// <summary>Queues the events of the entry's animation whose time the track passed (previous &lt;= time &lt; now), each pass of a loop.</summary>
        private void QueueEvents(TrackEntry entry, float previous)
        {
            List<Event> events = entry.Animation.Events;
            float duration = entry.Animation.Duration;
            if (events.Count == 0 || entry.TrackTime < 0f)
            {
                return;
            }
            float from = previous < 0f ? 0f : previous;
            bool loops = entry.Loop && duration > 0f;
            int first = loops ? (int)System.Math.Floor(from / duration) : 0;
            int last = loops ? (int)System.Math.Floor(entry.TrackTime / duration) : 0;
            for (int n = first; n <= last; n++)
            {
                foreach (Event e in events)
                {
                    float time = n * duration + e.Time;
                    if (time >= from && time < entry.TrackTime)
                    {
                        m_Queue.Enqueue((EventKind.Event, entry, e));
                    }
                }
            }
        }

        private void QueueCompletes(TrackEntry entry, float previous)
        {
            float duration = entry.Animation.Duration;
            if (entry.TrackTime < 0f)
            {
                return;
            }
            if (duration <= 0f)
            {
                if (!entry.m_CompletedOnce)
                {
                    entry.m_CompletedOnce = true;
                    m_Queue.Enqueue((EventKind.Complete, entry, null));
                }
                return;
            }
            if (entry.Loop)
            {
                int before = previous < 0f ? 0 : (int)System.Math.Floor(previous / duration);
                int after = (int)System.Math.Floor(entry.TrackTime / duration);
                for (int n = before; n < after; n++)
                {
                    entry.m_CompletedOnce = true;
                    m_Queue.Enqueue((EventKind.Complete, entry, null));
                }
            }
            else if (!entry.m_CompletedOnce && entry.TrackTime >= duration)
            {
                entry.m_CompletedOnce = true;
                m_Queue.Enqueue((EventKind.Complete, entry, null));
            }
        }

        private TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            SpineAnimation animation = m_Data.FindAnimation(animationName);
            if (animation == null)
            {
                throw new System.ArgumentException("Animation not found: " + animationName, "animationName");
            }
            return new TrackEntry { Animation = animation, Loop = loop };
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_Tracks.Count <= trackIndex)
            {
                m_Tracks.Add(null);
            }
            m_Tracks[trackIndex] = entry;
            if (!entry.m_Started)
            {
                entry.m_Started = true;
                m_Queue.Enqueue((EventKind.Start, entry, null));
            }
        }

        private void EndEntry(TrackEntry entry)
        {
            if (!entry.m_Ended)
            {
                entry.m_Ended = true;
                m_Queue.Enqueue((EventKind.End, entry, null));
            }
        }

        /// <summary>Fires the queued events in order (a handler that sets animations adds to the same queue).</summary>
        private void Drain()
        {
            if (m_Draining)
            {
                return;
            }
            m_Draining = true;
            try
            {
                while (m_Queue.Count > 0)
                {
                    (EventKind Kind, TrackEntry Entry, Event Event) e = m_Queue.Dequeue();
                    switch (e.Kind)
                    {
                        case EventKind.Start:
                            if (Start != null) Start(e.Entry);
                            break;
                        case EventKind.Complete:
                            if (Complete != null) Complete(e.Entry);
                            break;
                        case EventKind.End:
                            if (End != null) End(e.Entry);
                            break;
                        case EventKind.Event:
                            if (Event != null) Event(e.Entry, e.Event);
                            break;
                    }
                }
            }
            finally
            {
                m_Draining = false;
            }
        }
    }
}
