// Stands in for Unity's rendering, animation and audio types. Nothing is drawn or played: these are
// plain value holders with the members the game calls. Camera maps screen and world orthographically.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Plays nothing in this stub; Unity spawns a temporary AudioSource at the position and
        /// plays the clip there.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class Shader : Object
    {
        // A placeholder for any name.
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            shader = source.shader; mainTexture = source.mainTexture; name = source.name;
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales); m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
        }
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>(), m_Offsets = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        /// <summary>
        /// Both setters drop the value in this stub, whereas Unity stores it on the material.
        /// </summary>
        public void SetColor(string name, Color value) { }
        public void SetFloat(string name, float value) { }
        public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out var v) ? v : new Vector2(1, 1);
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public bool SetPass(int pass) => true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_Shared, m_Instance;
        public Material sharedMaterial
        {
            get => m_Shared ?? (m_Shared = new Material(Shader.Find("Standard")) { name = "Default-Material" });
            set { m_Shared = value; m_Instance = null; }
        }
        // The first access makes a copy for this renderer, named "... (Instance)".
        public Material material =>
            m_Instance ?? (m_Instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" });
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystem : Component { }

    public static class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // The active, enabled Camera on an object named "Main Camera".
        public static Camera main
        {
            get
            {
                // Unity picks the first enabled camera tagged MainCamera; this stub matches by
                // object name instead.
                foreach (var go in Player.AllActive())
                    if (go.name == "Main Camera")
                    {
                        var c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }
    }

    // ---- animation ----

    public class AnimationClip : Object
    {
        public float length => 0f;
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Always empty in this stub; Unity lists the clips the controller uses.
        /// </summary>
        public AnimationClip[] animationClips => new AnimationClip[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        /// <summary>
        /// Assignments are ignored in this stub; Unity swaps in the given clip for the named one.
        /// </summary>
        public AnimationClip this[string name] { set { } }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public bool IsName(string name) => m_Name == name;
        public float length => 0f;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        public AnimationClip clip => m_Clip;
    }

    // Remembers the state played and its speed; clips have no length.
    public class Animator : Behaviour
    {
        string m_State;
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { m_State = stateName; }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { m_State = stateName; }
        /// <summary>
        /// Does nothing in this stub; Unity advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
        public void SetFloat(string name, float value) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_State };
        // States switch at once here, so there is never a transition or a next state.
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            m_State == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { m_Clip = new AnimationClip { name = m_State } } };
    }

    // Named by MyLuaGenConfig's lists only.
    public struct Keyframe { }
    public class AnimationCurve { }
    public enum RuntimePlatform { }
    public class WWW { }
}
