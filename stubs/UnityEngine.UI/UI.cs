// Stand-in for Unity's UnityEngine.UI: state-holding widgets whose UnityEvents call their listeners.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private bool m_RichText = true;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public bool supportRichText
        {
            get => m_RichText;
            set => m_RichText = value;
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        /// <summary>
        /// The host's tap does nothing on a Selectable that is not interactable.
        /// </summary>
        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }
    }

    /// <summary>
    /// Each Button, also each clone, starts with its own empty onClick.
    /// </summary>
    public class Button : Selectable
    {
        private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;
        private UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

        public UnityEvent<bool> onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>
        /// Setting a different value raises onValueChanged.
        /// </summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
            }
        }

        [SerializeField] private int m_Value;
        private List<OptionData> m_Options = new List<OptionData>();
        private UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value;
        }

        public UnityEvent<int> onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>
        /// As in Unity: setting the current value, or any value while there are no options, does
        /// nothing; otherwise the value is clamped to the options and onValueChanged raised.
        /// </summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    /// <summary>
    /// The host types into it by setting text and raising onEndEdit.
    /// </summary>
    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        private UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public UnityEvent<string> onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }
    }

    /// <summary>
    /// Holds its scroll state; nothing scrolls on its own.
    /// </summary>
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Vertical = true;
        private float m_VerticalNormalizedPosition = 1f;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public float verticalNormalizedPosition
        {
            get => m_VerticalNormalizedPosition;
            set => m_VerticalNormalizedPosition = value;
        }

        public void StopMovement()
        {
        }
    }
}
