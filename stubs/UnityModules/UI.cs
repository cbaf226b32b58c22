// Stand-in for the engine's UI components (UnityEngine.UI: Graphic, Image, Button, layout), written from this project's callers.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI graphic: keeps its colour; draws nothing.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        /// <summary>Part of the image shown, kept in 0..1.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    /// <summary>Base of the interactive controls: the interactable flag.</summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        protected bool CanBeUsed() => isActiveAndEnabled && m_Interactable;
    }

    /// <summary>Raises onClick when clicked or submitted while active and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public void OnPointerClick(PointerEventData eventData) => Press();

        public void OnSubmit(BaseEventData eventData) => Press();

        private void Press()
        {
            if (CanBeUsed())
            {
                m_OnClick.Invoke();
            }
        }
    }

    /// <summary>The height asked for by a layout element; -1 means not set.</summary>
    public class LayoutElement : MonoBehaviour
    {
        [SerializeField] private float m_PreferredHeight = -1f;

        public float preferredHeight
        {
            get => m_PreferredHeight;
            set => m_PreferredHeight = value;
        }
    }

    /// <summary>Lays out its children in a column: keeps its padding; arranges nothing.</summary>
    public class VerticalLayoutGroup : MonoBehaviour
    {
        [SerializeField] private RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }
    }
}
