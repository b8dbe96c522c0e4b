// Stands in for the Loop Scroll Rect asset's LoopVerticalScrollRect (studio-modified; the asset declares itself in
// UnityEngine.UI): working replacement without layout. It makes one cell per item through the caller's instantiate
// callback (the caller parents it), fills each through the caller's setData callback, and reuses its cells on refresh.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class LoopVerticalScrollRect : MonoBehaviour
    {
        public int totalCount;

        readonly List<RectTransform> cells = new List<RectTransform>();
        Func<RectTransform> instantiate;
        Action<GameObject, int> setData;

        public void Init(int count, Func<RectTransform> instantiateCell, Action<GameObject, int> setCellData)
        {
            instantiate = instantiateCell;
            setData = setCellData;
            totalCount = count;
            RefreshScroll();
        }

        public void ChangeTotalCount(int count)
        {
            totalCount = count;
        }

        // Makes or drops cells until there is one per item, then fills each with its index.
        public void RefreshScroll()
        {
            cells.RemoveAll(c => c == null);
            while (cells.Count > totalCount)
            {
                RemoveCell(cells[cells.Count - 1]);
            }
            while (instantiate != null && cells.Count < totalCount)
            {
                cells.Add(instantiate());
            }
            for (int i = 0; i < cells.Count; i++)
            {
                if (setData != null)
                    setData(cells[i].gameObject, i);
            }
        }

        public void ClearCells()
        {
            foreach (RectTransform cell in cells.ToArray())
            {
                if (cell != null)
                    RemoveCell(cell);
            }
            cells.Clear();
        }

        // One item is gone: the given cell leaves and the rest are filled again by index.
        public void DeleteListitem(GameObject obj)
        {
            if (totalCount > 0)
                totalCount--;
            RectTransform cell = obj != null ? cells.Find(c => c != null && c.gameObject == obj) : null;
            if (cell != null)
                RemoveCell(cell);
            RefreshScroll();
        }

        // Every item has a cell (no viewport), so there is nothing to scroll to.
        public void MoveScrollToSpecialIndex(int index, float speed)
        {
        }

        void RemoveCell(RectTransform cell)
        {
            cells.Remove(cell);
            cell.SetParent(null);
            Destroy(cell.gameObject);
        }
    }
}
