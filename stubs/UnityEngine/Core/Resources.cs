// Part of the stand-in of the Unity engine: Resources (prefabs built from the class a path names and its view file, text files, blank art).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> s_Classes;
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".md" };
        const int MaxDepth = 4;

        internal static void Reset()
        {
            foreach (Object o in s_Cache.Values)
            {
                if (o is GameObject go)
                    go.m_Destroyed = true;
            }
            s_Cache.Clear();
            s_Classes = null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
                return null;
            path = path.Replace('\\', '/').Trim('/');
            string key = path + "|" + systemTypeInstance.FullName;
            if (s_Cache.TryGetValue(key, out Object cached) && !ReferenceEquals(cached, null) && !cached.m_Destroyed)
                return cached;
            Object result = LoadUncached(path, systemTypeInstance);
            if (!ReferenceEquals(result, null))
                s_Cache[key] = result;
            return result;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            Engine.AddOperation(request, () => request.m_Asset = Load(path, type));
            return request;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            T one = Load<T>(path);
            return one != null ? new[] { one } : new T[0];
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            Engine.AddOperation(op, null);
            return op;
        }

        static string LastPart(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        static Object LoadUncached(string path, Type type)
        {
            string name = LastPart(path);
            bool untyped = type == typeof(Object);
            if (untyped || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Type cls = FindClass(name);
                if (cls == null && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract)
                    cls = type;
                if (cls != null || !untyped)
                {
                    // one prefab per path, whatever type it is loaded as
                    string key = path + "|" + typeof(GameObject).FullName;
                    if (!s_Cache.TryGetValue(key, out Object built) || built.m_Destroyed)
                        s_Cache[key] = built = BuildPrefab(path, cls);
                    GameObject prefab = (GameObject)built;
                    if (untyped || type == typeof(GameObject))
                        return prefab;
                    return prefab.GetComponent(type);
                }
            }
            if (untyped || type == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file != null)
                    return new TextAsset(File.ReadAllBytes(file)) { name = name };
                if (!untyped)
                    return null;
                return BuildPrefab(path, null);
            }
            return Placeholder(type, name);
        }

        // Blank art (or any other asset type that can be made empty), named after the path or field.
        static Object Placeholder(Type type, string name)
        {
            Object asset;
            if (type == typeof(Sprite))
                asset = Sprite.Blank(name);
            else if (type == typeof(Texture2D) || type == typeof(Texture))
                asset = new Texture2D(4, 4);
            else if (type == typeof(AudioClip))
                asset = AudioClip.Create(name, 44100, 1, 44100, false);
            else if (!type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                asset = (Object)Activator.CreateInstance(type, true);
            else
                return null;
            asset.name = name;
            return asset;
        }

        static string FindFile(string path)
        {
            string root = EngineHost.ResourcesPath;
            if (string.IsNullOrEmpty(root))
                return null;
            string basePath = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
            foreach (string ext in s_TextExtensions)
            {
                if (File.Exists(basePath + ext))
                    return basePath + ext;
            }
            return File.Exists(basePath) ? basePath : null;
        }

        // A MonoBehaviour class of that name in any loaded assembly (the game's own first).
        internal static Type FindClass(string name)
        {
            Type t = FindComponentClass(name);
            return t != null && typeof(MonoBehaviour).IsAssignableFrom(t) ? t : null;
        }

        // A component class of that name or full name in any loaded assembly (the game's own first).
        static Type FindComponentClass(string name)
        {
            if (s_Classes == null)
            {
                s_Classes = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    bool engine = a == typeof(Object).Assembly;
                    foreach (Type t in ComponentClasses(a))
                    {
                        foreach (string key in new[] { t.Name, t.FullName ?? t.Name })
                        {
                            if (!s_Classes.ContainsKey(key) || (!engine && s_Classes[key].Assembly == typeof(Object).Assembly))
                                s_Classes[key] = t;
                        }
                    }
                }
            }
            if (s_Classes.TryGetValue(name, out Type found))
                return found;
            // an assembly loaded since the first look
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = ComponentClasses(a).FirstOrDefault(x => x.Name == name || x.FullName == name);
                if (t != null)
                {
                    s_Classes[name] = t;
                    return t;
                }
            }
            return null;
        }

        static IEnumerable<Type> ComponentClasses(Assembly a)
        {
            Type[] types;
            try
            {
                types = a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition);
        }

        // The prefab: an inactive asset object named like the path's last part, holding the class, its
        // serialized engine-object fields filled with child objects named after the fields, then its view.
        internal static GameObject BuildPrefab(string path, Type cls)
        {
            GameObject root = new GameObject(LastPart(path), true, true, false);
            if (cls != null)
                Fill(root.AddComponent(cls), 0);
            ApplyView(root, path);
            return root;
        }

        // The view beside the path (<path>.prefab.txt): one line per child, "child/path: Component1, Component2",
        // making the children along the path (an empty path is the root) and adding the components not there;
        // " !inactive" at the end leaves that object inactive; '#' comments and blank lines are skipped; a segment
        // "field[i]" is element i of that array/List<> field (NewElement); "path -> parent/path" moves the object at path
        // (e.g. a field's template) under parent/path, as a prefab holds a list's template inside the scroll content;
        // "path as Name" names the object at path (e.g. an array element the code tells by its name); "path = Component.member
        // value" sets a value the prefab holds (a collider's size, an object's localPosition: numbers, "x,y,z", true, an enum name,
        // an array "1,2,3", a colour "r,g,b,a", the component of that type at a view path: a toggle's group, or the objects at
        // view paths "a,b"; an EventTrigger's "triggers EndDrag Class.Method" adds an entry calling the view's Class.Method).
        static void ApplyView(GameObject root, string path)
        {
            ApplyFile(root, path + ".prefab.txt");
        }

        // An animation clip played on target: the values it ends on (Resources/Animations/<clip>.anim.txt, lines as a
        // view's, paths under target), set at once, the clip having no length here.
        internal static void ApplyClip(GameObject target, string clip)
        {
            ApplyFile(target, Path.Combine("Animations", clip + ".anim.txt"));
        }

        static void ApplyFile(GameObject root, string name)
        {
            string file = string.IsNullOrEmpty(EngineHost.ResourcesPath) ? null : Path.Combine(EngineHost.ResourcesPath, name);
            if (file == null || !File.Exists(file))
                return;
            StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                bool inactive = line.EndsWith(" !inactive");
                if (inactive)
                    line = line.Substring(0, line.Length - " !inactive".Length);
                int rename = line.IndexOf(" as ");
                if (rename > 0)
                {
                    ViewPath(root, line.Substring(0, rename)).gameObject.name = line.Substring(rename + 4).Trim();
                    continue;
                }
                int assign = line.StartsWith("= ") ? 0 : line.IndexOf(" = ");
                if (assign >= 0)
                {
                    SetValue(root, ViewPath(root, line.Substring(0, assign)), line.Substring(assign + 2).Trim(), file);
                    continue;
                }
                int arrow = line.IndexOf(" -> ");
                if (arrow > 0)
                {
                    ViewPath(root, line.Substring(0, arrow)).SetParent(ViewPath(root, line.Substring(arrow + 4)), false);
                    continue;
                }
                int colon = line.IndexOf(':');
                Transform t = ViewPath(root, colon < 0 ? line : line.Substring(0, colon));
                foreach (string className in colon < 0 ? new string[0] : line.Substring(colon + 1).Split(',', options))
                {
                    Type type = FindComponentClass(className);
                    if (type == null)
                        Debug.LogError(file + ": no component class " + className);
                    else if (t.gameObject.GetComponent(type) == null)
                    {
                        Component added = t.gameObject.AddComponent(type);
                        Fill(added, 1);
                        FillAbstractField(t, added);
                    }
                }
                if (inactive)
                    t.gameObject.m_ActiveSelf = false;
            }
        }

        // "Component.member value" on the object at t: a field or property of that component set to the value.
        static void SetValue(GameObject root, Transform t, string text, string file)
        {
            int space = text.IndexOf(' ');
            int dot = text.LastIndexOf('.', space < 0 ? text.Length - 1 : space);
            Type type = dot > 0 ? FindComponentClass(text.Substring(0, dot)) : null;
            Component c = type == null ? null : t.gameObject.GetComponent(type);
            string member = dot > 0 && space > dot ? text.Substring(dot + 1, space - dot - 1) : null;
            FieldInfo f = c == null || member == null ? null : c.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            PropertyInfo p = c == null || member == null || f != null ? null : c.GetType().GetProperty(member);
            Type vt = f != null ? f.FieldType : p?.PropertyType;
            if (vt == null)
            {
                Debug.LogError(file + ": cannot set " + text);
                return;
            }
            string raw = text.Substring(space + 1).Trim();
            if (c is EventSystems.EventTrigger trigger && vt == typeof(List<EventSystems.EventTrigger.Entry>))
            {
                // an entry "EventType Class.Method": the event and the method of the view's component of that class it calls
                string[] call = raw.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int dotCall = call[1].LastIndexOf('.');
                EventSystems.EventTrigger.Entry entry = new EventSystems.EventTrigger.Entry { eventID = Enum.Parse<EventSystems.EventTriggerType>(call[0]) };
                entry.callback.AddPersistentListener(root.GetComponentInChildren(FindComponentClass(call[1].Substring(0, dotCall)), true), call[1].Substring(dotCall + 1));
                trigger.triggers.Add(entry);
                return;
            }
            float[] n = vt == typeof(Vector3) || vt == typeof(Vector2) || vt == typeof(Color) ? raw.Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray() : null;
            object value = vt == typeof(Vector3) ? new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f) : vt == typeof(Vector2) ? new Vector2(n[0], n[1])
                : vt == typeof(Color) ? new Color(n[0], n[1], n[2], n[3])
                : vt.IsEnum ? Enum.Parse(vt, raw) : vt.IsArray ? ToArray(root, raw.Split(','), vt.GetElementType())
                : typeof(Component).IsAssignableFrom(vt) ? ViewPath(root, raw).gameObject.GetComponent(vt)
                : Convert.ChangeType(raw, vt, System.Globalization.CultureInfo.InvariantCulture);
            if (f != null)
                f.SetValue(c, value);
            else
                p.SetValue(c, value);
        }

        // An array the prefab holds ("10,20,30"), each element of the array's element type; an array of objects holds
        // those at the view paths given ("back_Btn,view_Btn").
        static Array ToArray(GameObject root, string[] items, Type elementType)
        {
            Array array = Array.CreateInstance(elementType, items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                array.SetValue(elementType == typeof(GameObject) ? ViewPath(root, item).gameObject
                    : Convert.ChangeType(item, elementType, System.Globalization.CultureInfo.InvariantCulture), i);
            }
            return array;
        }

        // A component put on an object named after a field of an abstract type (e.g. a LayoutGroup) that the object above
        // leaves empty fills that field, as the prefab's concrete component does.
        static void FillAbstractField(Transform t, Component added)
        {
            if (t.parent == null)
                return;
            foreach (Component owner in t.parent.gameObject.GetComponents(typeof(Component)))
            {
                FieldInfo f = Cloner.SerializedFields(owner.GetType()).FirstOrDefault(x => x.Name == t.name);
                if (f != null && f.FieldType.IsAbstract && f.GetValue(owner) == null && f.FieldType.IsInstanceOfType(added))
                    f.SetValue(owner, added);
            }
        }

        // The object at a view path, made along the way where it is not there.
        static Transform ViewPath(GameObject root, string line)
        {
            Transform t = root.transform;
            foreach (string part in line.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                t = t.Find(part) ?? NewElement(t, part) ?? NewChild(t, part);
            return t;
        }

        // A segment "field[i]" names element i of an array/List<> field of a component on the object above it: a new
        // child of that name holding the element's type is put in that element (the array/list grown to hold it).
        static Transform NewElement(Transform parent, string part)
        {
            int bracket = part.IndexOf('[');
            if (bracket <= 0 || !part.EndsWith("]") || !int.TryParse(part.Substring(bracket + 1, part.Length - bracket - 2), out int index))
                return null;
            string name = part.Substring(0, bracket);
            foreach (Component owner in parent.gameObject.GetComponents(typeof(Component)))
            {
                FieldInfo f = Cloner.SerializedFields(owner.GetType()).FirstOrDefault(x => x.Name == name);
                Type ft = f?.FieldType;
                Type et = ft == null ? null : ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                if (et == null || !(et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et)))
                    continue;
                Transform child = NewChild(owner, part);
                object element = child;
                if (et == typeof(GameObject))
                    element = child.gameObject;
                else if (!typeof(Transform).IsAssignableFrom(et))
                    Fill((Component)(element = child.gameObject.AddComponent(et)), 1);
                IList list = (IList)f.GetValue(owner) ?? (IList)EmptyValue(ft, 0);
                if (ft.IsArray && list.Count <= index)
                {
                    Array grown = Array.CreateInstance(et, index + 1);
                    ((Array)list).CopyTo(grown, 0);
                    list = grown;
                }
                while (list.Count <= index)
                    list.Add(null);
                list[index] = element;
                f.SetValue(owner, list);
                return child;
            }
            return null;
        }

        static void Fill(Component component, int depth)
        {
            foreach (FieldInfo f in Cloner.SerializedFields(component.GetType()))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(component);
                if (ft == typeof(GameObject))
                {
                    if (value == null)
                        f.SetValue(component, NewChild(component, f.Name).gameObject);
                }
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    // a toggle's group: none unless the view sets one ("tab = Toggle.group path")
                    if (value != null || ft.IsAbstract || depth >= MaxDepth || ft == typeof(UI.ToggleGroup))
                        continue;
                    // a part's reference to the game panel above it (e.g. "main") is that panel, as the prefab holds it
                    Component above = ft.Assembly == typeof(Object).Assembly || component.transform.parent == null ? null : component.transform.parent.gameObject.GetComponentInParent(ft, true);
                    if (above != null)
                    {
                        f.SetValue(component, above);
                        continue;
                    }
                    Transform child = NewChild(component, f.Name);
                    if (typeof(Transform).IsAssignableFrom(ft))
                    {
                        f.SetValue(component, child);
                        continue;
                    }
                    Component c = child.gameObject.AddComponent(ft);
                    f.SetValue(component, c);
                    Fill(c, depth + 1);
                }
                else if (value == null && (ft == typeof(Sprite) || ft == typeof(Texture) || ft == typeof(Texture2D) || ft == typeof(AudioClip) || ft == typeof(Font)))
                {
                    f.SetValue(component, Placeholder(ft, f.Name));
                }
                else if (value == null)
                {
                    f.SetValue(component, EmptyValue(ft, 0));
                }
            }
        }

        // What Unity's deserialisation leaves in an unset serialized field: "", an empty array/list, a new [Serializable] object.
        static object EmptyValue(Type ft, int depth)
        {
            if (ft == typeof(string))
                return "";
            if (ft.IsArray)
                return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(ft);
            if (depth < MaxDepth && Cloner.IsSerializableClass(ft))
            {
                object o = Activator.CreateInstance(ft, true);
                foreach (FieldInfo f in Cloner.SerializedFields(ft))
                {
                    if (f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                        f.SetValue(o, EmptyValue(f.FieldType, depth + 1));
                }
                return o;
            }
            return null;
        }

        static Transform NewChild(Component owner, string name)
        {
            GameObject child = new GameObject(name, true, true, false);
            Transform t = child.transform;
            t.m_Parent = owner.transform;
            owner.transform.m_Children.Add(t);
            child.m_IsAsset = false;
            return t;
        }
    }
}
