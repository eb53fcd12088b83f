// Stands in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and the event system
// (UnityEngine.EventSystems). Pointer events come from the device stand-in (Device.cs).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke() { foreach (var c in m_Calls.ToArray()) c(); }
    }

}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        // True only while the device stand-in delivers a pointer event to the UI; a tap is off the UI.
        public bool IsPointerOverGameObject() => Player.s_PointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => Player.s_PointerOverUI;

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        Sprite m_Override;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => m_Override != null ? m_Override : sprite; set => m_Override = value; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : UIBehaviour { }

    // Clicked by the device stand-in ("click PATH"), which invokes onClick.
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : UIBehaviour { }

    public class Toggle : Selectable
    {
        public ToggleGroup group { get; set; }
        bool m_IsOn = true;

        // Turning one on turns the others of its group off (a group on the parent counts too).
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                var g = group != null ? group : transform.parent != null ? transform.parent.GetComponent<ToggleGroup>() : null;
                if (value && g != null)
                    foreach (var t in g.GetComponentsInChildren<Toggle>(true))
                        if (t != this && (t.group == g || t.transform.parent == g.transform)) t.isOn = false;
            }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
