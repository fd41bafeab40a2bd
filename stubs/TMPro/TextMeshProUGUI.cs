// Stand-in for TextMeshPro's UI text: a graphic that holds its text. Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;

        public string text
        {
            get => m_text;
            set => m_text = value;
        }
    }
}
