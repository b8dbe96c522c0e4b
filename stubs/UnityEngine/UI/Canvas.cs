// Stand-in for Unity's Canvas, RectOffset and UnityEngine.UI CanvasScaler/GraphicRaycaster/ScrollRect/GridLayoutGroup/Outline/Shadow: plain stand-in (values held, no layout), written for this headless build.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceCamera }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Only one mode exists here, so a new Canvas starts in ScreenSpaceCamera. In Unity the
        /// default is ScreenSpaceOverlay.
        /// </summary>
        public RenderMode renderMode;
        public Camera worldCamera;
        public float scaleFactor = 1f;
        public int sortingOrder;
    }

    public class RectOffset
    {
        public int left, right;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class ScrollRect : UIBehaviour
    {
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }
}
