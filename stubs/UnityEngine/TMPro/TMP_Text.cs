// Stand-in for TextMeshPro's TMP_Text: a UI text element with a text and a colour.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
