// Stand-in for Unity UI (uGUI): ScrollRect. It keeps its normalized positions (mirrored on its scrollbars);
// content is not laid out or moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Content is never moved, and OnScroll ignores wheel input, whereas Unity's ScrollRect scrolls
    /// the content.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] Vector2 m_NormalizedPosition;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            // Each axis is set separately, so changing both fires onValueChanged twice, the first
            // time with the new x and the old y. Unity reports the change once per frame, from
            // LateUpdate.
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set
            {
                if (m_NormalizedPosition.x == value) return;
                m_NormalizedPosition.x = value;
                if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = value;
                m_OnValueChanged.Invoke(m_NormalizedPosition);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set
            {
                if (m_NormalizedPosition.y == value) return;
                m_NormalizedPosition.y = value;
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = value;
                m_OnValueChanged.Invoke(m_NormalizedPosition);
            }
        }

        public virtual void OnScroll(PointerEventData data) { }
    }
}
