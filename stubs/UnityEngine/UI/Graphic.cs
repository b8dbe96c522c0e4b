// Stand-in for Unity's UnityEngine.UI.Graphic/MaskableGraphic/Text/Image: plain stand-in (values held, nothing drawn), written for this headless build.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        // No tween: the alpha is set at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public int resizeTextMaxSize = 40;
        // Rough width of the widest line: wide (CJK) characters a full em, others half.
        public float preferredWidth
        {
            get
            {
                float w = 0, max = 0;
                foreach (char c in text ?? "") { w = c == '\n' ? 0 : w + (c >= 0x1100 ? fontSize : fontSize * 0.5f); max = Mathf.Max(max, w); }
                return max;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        float fill = 1f;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }
}
