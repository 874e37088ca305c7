// Stand-in for TextMeshPro's text component: it holds the text, nothing is rendered.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }
}
