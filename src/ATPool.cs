/*
 * Supplies the pool's prefabs from ObjectMgr by name. At Start it requests the prefab of every
 * Object or InGame item in the item table, skips empty names and discards the results.
 */
using System;
using RennoTro;
using Tangent.Game;
using UnityEngine;

public class ATPool : Pool
{
    protected override GameObject GetPrefab(string name)
    {
        return MonoSingleton<ObjectMgr>.instance.GetObject(name);
    }

    private void Preload()
    {
        foreach (ItemInfo info in MonoSingleton<ItemTableMgr>.instance.GetItemTable().Values)
        {
            if ((info.ItemType == ItemTableMgr.ItemInfo_ItemType.Object) || (info.ItemType == ItemTableMgr.ItemInfo_ItemType.InGame))
            {
                if (!string.IsNullOrEmpty(info.PrefabName))
                {
                    this.GetPrefab(info.PrefabName);
                }
            }
        }
    }

    private void Start()
    {
        this.Preload();
    }
}
