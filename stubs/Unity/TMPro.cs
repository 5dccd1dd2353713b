// Stand-in for the TextMesh Pro package (namespace TMPro); not the real one. Text is kept, not drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Behaviour
    {
        public string text { get; set; } = "";
    }
}
