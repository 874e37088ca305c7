// Stand-in for Unity's UI Image: a colour and a hit-test threshold, nothing drawn.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
        public float alphaHitTestMinimumThreshold;
    }
}
