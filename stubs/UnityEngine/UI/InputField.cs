// Stand-in for Unity's UnityEngine.UI.InputField/Dropdown: working replacement (values held, events raised), written for this headless build.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum CharacterValidation { Integer }
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        public readonly SubmitEvent onEndEdit = new SubmitEvent();
        public readonly OnChangeEvent onValueChanged = new OnChangeEvent();
        public CharacterValidation characterValidation;
        string t = "";
        public string text
        {
            get { return t; }
            // Unlike Unity, characterValidation is never applied: text is stored unfiltered, and
            // the first child Text shows it rather than an assigned textComponent.
            set
            {
                string n = value ?? "";
                if (n == t) return;
                t = n;
                Text shown = GetComponentInChildren<Text>();
                if (shown != null) shown.text = t;
                onValueChanged.Invoke(t);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public readonly DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
    }
}
