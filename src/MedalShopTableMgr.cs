/*
 * Loads the medal shop table asynchronously into a dictionary keyed by shop id and answers lookups
 * from it. LoadData registers the table with the loader and marks it incomplete. It then parses
 * the downloaded rows as JSON or as lines and flags the table complete in the callback.
 * BeforehandTranslate, the lookups and ClearData all use that dictionary, which stays null until a
 * non-empty table arrives.
 */
using UnityEngine;
using TangentFramework;
using RennoTro;
using static DataGID;
using System.Collections.Generic;

public class MedalShopInfo
{
	public int MedalShopId;
	public int SlotId;
	public int ItemId;
	public int Number;
	public int PriceItemId;
	public int Price;
	public int Price_EventFactor;
	public string Description;

	public int PriceApplyEventFactor
	{
		get
		{
			if(Price_EventFactor == 0)
			{
				return Price;
			}
			
			// The factor is a percentage, and zero means no event factor. For example, price 200
			// with factor 150 gives 300, and integer division drops any fraction.
			return (Price * Price_EventFactor)/100;
		}
	}
}

public class MedalShopTableMgr : MonoSingleton<MedalShopTableMgr>, ILoadData {

	private Dictionary<int, MedalShopInfo> m_medalShopTable;

	public void LoadData()
	{
		LoadDataMgr.instance.AddToILoadDataList(GameDataGID.MedalShop, this);

		// Set to false before the request so anything waiting sees the table as pending until the
		// callback sets it to true.
		LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.MedalShop.ToString()] = false;

		WWWData.RequestReadFromGoogleDrive((int)GameDataGID.MedalShop, delegate(WWWData docs) {

			MedalShopInfo[] infoArr = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<MedalShopInfo[]>(docs.dataString) : Utils.GetInstance_Docs<MedalShopInfo[]>(docs.Lines);

			// An empty table leaves any earlier dictionary unchanged, and rows with duplicate ids
			// keep the last one.
			if(infoArr.Length > 0)
			{
				m_medalShopTable = new Dictionary<int, MedalShopInfo>();

				foreach(MedalShopInfo info in infoArr)
				{
					m_medalShopTable[info.MedalShopId] = info;
				}
			}

			if(LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(GameDataGID.MedalShop.ToString()))
			{
				LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.MedalShop.ToString()] = true;
			}
		});
	}

	public void BeforehandTranslate()
	{
		foreach(MedalShopInfo medalshop in m_medalShopTable.Values)
		{
			string translateStr = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.MedalShopDescription, medalshop.MedalShopId, 0);
			
			if(translateStr != string.Empty)
			{
				medalshop.Description = translateStr;
			}
		}		
	}

	public void SetInCludeData()
	{

	}

	public void SetGameEvent(CustomNetwork.GameEventInfo info)
	{

	}

	public MedalShopInfo GetMedalShopInfo(int medalshopId)
	{
        if (!m_medalShopTable.ContainsKey(medalshopId))
        {
            return null;
        }

		return m_medalShopTable[medalshopId];
	}

    public Dictionary<int,MedalShopInfo> GetDataForUnitTesting()
    {
        return m_medalShopTable;
    }

    public void ClearData()
    {
        m_medalShopTable.Clear();
    }
}
