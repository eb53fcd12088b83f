// Stands in for the device (touch screen, joystick, screen): Input, and the commands the player
// loop reads from standard input:
//   click PATH | down PATH | up PATH   pointer click / down / up on the object at PATH (to the first
//                                      object up its parents that handles it, or to a Button on click)
//   type PATH TEXT                     InputField.text = TEXT
//   toggle PATH                        Toggle.isOn = true
//   axis X Y                           what Input.GetAxis("Horizontal"/"Vertical") returns
//   tap                                Input.GetMouseButtonDown(0) for one frame, off the UI
//   wait SECONDS                       run frames before the next command
//   show                               print every active Text (and InputField) with its path
//   quit
// PATH is "/Root/Child/..." or a name or relative path found anywhere (GameObject.Find).
using System;
using System.Globalization;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Player
    {
        static bool s_InRun;
        static double s_WaitUntil;
        internal static bool s_PointerOverUI;

        // Executes one device command; false on quit.
        public static bool Command(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int sp = line.IndexOf(' ');
            string verb = sp < 0 ? line : line.Substring(0, sp);
            string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "click": case "down": case "up": Pointer(verb, arg); break;
                    case "type": TypeText(arg); break;
                    case "toggle":
                        var toggle = Target(arg)?.GetComponent<Toggle>();
                        if (toggle != null) toggle.isOn = true;
                        else Debug.LogWarning("device: no Toggle at " + arg);
                        break;
                    case "axis":
                        var xy = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        Input.s_AxisX = float.Parse(xy[0], CultureInfo.InvariantCulture);
                        Input.s_AxisY = float.Parse(xy[1], CultureInfo.InvariantCulture);
                        break;
                    case "tap": Input.s_TapPending = true; break;
                    case "wait":
                        float s = float.Parse(arg, CultureInfo.InvariantCulture);
                        if (s_InRun) s_WaitUntil = Now + s; else RunFor(s);
                        break;
                    case "show": Show(); break;
                    case "quit": s_Quit = true; return false;
                    default: Debug.LogWarning("device: unknown command: " + line); break;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        static GameObject Target(string path)
        {
            var go = GameObject.Find(path);
            if (go == null) Debug.LogWarning("device: no active object " + path);
            return go;
        }

        static void Pointer(string kind, string path)
        {
            var go = Target(path);
            if (go == null) return;
            var data = new PointerEventData(EventSystem.current);
            for (var t = go.transform; t != null; t = t.parent)
            {
                var button = kind == "click" ? t.GetComponent<Button>() : null;
                if (button != null && !button.isActiveAndEnabled) button = null;
                var handlers = t.GetComponents<IEventSystemHandler>();
                bool any = button != null;
                foreach (var h in handlers)
                    any |= Handles(h, kind);
                if (!any) continue;
                s_PointerOverUI = true;
                try
                {
                    foreach (var h in handlers)
                    {
                        if (!Handles(h, kind) || (h is Behaviour b && !b.isActiveAndEnabled)) continue;
                        try
                        {
                            if (kind == "click") ((IPointerClickHandler)h).OnPointerClick(data);
                            else if (kind == "down") ((IPointerDownHandler)h).OnPointerDown(data);
                            else ((IPointerUpHandler)h).OnPointerUp(data);
                        }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                }
                finally { s_PointerOverUI = false; }
                return;
            }
        }

        static bool Handles(IEventSystemHandler h, string kind) =>
            kind == "click" ? h is IPointerClickHandler : kind == "down" ? h is IPointerDownHandler : h is IPointerUpHandler;

        // The path may hold spaces: the first split whose left part names an InputField wins.
        static void TypeText(string arg)
        {
            for (int i = arg.IndexOf(' '); ; i = arg.IndexOf(' ', i + 1))
            {
                string path = i < 0 ? arg : arg.Substring(0, i);
                var field = GameObject.Find(path)?.GetComponent<InputField>();
                if (field != null) { field.text = i < 0 ? "" : arg.Substring(i + 1); return; }
                if (i < 0) break;
            }
            Debug.LogWarning("device: no InputField in " + arg);
        }

        static void Show()
        {
            foreach (var go in AllActive())
                foreach (var c in go.m_Components)
                {
                    string text = c is Text t && t.enabled ? t.text : c is InputField f && f.enabled ? f.text : null;
                    if (text != null) Console.Out.WriteLine("[show] " + PathOf(go.transform) + " = " + text.Replace("\n", "\\n"));
                }
        }

        internal static string PathOf(Transform t) => (t.parent != null ? PathOf(t.parent) : "") + "/" + t.name;
    }

    public static class Input
    {
        internal static float s_AxisX, s_AxisY;
        internal static bool s_TapPending, s_MouseDown;

        public static float GetAxis(string axisName) => axisName == "Horizontal" ? s_AxisX : axisName == "Vertical" ? s_AxisY : 0f;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_MouseDown;
        public static bool GetMouseButton(int button) => button == 0 && s_MouseDown;

        internal static void BeginFrame() { s_MouseDown = s_TapPending; s_TapPending = false; }
        internal static void EndFrame() { s_MouseDown = false; }
        internal static void Clear() { s_AxisX = s_AxisY = 0; s_TapPending = s_MouseDown = false; }
    }
}
