using UnityEngine;

/// <summary>
/// Vertical sibling of DynamicHorizontalScroll: items run down along negative y, and content moves
/// up (positive y) as the list scrolls.
/// </summary>
public class DynamicVerticalScroll : DynamicScroll
{
    public float itemSize;
    public float spacing;

    protected override float GetItemSize()
    {
        return itemSize;
    }

    protected override float GetItemPlusSpacingSize()
    {
        return itemSize + spacing;
    }

    protected override float GetDimension(Vector2 vector)
    {
        return vector.y;
    }

    protected override Vector2 GetVector(float value)
    {
        return new Vector2(0, -value);
    }

    protected override float GetPos(RectTransform item)
    {
        return -item.localPosition.y - content.localPosition.y;
    }

    protected override int OneOrMinusOne()
    {
        return -1;
    }
}
