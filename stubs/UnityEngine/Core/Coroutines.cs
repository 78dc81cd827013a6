// Part of the stand-in of the Unity engine: yield instructions, Coroutine and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;            // what the top of the stack yielded
        internal float m_WaitUntil;        // for WaitForSeconds
        internal int m_WaitFrame;          // the frame at which it yielded
        internal bool m_Done;

        internal Coroutine() { }

        internal void Stop()
        {
            m_Done = true;
            Engine.s_Coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_End = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0f)
                    m_End = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_End)
                    return true;
                m_End = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal int m_DoneFrame = -1;     // the frame at which it completes (set by the engine)
        internal Action m_OnDone;
        Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_IsDone; } }

        /// <summary>
        /// Progress here is only ever 0 before completion and 1 after it, whereas Unity's
        /// operations report fractional values while they run; a scene load held by
        /// allowSceneActivation, for instance, stops at 0.9.
        /// </summary>
        public virtual float progress { get { return m_IsDone ? 1f : 0f; } }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                    value(this);
                else
                    m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            if (m_IsDone)
                return;
            m_OnDone?.Invoke();
            m_IsDone = true;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            if (c != null)
                Engine.Call(null, () => c(this));
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }
}
