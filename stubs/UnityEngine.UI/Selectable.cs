// Stand-in for Unity's UnityEngine.UI controls: Selectable, Button, Slider, InputField, ScrollRect.
// They keep their values; the host presses Buttons (Press) for the typed `click` command.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;

        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Why a press would be refused, or null: as Unity, only an active, interactable button reacts.
        public string PressRefusal()
        {
            if (!gameObject.activeInHierarchy) return "inactive";
            if (!enabled) return "disabled";
            if (!interactable) return "not interactable";
            return null;
        }

        public void Press() { onClick.Invoke(); }
    }

    public class Slider : Selectable
    {
        private float min = 0f, max = 1f, val = 0f;

        public float minValue { get { return min; } set { min = value; val = Mathf.Clamp(val, min, max); } }
        public float maxValue { get { return max; } set { max = value; val = Mathf.Clamp(val, min, max); } }
        public float value { get { return val; } set { val = Mathf.Clamp(value, min, max); } }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class ScrollRect : UIBehaviour
    {
        public bool vertical = true;
    }
}
