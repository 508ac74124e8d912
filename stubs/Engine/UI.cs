// Stand-in for UnityEngine.Events and UnityEngine.UI: the controls hold their values and raise
// their events; a press from the host (Host.Press) clicks a Button or flips a Toggle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners run in order; one that throws is logged and the others still run.</summary>
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) Host.Guard(() => { l(); return null; });
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray()) Host.Guard(() => { l(arg0); return null; });
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour, ICloneHook
    {
        public bool interactable = true;
        internal virtual bool Press() { return false; }
        void ICloneHook.OnCloned() { Renew(); }
        internal virtual void Renew() { }
        protected bool Usable { get { return interactable && isActiveAndEnabled; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        internal override void Renew() { onClick = new ButtonClickedEvent(); }
        internal override bool Press()
        {
            if (!Usable) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
        internal override void Renew() { onValueChanged = new ToggleEvent(); }
        internal override bool Press()
        {
            if (!Usable) return false;
            isOn = !isOn;
            return true;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber, DecimalNumber }
        public class SubmitEvent : UnityEvent<string> { }
        public ContentType contentType;
        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        internal override void Renew() { onEndEdit = new SubmitEvent(); }

        /// <summary>Typing a text and ending the edit.</summary>
        public bool Type(string input)
        {
            if (!Usable) return false;
            text = input;
            onEndEdit.Invoke(text);
            return true;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int selected;
        public int value
        {
            get { return selected; }
            // Unlike Unity's Dropdown, which clamps a new value to the option range before
            // comparing, this setter stores any integer as given, so only Pick rejects an index
            // outside the options.
            set { if (selected == value) return; selected = value; onValueChanged.Invoke(value); }
        }
        public void AddOptions(List<string> texts) { options.AddRange(texts.Select(t => new OptionData(t))); }
        internal override void Renew() { onValueChanged = new DropdownEvent(); options = new List<OptionData>(options); }

        /// <summary>Picks an entry as a touch on the open list would.</summary>
        public bool Pick(int index)
        {
            if (!Usable || index < 0 || index >= options.Count) return false;
            value = index;
            return true;
        }
    }
}
