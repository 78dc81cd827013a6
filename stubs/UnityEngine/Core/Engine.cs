// Part of the stand-in of the Unity engine: the player loop (scene, lifecycle messages, coroutines, Invoke, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> s_Roots = new List<GameObject>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static List<KeyValuePair<Task, Action>> s_Http = new List<KeyValuePair<Task, Action>>();
        static List<bool> s_Focus = new List<bool>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_InFrame;

        // The frame that is running; between frames (host calls), the one that ran last, so that "next frame" is the next Frame().
        static int CurrentFrame { get { return s_InFrame ? Time.frameCount : Time.frameCount - 1; } }

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour m_Owner;
            internal string m_Method;
            internal float m_Time;
            internal float m_Rate;
        }

        internal static void Reset()
        {
            foreach (GameObject go in AllObjects(s_Roots.ToArray()).ToArray())
                MarkDestroyed(go);
            s_Roots = new List<GameObject>();
            s_Behaviours = new List<MonoBehaviour>();
            s_Renderers = new List<Renderer>();
            s_Coroutines = new List<Coroutine>();
            s_Invokes = new List<InvokeEntry>();
            s_PendingDestroy = new List<KeyValuePair<Object, float>>();
            s_Operations = new List<AsyncOperation>();
            s_Http = new List<KeyValuePair<Task, Action>>();
            s_Focus = new List<bool>();
        }

        // ---- scene ----

        internal static void RegisterRoot(GameObject go)
        {
            if (!go.m_IsAsset && !go.m_Destroyed && !s_Roots.Contains(go))
                s_Roots.Add(go);
        }

        internal static void UnregisterRoot(GameObject go) { s_Roots.Remove(go); }

        internal static int RootIndex(GameObject go) { return s_Roots.IndexOf(go); }

        internal static IEnumerable<GameObject> Roots() { return s_Roots.Where(r => !r.m_Destroyed).ToArray(); }

        static IEnumerable<GameObject> AllObjects(IEnumerable<GameObject> roots)
        {
            foreach (GameObject root in roots)
            {
                yield return root;
                foreach (GameObject child in AllObjects(root.transform.m_Children.Select(c => c.gameObject).ToArray()))
                    yield return child;
            }
        }

        internal static IEnumerable<GameObject> AllSceneObjects() { return AllObjects(Roots()).ToArray(); }

        // The behaviours that have been awoken, in that order (Start/Update/LateUpdate go through them).
        static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

        static MonoBehaviour[] LiveBehaviours()
        {
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            return s_Behaviours.FindAll(b => b.m_Live).ToArray();
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out MethodInfo found))
                    return found;
                MethodInfo m = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null)
                        break;
                }
                s_Methods[(type, name)] = m;
                return m;
            }
        }

        internal static void Call(Object context, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e, context);
            }
        }

        // Calls a parameterless message (Awake, Start, Update...) if the object's class has it; a Start
        // that is a coroutine is started as one.
        internal static void CallMessage(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null || m.GetParameters().Length != 0)
                return;
            Call(target, () =>
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            });
        }

        // Calls a message that takes one argument (OnApplicationFocus) if the object's class has it.
        internal static void CallMessage(Object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m != null && m.GetParameters().Length == 1)
                Call(target, () => m.Invoke(target, new[] { arg }));
        }

        static bool Skip(Component c) { return c is Transform; }

        internal static void Awaken(Component c)
        {
            if (Skip(c) || c.m_Destroyed)
                return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour mb)
                    s_Behaviours.Add(mb);
                else if (c is Renderer r)
                    s_Renderers.Add(r);
                CallMessage(c, "Awake");
            }
            if (c is Behaviour b && !b.m_Live && b.isActiveAndEnabled)
            {
                b.m_Live = true;
                CallMessage(b, "OnEnable");
            }
        }

        // go has just become active in the hierarchy: Awake/OnEnable of it and its active children.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                Awaken(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf && go.activeInHierarchy)
                    Activate(child.gameObject);
            }
        }

        // go has just stopped being active in the hierarchy: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_Live)
                {
                    b.m_Live = false;
                    CallMessage(b, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb);
                else if (c is Renderer r && r.m_Visible)
                {
                    r.m_Visible = false;
                    SendToBehaviours(go, "OnBecameInvisible");
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (!b.m_Live)
            {
                b.m_Live = true;
                CallMessage(b, "OnEnable");
            }
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            if (b.m_Live)
            {
                b.m_Live = false;
                CallMessage(b, "OnDisable");
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is GameObject go)
                go.m_DestroyPending = true;
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(delay, 0f)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                SendOnDestroy(go);
                Transform t = go.transform;
                if (t.m_Parent != null)
                    t.m_Parent.m_Children.Remove(t);
                else
                    UnregisterRoot(go);
                t.m_Parent = null;
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                if (c is Behaviour b && b.m_Live)
                {
                    b.m_Live = false;
                    CallMessage(b, "OnDisable");
                }
                if (c.m_Awoken)
                    CallMessage(c, "OnDestroy");
                if (c is MonoBehaviour mb)
                    ForgetBehaviour(mb);
                c.m_GameObject?.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && !Skip(c))
                    CallMessage(c, "OnDestroy");
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                SendOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray())
                MarkDestroyed(child.gameObject);
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb)
                    ForgetBehaviour(mb);
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }

        static void ForgetBehaviour(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            s_Invokes.RemoveAll(i => i.m_Owner == mb);
        }

        static void RunPendingDestroys(bool all)
        {
            List<KeyValuePair<Object, float>> due = s_PendingDestroy.Where(p => all || p.Value <= Time.time).ToList();
            foreach (KeyValuePair<Object, float> p in due)
                s_PendingDestroy.Remove(p);
            foreach (KeyValuePair<Object, float> p in due)
            {
                Object obj = p.Key;
                Call(obj, () => DestroyNow(obj));
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == owner).ToArray())
                c.Stop();
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    co.Stop();
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    co.Stop();
                    return;
                }
                if (co.m_Done)
                    return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = y;
                co.m_WaitFrame = CurrentFrame;
                if (y is WaitForSeconds w)
                    co.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (w is Coroutine other)
                return other.m_Done;
            if (w is AsyncOperation op)
                return op.isDone;
            if (Time.frameCount <= co.m_WaitFrame)
                return false;
            if (w is WaitForSeconds)
                return Time.time >= co.m_WaitUntil;
            // Any other yielded value, including null and WaitForFixedUpdate, resumes in the first
            // normal coroutine pass of a later frame, whereas Unity resumes WaitForFixedUpdate
            // right after its fixed-step physics.
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                    continue;
                if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy)
                {
                    co.Stop();
                    continue;
                }
                if (Ready(co, endOfFrame))
                    Step(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { m_Owner = owner, m_Method = method, m_Time = Time.time + Mathf.Max(time, 0f), m_Rate = rate });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.m_Time > Time.time)
                    continue;
                if (e.m_Owner == null)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (e.m_Rate > 0f)
                    e.m_Time += e.m_Rate;
                else
                    s_Invokes.Remove(e);
                MethodInfo m = FindMethod(e.m_Owner.GetType(), e.m_Method);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.m_Owner.GetType().Name + "." + e.m_Method + " couldn't be called.");
                    continue;
                }
                MonoBehaviour owner = e.m_Owner;
                Call(owner, () => m.Invoke(owner, null));
            }
        }

        // ---- async operations and HTTP ----

        // The operation completes at the start of the next frame (onDone runs first).
        internal static void AddOperation(AsyncOperation op, Action onDone)
        {
            op.m_OnDone = onDone;
            op.m_DoneFrame = CurrentFrame + 1;
            s_Operations.Add(op);
        }

        static void RunOperations()
        {
            foreach (AsyncOperation op in s_Operations.Where(o => o.m_DoneFrame <= Time.frameCount).ToArray())
            {
                s_Operations.Remove(op);
                Call(null, op.Complete);
            }
        }

        // An HTTP exchange in flight; Frame() waits for it and then runs onDone on the main thread.
        internal static void AddHttp(Task task, Action onDone) { s_Http.Add(new KeyValuePair<Task, Action>(task, onDone)); }

        static void RunHttp()
        {
            if (s_Http.Count == 0)
                return;
            // The frame blocks here, waiting for each exchange in turn, with one 30-second budget
            // shared by all of them. An exchange that ends within it is handled in the first
            // Frame() after it was added, whereas Unity's player loop never waits for web
            // requests, which finish after however many frames the network takes.
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            foreach (KeyValuePair<Task, Action> p in s_Http.ToArray())
            {
                TimeSpan left = deadline - DateTime.UtcNow;
                try
                {
                    p.Key.Wait(left > TimeSpan.Zero ? left : TimeSpan.Zero);
                }
                catch (AggregateException)
                {
                }
                if (!p.Key.IsCompleted)
                    continue;
                s_Http.Remove(p);
                Call(null, p.Value);
            }
        }

        // ---- focus ----

        // The application loses (false) or gets back (true) the focus; the change reaches the behaviours at the next frame.
        internal static void AddFocus(bool focus) { s_Focus.Add(focus); }

        static void RunFocus()
        {
            bool[] changes = s_Focus.ToArray();
            s_Focus.Clear();
            foreach (bool focus in changes)
            {
                foreach (MonoBehaviour mb in LiveBehaviours())
                    CallMessage(mb, "OnApplicationFocus", focus);
            }
        }

        // ---- visibility ----

        // The renderers that have been awoken. Nothing is drawn: a renderer is seen while its object is active in the
        // scene; the scripts on its object get OnBecameVisible at the next render (below), OnBecameInvisible as the
        // object is hidden or destroyed (Deactivate).
        static List<Renderer> s_Renderers = new List<Renderer>();

        static void RunVisibility()
        {
            s_Renderers.RemoveAll(r => r.m_Destroyed);
            for (int i = 0; i < s_Renderers.Count; i++)
            {
                Renderer r = s_Renderers[i];
                if (!r.m_Visible && !r.m_Destroyed && r.m_GameObject.activeInHierarchy)
                {
                    r.m_Visible = true;
                    SendToBehaviours(r.m_GameObject, "OnBecameVisible");
                }
            }
        }

        static void SendToBehaviours(GameObject go, string message)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    CallMessage(mb, message);
            }
        }

        // ---- the frame ----

        internal static void Frame()
        {
            s_InFrame = true;
            try
            {
                RunFrame();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        static void RunFrame()
        {
            RunFocus();
            RunHttp();
            RunOperations();
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.m_Started && mb.m_Live && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    CallMessage(mb, "Start");
                }
            }
            // Physics steps exactly once per frame and no FixedUpdate message is sent to any
            // behaviour, whereas Unity's fixed-timestep loop calls FixedUpdate and steps physics
            // zero or more times per frame, depending on elapsed time.
            Physics2D.Simulate();
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Started && mb.m_Live && !mb.m_Destroyed)
                    CallMessage(mb, "Update");
            }
            RunCoroutines(false);
            RunInvokes();
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Started && mb.m_Live && !mb.m_Destroyed)
                    CallMessage(mb, "LateUpdate");
            }
            RunVisibility();
            RunCoroutines(true);
            // Due destroys run only after the render step and the end-of-frame coroutines, so
            // OnBecameVisible and WaitForEndOfFrame code still see an object destroyed earlier in
            // the frame, whereas Unity completes destruction after the current Update loop and
            // before rendering.
            RunPendingDestroys(false);
            Time.Advance();
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            // The scene name is not used: this only destroys at once, through DestroyNow, every
            // live root not marked DontDestroyOnLoad, and creates nothing, whereas Unity's
            // LoadScene instantiates the named scene's contents and finishes the load in the next
            // frame.
            foreach (GameObject root in Roots().Where(r => !r.m_DontDestroyOnLoad).ToArray())
                DestroyNow(root);
        }
    }
}
