// Stand-in for Unity UI (uGUI): InputField, holding its text (onValueChanged fired when it changes).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// No typing or caret is handled; text changes only through the setter.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? "";
                if (m_Text == newText) return;
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
