/*
 * Maps DynamicScroll onto the horizontal axis. It reads the x component, builds offsets along
 * negative x and returns -1 as its direction sign, while item size and spacing are reported as 0.
 */
using UnityEngine;
using RennoTro;

public class DynamicHorizontalScroll : DynamicScroll
{
    protected override float GetItemSize()
    {
        return 0;
    }

    protected override float GetItemPlusSpacingSize()
    {
        return 0;
    }

    protected override float GetDimension(Vector2 vector)
    {
        return vector.x;
    }

    protected override Vector2 GetVector(float value)
    {
        return new Vector2(-value, 0);
    }

    protected override float GetPos(RectTransform item)
    {
        // Both local x values are negated, so an item whose localPosition.x is -300 inside content
        // at localPosition.x 100 gives 300 - 100 = 200.
        return -item.localPosition.x - content.localPosition.x;
    }

    protected override int OneOrMinusOne()
    {
        return -1;
    }
}
