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
using Room;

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
        // battle's canvas under the camera, whose layers effects and loot are laid on (EffectManager, LootManager).
        // The house ("Room", a friend's "RoomFriend") lays its panels on the top "Canvas" (EventManager looks there)
        // over the "Room" world; a mini-game ("Game_1".."Game_3") lays its screen there; "GalleTecLogo", the start
        // scene, is laid as at boot.
        static void LayScene(string sceneName)
        {
            if (sceneName == "GalleTecLogo")
            {
                LayCanvases();
                new GameObject("StartUp").AddComponent<StartUp>();
                return;
            }
            bool isRoom = sceneName == "Room" || sceneName == "RoomFriend";
            bool isMiniGame = sceneName.StartsWith("Game_");
            GameObject camera = LayCanvases(!isRoom && !isMiniGame);
            if (sceneName == "Gameplay")
            {
                GameObject battleCanvas = new GameObject("Gameplay_Canvas");
                battleCanvas.AddComponent<Canvas>();
                battleCanvas.transform.SetParent(camera.transform, false);
                new GameObject("Effect").transform.SetParent(battleCanvas.transform, false);
                new GameObject("Loot").transform.SetParent(battleCanvas.transform, false);
                new GameObject("Gameplay_Test").AddComponent<Gameplay_Test>();
            }
            else if (isRoom)
            {
                LayRoom();
            }
            else if (isMiniGame)
            {
                LayMiniGame(sceneName);
            }
        }

        // The house's world: "Room" (RoomReference) holding its sorter, the managers, and the anchor that is dragged
        // and scaled, under which the tiles (TileManager: floor 5x5, each wall 5x3, shown while editing) and the placed
        // furniture and characters stand, and beside it the unplaced ones (held under the finger, not moved with the
        // anchor). Tiles take touches on a box a little smaller than the tile.
        static void LayRoom()
        {
            GameObject room = new GameObject("Room");
            RoomReference reference = room.AddComponent<RoomReference>();
            reference.sorter = room.AddComponent<Sorter>();
            new GameObject("RoomManager").transform.SetParent(room.transform, false);
            room.transform.Find("RoomManager").gameObject.AddComponent<RoomManager>();
            new GameObject("AIManager").transform.SetParent(room.transform, false);
            room.transform.Find("AIManager").gameObject.AddComponent<Room.AIManager>();
            reference.anchorTransform = new GameObject("Anchor").transform;
            reference.anchorTransform.SetParent(room.transform, false);
            GameObject tiles = new GameObject("Tiles");
            tiles.transform.SetParent(reference.anchorTransform, false);
            tiles.AddComponent<TileManager>();
            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 5; y++)
                    LayTile(tiles.transform, TileType.Floor, x, y, TileManager.GetPosition(x, y));
                for (int h = 0; h < 3; h++)
                {
                    LayTile(tiles.transform, TileType.LeftWall, x, h, TileManager.GetPosition(x, -1) + new Vector3(0f, 1.5f + h, 0f));
                    LayTile(tiles.transform, TileType.RightWall, x, h, TileManager.GetPosition(-1, x) + new Vector3(0f, 1.5f + h, 0f));
                }
            }
            reference.placedTransform = new GameObject("Placed").transform;
            reference.placedTransform.SetParent(reference.anchorTransform, false);
            reference.unplacedTransform = new GameObject("Unplaced").transform;
            reference.unplacedTransform.SetParent(room.transform, false);
        }

        static void LayTile(Transform parent, TileType type, int x, int y, Vector3 position)
        {
            GameObject go = new GameObject(type + "_" + x + "_" + y);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position * TileManager.TILE_SIZE;
            Tile tile = go.AddComponent<Tile>();
            tile.x = x;
            tile.y = y;
            tile.tileType = type;
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider>().size = new Vector3(TileManager.TILE_SIZE * 0.8f, TileManager.TILE_SIZE * 0.4f, 1f);
            go.SetActive(false);
        }

        // A mini-game's screen on the top canvas (Game_1_Main, Game_2_Main, Game_3_Main), the game that the scene's
        // MiniGameManager plays (GameManager shows it; the manager goes with the scene, as the pool does). The canvas is a
        // camera's: a pixel is 1/108 of the camera's world (the size 5 view's), where Game_3's arrows fly and its boxes meet.
        static void LayMiniGame(string sceneName)
        {
            Transform canvas = GameObject.Find("Canvas").transform;
            canvas.localScale = Vector3.one * (10f / Screen.height);
            GameObject manager = new GameObject("MiniGameManager");
            manager.transform.SetParent(canvas, false);
            manager.AddComponent<MiniGameManager>();
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Scenes/" + sceneName + "_Main"), canvas);
            go.name = sceneName + "_Main";
        }

        // The canvases every scene of the game holds (the lobby's "Menu", the battle's "Gameplay"...): panels and
        // pop-ups open under them.
        static GameObject LayCanvases(bool cameraCanvas = true)
        {
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            // the scene's PoolManager (not kept past the scene): the objects it pools go with the scene
            GameObject poolManager = new GameObject("PoolManager");
            poolManager.transform.SetParent(canvas.transform, false);
            poolManager.AddComponent<PoolManager>();
            GameObject camera = new GameObject("MainCamera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            if (cameraCanvas)
                new GameObject("Canvas").AddComponent<Canvas>().transform.SetParent(camera.transform, false);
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

        // The active UI under the canvases: a line for each object that shows a text or takes a touch (a button, a click, or
        // a tap on a mini-game's target, which holds a 2D box).
        public string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in EngineHost.GetRootObjects())
            {
                if (Array.IndexOf(Canvases, root.name) >= 0 && root.activeInHierarchy)
                    Describe(root.transform, root.name, sb);
            }
            foreach (GameObject root in EngineHost.GetRootObjects())
            {
                if (root.name == "Room" && root.activeInHierarchy)
                    DescribeWorld(root.transform, root.name, sb);
            }
            return sb.ToString();
        }

        // The house's world objects that take a tap (a box collider): furniture, characters, their bubbles and
        // buttons, and the tiles while they are shown.
        static void DescribeWorld(Transform t, string path, StringBuilder sb)
        {
            if (t.GetComponent<BoxCollider>() != null)
                sb.Append(path).Append("  tap\n");
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.activeSelf)
                    DescribeWorld(child, path + "/" + child.name, sb);
            }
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
            else if (go.GetComponents<Collider2D>().Any(c => c.enabled))
                parts.Add("tap");
            if (parts.Count > 0)
                sb.Append(path).Append("  ").Append(string.Join("  ", parts)).Append('\n');
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (Shown(child))
                    Describe(child, path + "/" + child.name, sb);
            }
        }

        // An active object that is not shrunk to nothing (a closed list): it can be seen and touched.
        static bool Shown(Transform t)
        {
            return t.gameObject.activeSelf && t.localScale.x != 0f && t.localScale.y != 0f;
        }

        // The active object at PATH ("Canvas/Title_Main(Clone)/m_StartButton"), or null; a segment "name#N" is the N-th
        // (from 1) active object of that name there, where list rows share a name.
        public GameObject Find(string path)
        {
            string[] names = path.Split('/');
            IEnumerable<Transform> level = EngineHost.GetRootObjects().Select(o => o.transform);
            Transform found = null;
            foreach (string segment in names)
            {
                string name = segment;
                int hash = segment.LastIndexOf('#');
                int nth;
                if (hash > 0 && int.TryParse(segment.Substring(hash + 1), out nth))
                    name = segment.Substring(0, hash);
                else
                    nth = 1;
                found = level.Where(c => c.name == name && Shown(c)).Skip(nth - 1).FirstOrDefault();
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

        // The screen point of an object: a UI object's canvas position (in its root canvas's pixels) from the screen's
        // centre, a world object's point through the main camera.
        static Vector3 ScreenPoint(GameObject go)
        {
            Vector3 p = go.transform.position;
            if (go.GetComponentInParent<Canvas>() != null || Camera.main == null)
            {
                p = go.transform.root.InverseTransformPoint(p);
                return new Vector3(Screen.width * 0.5f + p.x, Screen.height * 0.5f + p.y, 0f);
            }
            Vector3 s = Camera.main.WorldToScreenPoint(p);
            return new Vector3(s.x, s.y, 0f);
        }

        // A touch at an object's screen point: the mouse pressed there for a frame and released, its pointer
        // handlers told (a click), and what it starts run.
        public bool Tap(string path)
        {
            GameObject go = Find(path);
            if (go == null)
                return false;
            Vector3 point = ScreenPoint(go);
            EngineHost.MouseDown(point, go);
            EngineHost.Frame();
            EngineHost.MouseUp(point, go, true);
            EngineHost.RunFor(SettleSeconds);
            return true;
        }

        // A press at FROM held for HOLD seconds, moved to TO over a third of a second (following TO if it moves), held
        // there a moment and released; the pressed object gets its pointer down and up.
        public bool Drag(string fromPath, string toPath, float hold)
        {
            GameObject from = Find(fromPath);
            if (from == null)
                return false;
            Vector3 start = ScreenPoint(from);
            EngineHost.MouseDown(start, from);
            EngineHost.RunFor(hold);
            const int steps = 10;
            Vector3 end = start;
            for (int i = 1; i <= steps + 3; i++)
            {
                GameObject to = Find(toPath);
                if (to != null)
                    end = ScreenPoint(to);
                EngineHost.MouseMove(Vector3.Lerp(start, end, Mathf.Min(1f, i / (float)steps)));
                EngineHost.Frame();
            }
            EngineHost.MouseUp(end, from);
            EngineHost.RunFor(SettleSeconds);
            return Find(toPath) != null || end != start;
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
                case "tap":
                    if (!Tap(rest))
                        output.WriteLine("nothing to tap at " + rest);
                    break;
                case "drag":
                    string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    float hold = 0.6f;
                    if (args.Length < 2 || (args.Length > 2 && !float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out hold)))
                        output.WriteLine("drag FROM TO [HOLD]");
                    else if (!Drag(args[0], args[1], hold))
                        output.WriteLine("nothing to drag from " + args[0] + " to " + args[1]);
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
                    output.WriteLine("commands: show, click PATH, type PATH [TEXT], tap PATH, drag FROM TO [HOLD], wait SECONDS, sleep SECONDS, quit");
                    break;
            }
            return true;
        }
    }
}
