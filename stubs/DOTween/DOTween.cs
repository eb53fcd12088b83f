// Stands in for the DOTween plug-in: tweens move their value linearly over their duration on the
// engine's frames (UnityEngine.Player.OnFrame) and then call OnComplete. A tween whose target is
// destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal TweenCallback m_OnComplete;
        internal bool m_Killed;
        public void Kill(bool complete = false)
        {
            if (m_Killed) return;
            m_Killed = true;
            if (complete) Finish();
        }
        internal virtual void Finish() { }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object m_Target;
        readonly Func<Vector3> m_Get;
        readonly Action<Vector3> m_Set;
        readonly Vector3 m_End;
        readonly float m_Duration;
        Vector3 m_Start;
        float m_Elapsed = -1;

        internal Tweener(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            m_Target = target; m_Get = get; m_Set = set; m_End = end; m_Duration = duration;
            DOTween.Add(this);
        }

        // false once the tween is over
        internal bool Update()
        {
            if (m_Killed) return false;
            if (!m_Target) { m_Killed = true; return false; }
            if (m_Elapsed < 0) { m_Start = m_Get(); m_Elapsed = 0; }
            m_Elapsed += Time.deltaTime;
            if (m_Elapsed < m_Duration)
            {
                // Moves linearly, where DOTween's default ease is OutQuad, so values part-way
                // through a tween differ from the real plug-in; only the start and end values
                // match.
                m_Set(Vector3.Lerp(m_Start, m_End, m_Elapsed / m_Duration));
                return true;
            }
            Kill(true);
            return false;
        }

        internal override void Finish()
        {
            if (m_Target) m_Set(m_End);
            try { m_OnComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    // The running tweens, moved on each engine frame.
    internal static class DOTween
    {
        static readonly List<Tweener> s_Tweens = new List<Tweener>();
        static bool s_Hooked;

        internal static void Add(Tweener t)
        {
            if (!s_Hooked) { Player.OnFrame += Update; s_Hooked = true; }
            s_Tweens.Add(t);
        }

        static void Update()
        {
            foreach (var t in s_Tweens.ToArray())
                if (!t.Update()) s_Tweens.Remove(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        // Independent of the time scale in DOTween; there is no time scale here.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            new Tweener(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
    }
}
