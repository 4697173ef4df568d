// Stand-in for TMPro (TextMesh Pro): text components' values only. Not the real package.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        string value = "";

        public virtual string text { get => value; set => this.value = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        string value = "";

        public string text { get => value; set => this.value = value ?? ""; }
    }
}
