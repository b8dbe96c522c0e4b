// Stands in for the TextFx asset's TextFxUGUI: plain stand-in. It is a Text that holds the text and color set on it;
// animations are recorded, nothing is drawn.
using UnityEngine.UI;

namespace TextFx
{
    public class TextFxUGUI : Text
    {
        readonly TextFxAnimationManager animationManager = new TextFxAnimationManager();

        public TextFxAnimationManager AnimationManager
        {
            get { return animationManager; }
        }

        public void SetText(string value)
        {
            text = value;
        }
    }

    public class TextFxAnimationManager
    {
        public void PlayAnimation(float delay, int animationIndex)
        {
        }
    }
}
