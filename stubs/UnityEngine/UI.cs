// Stand-in for Unity's events (UnityEngine.Events) and UI controls (UnityEngine.UI). Setting a
// Dropdown's value or a Toggle's isOn fires onValueChanged only when the value changes; setting an
// InputField's text fires nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void RemoveAllListeners() => listeners = null;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T>
    {
        Action<T> listeners;
        public void AddListener(Action<T> call) => listeners += call;
        public void Invoke(T arg) => listeners?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Component
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set { if (on != value) { on = value; onValueChanged.Invoke(value); } }
        }
    }

    public class InputField : Component
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class Dropdown : Component
    {
        int index;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public int value
        {
            get => index;
            // Unity's Dropdown clamps the value to the option range; this one keeps any index.
            set { if (index != value) { index = value; onValueChanged.Invoke(value); } }
        }

        public void AddOptions(List<OptionData> newOptions) => options.AddRange(newOptions);
    }
}
