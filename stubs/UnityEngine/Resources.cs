// Stands in for Unity's Resources folder, TextAsset, AssetBundle and LayerMask (layer names from the
// tag manager file).
//
// PREFAB LAYOUT FORMAT: Resources.Load("Prefabs/UI/UI_Tips", typeof(GameObject)) reads the text file
// <Resources>/Prefabs/UI/UI_Tips.prefab, one line per object:
//     PATH | Component Component(name=value;name=value) ... [@LayerName] [=text] [!]
//   - PATH: the object's path below the root, '/' between names; the root itself is "."; the root
//     is named after the file. Names may hold spaces (" scorebg/Text_ score", "002 (1)"): PATH ends
//     at the first " | " (a line "PATH |" or just "PATH" has no components). Missing parents are made.
//   - Components: built-in ones (RectTransform, Text, Image, Button, Toggle, ToggleGroup, InputField,
//     Canvas, Camera, BoxCollider, SphereCollider, Rigidbody, Rigidbody2D, Animator, MeshRenderer,
//     SkinnedMeshRenderer, ParticleSystem, EventSystem, ...) or any Component class by name from
//     the loaded assemblies. "(...)" sets public fields or properties of type int, float, bool,
//     string, enum, Vector2 ("x,y"), Vector3 ("x,y,z") or Color ("r,g,b,a"); no spaces inside.
//     Transform(...) / RectTransform(...) set the object's own transform (localPosition=1,2,0).
//   - "@LayerName" (or "@9") sets the layer; "=text" (the rest of the line, "\n" for a new line)
//     sets the Text or InputField text; a "!" (after the components, or trailing " !") makes the
//     object inactive.
//   - An object with a UI component (UnityEngine.UI, Canvas) or RectTransform gets a RectTransform.
//   - A Toggle whose parent has a ToggleGroup belongs to that group.
//   - Lines starting with '#' are comments.
// The loaded prefab is a template outside the scene (no Awake); Instantiate clones it into the scene.
// Sprite, Texture2D, Shader and AudioClip load as blank placeholders when any
// file <path>.* exists, else null; <path>.txt/.json/.bytes/.xml/.csv load as TextAsset.
// LAYERS: LayerMask.NameToLayer reads "index name" lines from
// <Resources>/../ProjectSettings/TagManager.txt ('#' comments); 0 Default, 1 TransparentFX,
// 2 Ignore Raycast, 4 Water and 5 UI always exist.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly string[] TextExts = { ".txt", ".json", ".bytes", ".xml", ".csv" };

        internal static void Clear() => s_Cache.Clear();

        public static Object Load(string path, Type type)
        {
            type = type ?? typeof(Object);
            string key = type.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
            var obj = LoadNew(path, type);
            if (obj != null) s_Cache[key] = obj;
            return obj;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_Progress = 1, m_Done = true };

        static Object LoadNew(string path, Type type)
        {
            bool any = type == typeof(Object);
            if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string file = FindFile(path, ".prefab");
                if (file != null)
                {
                    var go = LoadPrefab(file, Path.GetFileName(path));
                    return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
                }
            }
            if (any || type == typeof(TextAsset))
                foreach (var ext in TextExts)
                {
                    string file = FindFile(path, ext);
                    if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Shader) || type == typeof(AudioClip))
                if (FindFile(path, ".*") != null)
                {
                    var o = (Object)Activator.CreateInstance(type, true);
                    o.name = Path.GetFileName(path);
                    return o;
                }
            return null;
        }

        // <ResourcesPath>/<path><ext>; names match case-insensitively as Unity's do. ext ".*" = any.
        static string FindFile(string path, string ext)
        {
            string dir = Player.ResourcesPath;
            var parts = path.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
                dir = Directory.Exists(dir) ? Match(Directory.GetDirectories(dir), parts[i], n => n) : null;
            if (dir == null || !Directory.Exists(dir)) return null;
            string last = parts[parts.Length - 1];
            return ext == ".*" ? Match(Directory.GetFiles(dir), last, Path.GetFileNameWithoutExtension)
                : Match(Directory.GetFiles(dir), last + ext, n => n);
        }

        static string Match(string[] entries, string name, Func<string, string> key)
        {
            string found = null;
            foreach (var e in entries)
            {
                string k = key(Path.GetFileName(e));
                if (k == name) return e;
                if (found == null && k.Equals(name, StringComparison.OrdinalIgnoreCase)) found = e;
            }
            return found;
        }

        // ---- prefab layout ----

        static GameObject LoadPrefab(string file, string rootName)
        {
            var lines = File.ReadAllLines(file);
            var root = new GameObject(rootName, true, false);
            var objects = new Dictionary<string, GameObject> { ["."] = root };
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                try { ParseLine(line, root, objects); }
                catch (Exception e) { Debug.LogError(file + ":" + (n + 1) + ": " + e.Message); }
            }
            return root;
        }

        static void ParseLine(string line, GameObject root, Dictionary<string, GameObject> objects)
        {
            string path, rest = "";
            int bar = line.IndexOf(" | ");
            if (bar >= 0) { path = line.Substring(0, bar); rest = line.Substring(bar + 3); }
            else if (line.EndsWith(" |")) path = line.Substring(0, line.Length - 2);
            else path = line;

            string text = null;
            bool inactive = false;
            int eq = rest.StartsWith("=") ? 0 : rest.IndexOf(" =");
            if (rest.EndsWith(" !") || rest == "!") { inactive = true; rest = rest.Substring(0, Math.Max(0, rest.Length - 2)); }
            if (eq >= 0 && eq < rest.Length)
            {
                text = rest.Substring(eq == 0 ? 1 : eq + 2).Replace("\\n", "\n");
                rest = rest.Substring(0, eq);
            }

            var comps = new List<KeyValuePair<Type, string>>();
            string layer = null;
            bool rect = false;
            foreach (var token in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (token == "!") { inactive = true; continue; }
                if (token.StartsWith("@")) { layer = token.Substring(1); continue; }
                int p = token.IndexOf('(');
                string tname = p < 0 ? token : token.Substring(0, p);
                string settings = p < 0 ? "" : token.Substring(p + 1).TrimEnd(')');
                var type = FindType(tname) ?? throw new Exception("unknown component " + tname);
                rect |= type == typeof(RectTransform) || type == typeof(Canvas) || type.Namespace == "UnityEngine.UI";
                comps.Add(new KeyValuePair<Type, string>(type, settings));
            }

            var go = GetObject(path, root, objects);
            if (rect) go.AddComponent(typeof(RectTransform));
            foreach (var kv in comps)
            {
                var c = kv.Key == typeof(Transform) ? go.transform : go.AddComponent(kv.Key);
                foreach (var s in kv.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int e = s.IndexOf('=');
                    if (e < 0) throw new Exception("bad setting " + s);
                    Set(c, s.Substring(0, e), s.Substring(e + 1));
                }
            }
            if (layer != null)
            {
                go.layer = int.TryParse(layer, out var l) ? l : LayerMask.NameToLayer(layer);
                if (go.layer < 0) throw new Exception("unknown layer " + layer);
            }
            if (text != null)
            {
                var t = go.GetComponent<UI.Text>();
                if (t != null) t.text = text;
                var f = go.GetComponent<UI.InputField>();
                if (f != null) f.text = text;
            }
            if (inactive) go.SetActive(false);
        }

        static GameObject GetObject(string path, GameObject root, Dictionary<string, GameObject> objects)
        {
            if (objects.TryGetValue(path, out var go)) return go;
            int slash = path.LastIndexOf('/');
            var parent = slash < 0 ? root : GetObject(path.Substring(0, slash), root, objects);
            go = new GameObject(path.Substring(slash + 1), true, false);
            go.m_Template = false;
            go.transform.m_Parent = parent.transform;
            parent.transform.m_Children.Add(go.transform);
            return objects[path] = go;
        }

        static void Set(Component c, string name, string value)
        {
            var t = c.GetType();
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public);
            var p = f == null ? t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public) : null;
            var type = f?.FieldType ?? p?.PropertyType ?? throw new Exception(t.Name + " has no " + name);
            object v = Parse(type, value);
            if (f != null) f.SetValue(c, v); else p.SetValue(c, v, null);
        }

        static object Parse(Type type, string s)
        {
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(bool)) return bool.Parse(s);
            if (type == typeof(int)) return int.Parse(s, inv);
            if (type == typeof(float)) return float.Parse(s, inv);
            if (type == typeof(double)) return double.Parse(s, inv);
            var n = Array.ConvertAll(s.Split(','), x => float.Parse(x, inv));
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            throw new Exception("cannot set a " + type.Name);
        }

        // A Component class by name: the engine's first, then every assembly loaded or referenced.
        static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out var t)) return t;
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>();
            queue.Enqueue(typeof(Object).Assembly);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) queue.Enqueue(a);
            while (t == null && queue.Count > 0)
            {
                var a = queue.Dequeue();
                if (!seen.Add(a.FullName)) continue;
                try
                {
                    foreach (var x in a.GetTypes())
                        if ((x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)) { t = x; break; }
                    foreach (var r in a.GetReferencedAssemblies())
                        if (!r.Name.StartsWith("System") && r.Name != "mscorlib" && !seen.Contains(r.FullName))
                            try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
                }
                catch (Exception) { }
            }
            return s_Types[name] = t;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class LayerMask
    {
        internal static Dictionary<int, string> s_Names;

        static Dictionary<int, string> Names
        {
            get
            {
                if (s_Names != null) return s_Names;
                s_Names = new Dictionary<int, string> { [0] = "Default", [1] = "TransparentFX", [2] = "Ignore Raycast", [4] = "Water", [5] = "UI" };
                string file = Path.Combine(Player.ResourcesPath, "..", "ProjectSettings", "TagManager.txt");
                if (File.Exists(file))
                    foreach (var raw in File.ReadAllLines(file))
                    {
                        var line = raw.Trim();
                        int sp = line.IndexOf(' ');
                        if (line.StartsWith("#") || sp < 0) continue;
                        if (int.TryParse(line.Substring(0, sp), out var i)) s_Names[i] = line.Substring(sp + 1).Trim();
                    }
                return s_Names;
            }
        }

        public static int NameToLayer(string layerName)
        {
            foreach (var kv in Names) if (kv.Value == layerName) return kv.Key;
            return -1;
        }
    }
}
