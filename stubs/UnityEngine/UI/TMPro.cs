// Stands in for TMPro (TextMeshPro): text components hold their values; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
