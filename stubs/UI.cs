// Stand-in for UnityEngine.UI (Unity UI): the components' values only; nothing is drawn and no
// input is read (a host "clicks" with button.onClick.Invoke()). Not the real engine.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        string value = "";

        public virtual string text { get => value; set => this.value = value ?? ""; }
    }

    public class Image : Graphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }

        // Clamped to 0..1, as Unity does.
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Not copied by Instantiate: every copy gets its own listeners.
        [NonSerialized] ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }
    }

    public class InputField : Selectable
    {
        string value = "";

        public string text { get => value; set => this.value = value ?? ""; }
    }
}
