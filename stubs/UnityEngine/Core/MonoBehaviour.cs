// Part of the stand-in of the Unity engine: MonoBehaviour (coroutines, Invoke).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Hands coroutines and timed invokes to the engine's shared lists, keyed by their owner, and
    /// refuses to start a coroutine on a missing or inactive object.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.s_Coroutines.Where(c => c.m_Owner == this && c.m_Root == routine).ToArray())
                c.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.s_Coroutines.Where(c => c.m_Owner == this && c.m_MethodName == methodName).ToArray())
                c.Stop();
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Engine.s_Invokes.RemoveAll(i => i.m_Owner == this); }

        public void CancelInvoke(string methodName) { Engine.s_Invokes.RemoveAll(i => i.m_Owner == this && i.m_Method == methodName); }

        public bool IsInvoking() { return Engine.s_Invokes.Any(i => i.m_Owner == this); }

        public bool IsInvoking(string methodName) { return Engine.s_Invokes.Any(i => i.m_Owner == this && i.m_Method == methodName); }
    }

    /// <summary>
    /// This is an empty subclass here, without the CreateInstance factory of Unity's
    /// ScriptableObject.
    /// </summary>
    public class ScriptableObject : Object { }
}
