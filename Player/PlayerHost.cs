// The host's part, standing for the Unity player: lays the boot scene, runs frames and carries out the
// typed commands that take the place of touches and a screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public class PlayerHost
    {
        // Game time run after each click or typed text, so that what it starts (a panel load, a request) is done.
        public const float SettleSeconds = 2f;

        static readonly string[] Canvases = { "Canvas", "MainCamera", "Canvas_Chat", "EventManager" };

        // Where the commands' answers and the toasts go (the command loop's output).
        TextWriter m_Output;
        Popup_ToastMessage m_Toast;
        string m_ToastText;

        // Lays the boot scene as the game's first scene holds it and starts it.
        public void Boot(string dataPath)
        {
            EngineHost.Reset(dataPath);
            LayCanvases();
            new GameObject("StartUp").AddComponent<StartUp>();
            EngineHost.LayScene = LayScene;
            EngineHost.FrameDone = NoteToast;
            EngineHost.RunFor(SettleSeconds);
        }

        // A toast (Popup_ToastMessage) lasts a second, less than a click's settling time: its text is printed as it
        // appears.
        void NoteToast()
        {
            if (m_Output == null)
                return;
            Popup_ToastMessage toast = UnityEngine.Object.FindObjectOfType<Popup_ToastMessage>();
            string text = toast == null || !toast.gameObject.activeInHierarchy ? null : toast.message_Text.text;
            if (text != null && (toast != m_Toast || text != m_ToastText))
                m_Output.WriteLine("toast: " + text);
            m_Toast = toast;
            m_ToastText = text;
        }

        // A scene the game loads: its canvases and, for the battle ("Gameplay"), the object that starts it and the
        // battle's canvas under the camera, whose layers effects and loot are laid on (EffectManager, LootManager),
        // with the scene's EffectManager.
        static void LayScene(string sceneName)
        {
            GameObject camera = LayCanvases();
            if (sceneName == "Gameplay")
            {
                GameObject battleCanvas = new GameObject("Gameplay_Canvas");
                battleCanvas.AddComponent<Canvas>();
                battleCanvas.transform.SetParent(camera.transform, false);
                new GameObject("Effect").transform.SetParent(battleCanvas.transform, false);
                new GameObject("Loot").transform.SetParent(battleCanvas.transform, false);
                // the scene's EffectManager (not kept past the scene): the effect objects it makes go with the scene
                GameObject effectManager = new GameObject("EffectManager");
                effectManager.transform.SetParent(battleCanvas.transform, false);
                effectManager.AddComponent<EffectManager>();
                new GameObject("Gameplay_Test").AddComponent<Gameplay_Test>();
            }
        }

        // The canvases every scene of the game holds (the lobby's "Menu", the battle's "Gameplay"...): panels and
        // pop-ups open under them.
        static GameObject LayCanvases()
        {
            new GameObject("Canvas").AddComponent<Canvas>();
            GameObject camera = new GameObject("MainCamera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            GameObject cameraCanvas = new GameObject("Canvas");
            cameraCanvas.AddComponent<Canvas>();
            cameraCanvas.transform.SetParent(camera.transform, false);
            GameObject chatCanvas = new GameObject("Canvas_Chat");
            chatCanvas.AddComponent<Canvas>();
            LayChat(chatCanvas);
            return camera;
        }

        // The chat's part of the scene under Canvas_Chat: the ChatManager with the button that opens the chat (its
        // serialized chat_btn), as its prefab holds it.
        static void LayChat(GameObject chatCanvas)
        {
            GameObject manager = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ChatManager"), chatCanvas.transform);
            manager.name = "ChatManager";
        }

        public void Wait(float seconds)
        {
            EngineHost.RunFor(seconds);
        }

        // Lets real time pass while frames run, a frame's time each (countdowns that read the real clock).
        public void Sleep(float seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                EngineHost.Frame();
                System.Threading.Thread.Sleep((int)(EngineHost.FrameTime * 1000));
            }
        }

        // The active UI under the canvases: a line for each object that shows a text or takes a touch.
        public string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in EngineHost.GetRootObjects())
            {
                if (Array.IndexOf(Canvases, root.name) >= 0 && root.activeInHierarchy)
                    Describe(root.transform, root.name, sb);
            }
            return sb.ToString();
        }

        static void Describe(Transform t, string path, StringBuilder sb)
        {
            List<string> parts = new List<string>();
            GameObject go = t.gameObject;
            InputField input = go.GetComponent<InputField>();
            Text text = go.GetComponent<Text>();
            Toggle toggle = go.GetComponent<Toggle>();
            Button button = go.GetComponent<Button>();
            if (input != null)
                parts.Add("input \"" + input.text + "\"");
            else if (text != null && !string.IsNullOrEmpty(text.text) && !(t.parent != null && t.parent.GetComponent<InputField>() != null))
                parts.Add("\"" + Regex.Replace(text.text, "</?(color|b|i|size)(=[^>]*)?>", "").Replace("\n", "\\n") + "\"");
            if (toggle != null)
                parts.Add(toggle.isOn ? "toggle on" : "toggle off");
            if (button != null)
                parts.Add(button.interactable ? "button" : "button (off)");
            else if (toggle == null && go.GetComponents<Component>().Any(c => c is IPointerClickHandler || c is IPointerDownHandler))
                parts.Add("click");
            if (parts.Count > 0)
                sb.Append(path).Append("  ").Append(string.Join("  ", parts)).Append('\n');
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.activeSelf)
                    Describe(child, path + "/" + child.name, sb);
            }
        }

        // The active object at PATH ("Canvas/Title_Main(Clone)/m_StartButton"), or null.
        public GameObject Find(string path)
        {
            string[] names = path.Split('/');
            IEnumerable<Transform> level = EngineHost.GetRootObjects().Select(o => o.transform);
            Transform found = null;
            foreach (string name in names)
            {
                found = level.FirstOrDefault(c => c.name == name && c.gameObject.activeSelf);
                if (found == null)
                    return null;
                level = Enumerable.Range(0, found.childCount).Select(found.GetChild);
            }
            return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
        }

        public bool Click(string path)
        {
            GameObject go = Find(path);
            bool taken = go != null && EngineHost.Click(go);
            EngineHost.RunFor(SettleSeconds);
            return taken;
        }

        // Fills an InputField as a player's typing does: the text changes, then editing ends.
        public bool Type(string path, string text)
        {
            GameObject go = Find(path);
            InputField input = go == null ? null : go.GetComponent<InputField>();
            if (input == null)
                return false;
            input.text = text;
            input.onEndEdit.Invoke(text);
            EngineHost.RunFor(SettleSeconds);
            return true;
        }

        // Carries out one command line; returns false on quit.
        public bool Run(string line, TextWriter output)
        {
            m_Output = output;
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return true;
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "show":
                    output.Write(Show());
                    break;
                case "click":
                    if (!Click(rest))
                        output.WriteLine("nothing to click at " + rest);
                    break;
                case "type":
                    // `type PATH` or `type PATH ""` empties the field
                    int split = rest.IndexOf(' ');
                    string path = split < 0 ? rest : rest.Substring(0, split);
                    string text = split < 0 ? "" : rest.Substring(split + 1);
                    if (!Type(path, text == "\"\"" ? "" : text))
                        output.WriteLine("no input field at " + path);
                    break;
                case "wait":
                case "sleep":
                    float seconds;
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                        output.WriteLine(command + " SECONDS");
                    else if (command == "wait")
                        Wait(seconds);
                    else
                        Sleep(seconds);
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("commands: show, click PATH, type PATH [TEXT], wait SECONDS, sleep SECONDS, quit");
                    break;
            }
            return true;
        }
    }
}
