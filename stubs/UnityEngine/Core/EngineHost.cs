// Part of the stand-in of the Unity engine: the host's handle on it (the Player and the tests drive frames and touches through it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameTime { get; set; } = 1f / 30f;

        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // What Debug.LogError/LogException printed since Reset.
        public static List<string> Errors { get; } = new List<string>();

        // Called with the scene's name when a scene load has cleared the old scene, so the host can lay the new one.
        public static Action<string> LayScene { get; set; }

        // Application.Quit was called.
        public static bool QuitRequested { get { return Application.isQuitting; } }

        public static void Reset(string dataPath)
        {
            Engine.Reset();
            Resources.Reset();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Random.Reset();
            Application.Reset(dataPath);
            PlayerPrefs.Reset();
            Input.Reset();
            Errors.Clear();
            s_Dragged = null;
            s_Dragging = false;
        }

        // Called after each frame, so the host can note what the frame showed (the Player prints toasts).
        public static Action FrameDone { get; set; }

        public static void Frame()
        {
            Engine.Frame();
            if (FrameDone != null)
                FrameDone();
        }

        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            do
            {
                Frame();
            }
            while (Time.unscaledTime < end - 0.0001f);
        }

        // The application loses or gets back the focus (another app's screen over it, such as a share sheet):
        // OnApplicationFocus(focus) reaches the active behaviours at the start of the next frame, as Unity sends it.
        public static void SetFocus(bool focus) { Engine.AddFocus(focus); }

        public static GameObject[] GetRootObjects() { return Engine.Roots().ToArray(); }

        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            PointerEventData data = new PointerEventData(EventSystem.current)
            {
                pointerPress = go,
                rawPointerPress = go,
                pointerEnter = go,
                eligibleForClick = true,
                clickCount = 1,
                clickTime = Time.unscaledTime,
            };
            bool taken = false;
            taken |= Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            taken |= Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            taken |= Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            return taken;
        }

        // The mouse (Input.mousePosition, GetMouseButtonDown/Up) pressed, moved and released at screen points; a press
        // or release also reaches the pointer handlers of the object under it (given), as an EventSystem sends them.
        // A press that moves past the drag threshold drags the first object from the pressed one up its parents that
        // takes a drag: it hears OnBeginDrag, OnDrag at each move and OnEndDrag at the release.
        public static void MouseDown(Vector3 screenPoint, GameObject go = null)
        {
            Input.SetMouse(screenPoint, true, false);
            s_Dragging = false;
            s_PressPoint = s_LastPoint = screenPoint;
            s_Dragged = go == null ? null : DragHandler(go.transform);
            if (go != null && go.activeInHierarchy)
                Send<IPointerDownHandler>(go, h => h.OnPointerDown(Pointer(go)));
        }

        public static void MouseMove(Vector3 screenPoint)
        {
            Input.SetMouse(screenPoint, false, false);
            if (s_Dragged == null)
                return;
            if (!s_Dragging && (screenPoint - s_PressPoint).magnitude >= DragThreshold)
            {
                s_Dragging = true;
                Send<IBeginDragHandler>(s_Dragged, h => h.OnBeginDrag(Pointer(s_Dragged, screenPoint)));
            }
            if (s_Dragging)
                Send<IDragHandler>(s_Dragged, h => h.OnDrag(Pointer(s_Dragged, screenPoint)));
            s_LastPoint = screenPoint;
        }

        public static void MouseUp(Vector3 screenPoint, GameObject go = null, bool click = false)
        {
            Input.SetMouse(screenPoint, false, true);
            if (go != null && go.activeInHierarchy)
            {
                Send<IPointerUpHandler>(go, h => h.OnPointerUp(Pointer(go)));
                if (click)
                    Send<IPointerClickHandler>(go, h => h.OnPointerClick(Pointer(go)));
            }
            if (s_Dragging && s_Dragged != null)
                Send<IEndDragHandler>(s_Dragged, h => h.OnEndDrag(Pointer(s_Dragged, screenPoint)));
            s_Dragged = null;
            s_Dragging = false;
        }

        // EventSystem's pixelDragThreshold.
        const float DragThreshold = 10f;
        static GameObject s_Dragged;
        static bool s_Dragging;
        static Vector3 s_PressPoint, s_LastPoint;

        static GameObject DragHandler(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.m_Components.Any(c => c is IDragHandler && !(c is Behaviour b && !b.isActiveAndEnabled)))
                    return t.gameObject;
            }
            return null;
        }

        static PointerEventData Pointer(GameObject go, Vector3 screenPoint)
        {
            PointerEventData data = Pointer(go);
            data.pointerDrag = go;
            data.dragging = s_Dragging;
            data.position = screenPoint;
            data.pressPosition = s_PressPoint;
            data.delta = screenPoint - s_LastPoint;
            return data;
        }

        static PointerEventData Pointer(GameObject go)
        {
            return new PointerEventData(EventSystem.current) { pointerPress = go, rawPointerPress = go, pointerEnter = go, eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime };
        }

        static bool Send<T>(GameObject go, Action<T> action) where T : class
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is T handler) || c.m_Destroyed || !go.activeInHierarchy || (c is Behaviour b && !b.isActiveAndEnabled))
                    continue;
                any = true;
                Engine.Call(c, () => action(handler));
            }
            return any;
        }
    }
}
