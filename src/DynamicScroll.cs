using System;
using UnityEngine;

/// <summary>
/// Pooled scroll list: keeps only as many items as the view shows (all MaxItemNumber when no size
/// is known) under content, and when content scrolls past a whole item it moves the pool and asks
/// setItemData for the indexes now in view. Subclasses give the axis.
/// </summary>
public abstract class DynamicScroll : MonoBehaviour
{
    public RectTransform content;
    public int MaxItemNumber;
    public bool IsInit;

    Func<RectTransform> instantiateItem;
    Action<GameObject, int> setItemData;
    int firstIndex;

    protected abstract float GetItemSize();
    protected abstract float GetItemPlusSpacingSize();
    protected abstract float GetDimension(Vector2 vector);
    protected abstract Vector2 GetVector(float value);
    protected abstract float GetPos(RectTransform item);
    protected abstract int OneOrMinusOne();

    /// <summary>
    /// The caller may already have placed the first item (index 0) under the holder; new items get
    /// the next indexes, and content becomes the holder of the first new item when not set.
    /// </summary>
    public void Init(Func<RectTransform> _instantiateItem, Action<GameObject, int> _setItemData)
    {
        instantiateItem = _instantiateItem;
        setItemData = _setItemData;
        firstIndex = 0;

        float step = GetItemPlusSpacingSize();
        RectTransform view_rt = transform as RectTransform;
        float view = view_rt != null ? GetDimension(view_rt.sizeDelta) : 0;
        int need = (step > 0 && view > 0) ? Mathf.Min(MaxItemNumber, Mathf.CeilToInt(view / step) + 1) : MaxItemNumber;

        for (int n = content != null ? content.childCount : 1; n < need; n++)
        {
            RectTransform item = instantiateItem();
            if (content == null)
                content = item.parent as RectTransform;
            setItemData(item.gameObject, n);
        }
        if (content != null)
            Place();
        IsInit = true;
    }

    public void AllClear()
    {
        IsInit = false;
        firstIndex = 0;
        instantiateItem = null;
        setItemData = null;
        if (content != null)
            content.anchoredPosition = Vector2.zero;
    }

    void Place()
    {
        for (int i = 0; i < content.childCount; i++)
        {
            RectTransform item = content.GetChild(i) as RectTransform;
            if (item != null)
                item.anchoredPosition = GetVector((firstIndex + i) * GetItemPlusSpacingSize());
        }
    }

    void LateUpdate()
    {
        float step = GetItemPlusSpacingSize();
        if (!IsInit || content == null || step <= 0)
            return;

        // Items run along the sign OneOrMinusOne gives, so content moves the other way as the list
        // scrolls; this is that distance in whole items.
        int first = Mathf.FloorToInt(-OneOrMinusOne() * GetDimension(content.anchoredPosition) / step);
        first = Mathf.Clamp(first, 0, Mathf.Max(0, MaxItemNumber - content.childCount));
        if (first == firstIndex)
            return;

        firstIndex = first;
        Place();
        for (int i = 0; i < content.childCount; i++)
            setItemData(content.GetChild(i).gameObject, firstIndex + i);
    }
}
