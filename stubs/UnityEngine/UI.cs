// Stand-in for the Unity engine, not the engine: the UI components and events that src/ calls.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 inArg0);

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private UnityAction m_Calls;

        public void AddListener(UnityAction inCall)
        {
            m_Calls += inCall;
        }

        public void Invoke()
        {
            m_Calls?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private UnityAction<T0> m_Calls;

        public void AddListener(UnityAction<T0> inCall)
        {
            m_Calls += inCall;
        }

        public void Invoke(T0 inArg0)
        {
            m_Calls?.Invoke(inArg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    /// <summary>
    /// A host flips isOn and invokes onValueChanged, as a click does.
    /// </summary>
    public class Toggle : MonoBehaviour
    {
        public bool isOn;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
    }

    /// <summary>
    /// A host sets text and invokes onEndEdit, as typing and submitting does. There is no focus to
    /// move, so Select and ActivateInputField change nothing.
    /// </summary>
    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

        public void Select()
        {
        }

        public void ActivateInputField()
        {
        }
    }
}
