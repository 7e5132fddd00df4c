// Stand-in for TextMesh Pro's TextMeshProUGUI (TMPro): a UI Graphic holding its text (colour from Graphic).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }
}
