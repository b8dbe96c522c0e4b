/*
 * Keeps the spawned list-row components together with a parallel list of integer ids stored at
 * matching indices. Add instantiates a prefab under a parent and pairs its component with id -1;
 * SetUID later fills in the id. Remove drops both entries together, which keeps the two lists
 * aligned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RennoTro;

public class ListItemManager<ListItemClass>
{
    List<ListItemClass> m_list = new List<ListItemClass>();
    List<int> UID = new List<int>();

    public int GetItemUid(int index)
    {
        // An out-of-range index returns -1, the same value as an unset id.
        if (index < 0 || this.UID.Count <= index)
        {
            return -1;
        }
        return this.UID[index];
    }

    /// <summary>
    /// Returns the internal list itself, so adding or removing through it bypasses the parallel id
    /// list.
    /// </summary>
    public List<ListItemClass> GetList()
    {
        return m_list;
    }

    public void Add(GameObject parent, string ListItemName)
    {
        GameObject asset2 = RennoTro.BuildUI.Instance.LoadPrefabFromListOrAB(ListItemName, ListItemName,false);
        // The prefab is instantiated at the origin, parented with Radical.SetParent, and reset to
        // unit scale.
        GameObject asset = UnityEngine.Object.Instantiate(asset2, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        Radical.SetParent(asset.transform, parent);
        asset.transform.localScale = new Vector3(1, 1, 1);
        ListItemClass obj = asset.GetComponent<ListItemClass>();
        this.m_list.Add(obj);
        this.UID.Add(-1);
    }

    public void SetUID(int index, int uID)
    {
        if (index != -1)
        {
            this.UID[index] = uID;
        }
        else
        {
            this.UID[index] = -1;
        }
    }

    public void Remove(ListItemClass item)
    {
        // IndexOf finds the first match only, and an item not in the list is ignored.
        int i = this.m_list.IndexOf(item);
        if (i != -1)
        {
            this.m_list.RemoveAt(i);
            this.UID.RemoveAt(i);
        }
    }
}
