// Stands in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and the event system
// (UnityEngine.EventSystems). Pointer events come from the device stand-in (Device.cs).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        // True only while the device stand-in delivers a pointer event to the UI; a tap is off the UI.
        public bool IsPointerOverGameObject() => Player.s_PointerOverUI;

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
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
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

    // The device stand-in's click stops at a Button.
    public class Button : Selectable { }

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
