// Stands in for the Unity player: the frame loop (Start, Update, coroutines, Invoke, LateUpdate,
// triggers, end of frame, deferred Destroy), scenes, Time, Application, Debug and PlayerPrefs.
// Player is the host's entry point; the device stand-in (commands on standard input) is in Device.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class Player
    {
        const double FrameTime = 1.0 / 30;

        // Called once a frame after the engine's own work (DOTween's tweens hang on it).
        public static event Action OnFrame;

        internal static List<GameObject> s_Roots = new List<GameObject>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static List<Object> s_DestroyQueue = new List<Object>();
        static List<KeyValuePair<Object, float>> s_TimedDestroys = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        internal static string s_PendingScene;
        internal static float s_Time, s_DeltaTime;
        internal static int s_Frame;
        internal static volatile bool s_Quit;
        static bool s_InEndOfFrame;
        static int s_ErrorCount;
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static float Now => (float)s_Clock.Elapsed.TotalSeconds;

        // Settings from the environment (see the README).
        internal static readonly string ResourcesPath = Environment.GetEnvironmentVariable("EATGAME_RESOURCES")
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        internal static readonly string PrefsPath = Environment.GetEnvironmentVariable("EATGAME_PREFS")
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlayerPrefs.txt");
        internal static readonly int Seed = int.TryParse(Environment.GetEnvironmentVariable("EATGAME_SEED"), out var seed) ? seed : Environment.TickCount;
        public static int ErrorCount => s_ErrorCount;

        public static void RegisterScene(string name, Action build) => s_Scenes[name] = build;

        // Destroys the roots not kept by DontDestroyOnLoad, then runs the scene's builder.
        public static void LoadScene(string name)
        {
            if (!s_Scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var root in s_Roots.ToArray()) if (!root.m_KeepOnLoad) DestroyNow(root);
            ProcessDestroys();
            try { build(); } catch (Exception e) { Debug.LogException(e); }
        }

        // One frame, at once.
        public static void Step()
        {
            float now = Now;
            // deltaTime is not capped here. Unity clamps it to Time.maximumDeltaTime.
            s_DeltaTime = now - s_Time;
            s_Time = now;
            s_Frame++;
            Input.BeginFrame();
            if (s_PendingScene != null) LoadPending();
            foreach (var d in s_TimedDestroys.ToArray())
                if (d.Value <= s_Time) { s_TimedDestroys.Remove(d); Destroy(d.Key, 0); }
            ProcessDestroys();

            foreach (var mb in Behaviours())
                if (!mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
                }
            // This loop never sends FixedUpdate.
            SendAll("Update");
            RunCoroutines(false);
            RunInvokes();
            RunLoads();
            SendAll("LateUpdate");
            // Trigger messages come after LateUpdate in this stub. Unity sends them in its physics
            // step, which runs before Update.
            Physics.Step();
            RunCoroutines(true);
            try { OnFrame?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            ProcessDestroys();
            if (s_PendingScene != null) LoadPending();
            Input.EndFrame();
        }

        // Frames at 30 per second in real time.
        public static void RunFor(float seconds)
        {
            double end = Now + seconds, next = Now;
            while (Now < end)
            {
                Step();
                next += FrameTime;
                Pace(ref next);
            }
        }

        static void Pace(ref double next)
        {
            double wait = next - Now;
            if (wait > 0) Thread.Sleep((int)(wait * 1000));
            else if (wait < -FrameTime) next = Now;
        }

        // The player loop: frames at 30 fps, device commands from input between frames.
        public static void Run(TextReader input)
        {
            var queue = new System.Collections.Concurrent.ConcurrentQueue<string>();
            bool eof = false;
            var reader = new Thread(() =>
            {
                try { string l; while ((l = input.ReadLine()) != null) queue.Enqueue(l); } catch (Exception) { }
                Volatile.Write(ref eof, true);
            }) { IsBackground = true };
            reader.Start();
            s_Quit = false;
            s_InRun = true;
            s_WaitUntil = 0;
            double next = Now;
            while (!s_Quit)
            {
                Step();
                if (Now >= s_WaitUntil)
                {
                    if (queue.TryDequeue(out var line)) { if (!Command(line)) break; }
                    else if (Volatile.Read(ref eof) && queue.IsEmpty) break;
                }
                next += FrameTime;
                Pace(ref next);
            }
            s_InRun = false;
            foreach (var mb in Behaviours()) Send(mb, "OnApplicationQuit");
            // On quit the player destroys every object, so OnDisable and OnDestroy run.
            foreach (var root in s_Roots.ToArray()) DestroyNow(root);
            PlayerPrefs.Save();
        }

        // Destroys everything and clears all engine state, for test isolation.
        public static void Reset()
        {
            foreach (var root in s_Roots.ToArray()) DestroyTree(root);
            s_Roots.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Loads.Clear();
            s_Scenes.Clear();
            s_PendingScene = null;
            s_Quit = false;
            s_WaitUntil = 0;
            Input.Clear();
            Resources.Clear();
            LayerMask.s_Names = null;
            PlayerPrefs.s_Values = null;
            Physics.s_Pairs.Clear();
            EventSystems.EventSystem.current = null;
            s_ErrorCount = 0;
        }

        static void LoadPending()
        {
            var name = s_PendingScene;
            s_PendingScene = null;
            LoadScene(name);
        }

        // ---- messages ----

        internal static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var root in s_Roots.ToArray()) Walk(root, list);
            return list;
        }
        static void Walk(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_Components) if (c is MonoBehaviour mb && mb.m_Enabled) list.Add(mb);
            foreach (var ch in go.m_Transform.m_Children) Walk(ch.gameObject, list);
        }

        internal static List<Component> FindComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var mb in AllActive())
                foreach (var c in mb.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list;
        }
        internal static IEnumerable<GameObject> AllActive()
        {
            var stack = new Stack<Transform>();
            for (int i = s_Roots.Count - 1; i >= 0; i--) stack.Push(s_Roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!t.gameObject.activeInHierarchy) continue;
                yield return t.gameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }

        static void SendAll(string message)
        {
            foreach (var mb in Behaviours())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Send(mb, message);
        }

        // Calls a message by name (public or private, also declared on a base class) and logs what it throws.
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            var m = FindMethod(mb.GetType(), message, args.Length);
            if (m == null) return null;
            int n = m.GetParameters().Length;
            try { return m.Invoke(mb, n == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // The most derived one taking argc parameters, or none.
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            string key = type.FullName + ":" + name + ":" + argc;
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = mi.GetParameters().Length;
                    if (mi.Name == name && !mi.IsGenericMethod && (n == argc || n == 0)) { m = mi; if (n == argc) break; }
                }
            return s_Methods[key] = m;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Send(mb, "Awake");
            if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        // Awake (first time) or OnEnable for the behaviours that just became active.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy)
                {
                    if (!mb.m_Awoken) Awake(mb);
                    else if (mb.m_Enabled) Send(mb, "OnEnable");
                }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.gameObject.m_Active && ch.gameObject.activeInHierarchy) Activate(ch.gameObject);
        }

        // OnDisable and stopped coroutines for the behaviours that just became inactive.
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken)
                {
                    if (mb.m_Enabled) Send(mb, "OnDisable");
                    StopCoroutines(mb);
                }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.gameObject.m_Active) Deactivate(ch.gameObject);
        }

        // ---- Destroy: deferred to the end of the frame ----

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (t > 0) s_TimedDestroys.Add(new KeyValuePair<Object, float>(obj, s_Time + t));
            else if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; s_DestroyQueue.Count > 0 && guard < 100; guard++)
            {
                var list = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                var t = go.m_Transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                else s_Roots.Remove(go);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb && mb.m_Awoken)
                {
                    if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                    StopCoroutines(mb);
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else o.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
            foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.gameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            // As in Unity, a coroutine that ends within its first step gives null.
            return c.m_Done ? null : c;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in s_Coroutines) if (c.m_Owner == (object)mb) c.m_Done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; break; }
                if (c.m_Done) break;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_EndOfFrame = y is WaitForEndOfFrame;
                c.m_ResumeFrame = c.m_EndOfFrame && !s_InEndOfFrame ? s_Frame : s_Frame + 1;
                c.m_ResumeTime = y is WaitForSeconds w ? s_Time + w.m_Seconds : 0;
                c.m_WaitFor = y is Coroutine || y is AsyncOperation ? y : null;
                break;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            s_InEndOfFrame = endOfFrame;
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_EndOfFrame != endOfFrame || s_Frame < c.m_ResumeFrame || s_Time < c.m_ResumeTime) continue;
                if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
                if (c.m_WaitFor is Coroutine w && !w.m_Done) continue;
                if (c.m_WaitFor is AsyncOperation op && !op.isDone) continue;
                Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_InEndOfFrame = false;
        }

        // ---- Invoke / InvokeRepeating ----

        internal class InvokeEntry
        {
            public MonoBehaviour m_Owner;
            public string m_Method;
            public float m_Time, m_Rate;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) =>
            s_Invokes.Add(new InvokeEntry { m_Owner = owner, m_Method = method, m_Time = s_Time + time, m_Rate = rate });

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || s_Time < e.m_Time) continue;
                if (e.m_Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.m_Rate < 0) s_Invokes.Remove(e);
                else e.m_Time = Math.Max(e.m_Time + e.m_Rate, e.m_Rate > 0 ? e.m_Time : s_Time + 0.001f);
                var m = FindMethod(e.m_Owner.GetType(), e.m_Method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.m_Owner.GetType().Name + "." + e.m_Method + " couldn't be called.");
                else Send(e.m_Owner, e.m_Method);
            }
        }

        static void RunLoads()
        {
            foreach (var op in s_Loads.ToArray())
            {
                // Progress grows by a fixed 0.3 a frame (0.3, 0.6, then 0.9 after the Min), so a
                // load that is allowed to activate finishes on its fourth frame. In Unity,
                // progress follows the real loading.
                if (op.m_Progress < 0.9f) op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
                else if (op.allowSceneActivation)
                {
                    s_Loads.Remove(op);
                    LoadScene(op.m_Scene);
                    op.m_Progress = 1f;
                    op.m_Done = true;
                }
            }
        }

        // ---- Debug output: one line per call ----

        internal static void Print(string level, object message)
        {
            if (level == "Error") Interlocked.Increment(ref s_ErrorCount);
            string s = (message == null ? "Null" : message.ToString()).Replace("\r\n", " | ").Replace("\n", " | ");
            Console.Out.WriteLine("[" + level + "] " + s);
        }
    }

    public static class Time
    {
        public static float time => Player.s_Time;
        public static float deltaTime => Player.s_DeltaTime;
        public static float realtimeSinceStartup => Player.Now;
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        internal float m_Progress;
        internal bool m_Done;
        public bool allowSceneActivation { get; set; } = true;
        public float progress => m_Progress;
        public bool isDone => m_Done;
    }

    public static class Application
    {
        public static void LoadLevel(string name) { Player.s_PendingScene = name; }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation { m_Scene = name };
            Player.s_Loads.Add(op);
            return op;
        }
        public static void Quit() { Player.s_Quit = true; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Player.Print("Log", message);
        public static void LogWarning(object message) => Player.Print("Warning", message);
        public static void LogError(object message) => Player.Print("Error", message);
        public static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // Only the first stack line is printed, joined to the message on one line. Unity logs
            // the full stack trace.
            var stack = (e.StackTrace ?? "").Trim().Split('\n')[0].Trim();
            LogError(e.GetType().Name + ": " + e.Message + (stack.Length > 0 ? " | " + stack : ""));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here. Unity reports the actual window or display size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    // Key/value pairs in a text file (Player.PrefsPath), one "key<TAB>value" a line, written on Save and on quit.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_Values;
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(Player.PrefsPath))
                    foreach (var line in File.ReadAllLines(Player.PrefsPath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return s_Values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Values) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
            try { File.WriteAllLines(Player.PrefsPath, lines); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }
}
