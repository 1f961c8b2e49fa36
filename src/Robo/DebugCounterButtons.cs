/*
 * Keeps an integer counter driven by minus and plus buttons, writing each new value to a Text
 * display and raising OnChange with it. Awake wires both buttons; the display keeps its scene text
 * until the first click or SetValue.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Robo
{
    public class DebugCounterButtons : MonoBehaviour
    {
        /// <summary>
        /// A concrete subclass so Unity can serialize the int event and show it in the Inspector.
        /// </summary>
        [System.Serializable]
        private class IntEvent : UnityEvent<int> { }

        private int m_Value = 0;
        [SerializeField] private Button m_Minus = null;
        [SerializeField] private Button m_Plus = null;
        [SerializeField] private Text m_Display = null;

        [SerializeField] private IntEvent m_OnChange = null;

        public int value
        {
            get { return m_Value; }
        }

        public UnityEvent<int> OnChange
        {
            get { return m_OnChange; }
        }

        private void Awake()
        {
            m_Minus.onClick.AddListener(() =>
            {
                m_Value--;

                m_Display.text = m_Value.ToString();

                OnChange.Invoke(m_Value);
            });
            m_Plus.onClick.AddListener(() =>
            {
                m_Value++;

                m_Display.text = m_Value.ToString();

                OnChange.Invoke(m_Value);
            });
        }

        /// <summary>
        /// Raises OnChange even when the new value equals the current one.
        /// </summary>
        public void SetValue(int inValue)
        {
            m_Value = inValue;

            m_Display.text = m_Value.ToString();

            OnChange.Invoke(inValue);
        }
    }
}
