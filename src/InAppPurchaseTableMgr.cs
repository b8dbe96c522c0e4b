/*
 * Loads the in-app purchase sheet, keeps only the rows for this build's bundle identifier and
 * serves them by id, store product id or type. LoadData registers with LoadDataMgr and resets the
 * completion flag. In the WWWData callback it builds m_inAppPurchaseTable and then sets the flag
 * true. BeforehandTranslate then localizes names and descriptions. The list getters build new
 * lists over the same InAppPurchaseInfo objects, while SetInAppPurchaseList and
 * UpdateInAppPurchaseListItem change stored entries for later callers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using RennoTro;
using TangentFramework;

public class InAppPurchaseTableMgr : MonoSingleton<InAppPurchaseTableMgr>, ILoadData
{	
	#region var
	
	public enum InAppPurchase_Type
	{
		Cash,
		Package,
		LimitPakage,
		
        None
    }
	
	/// <summary>
	/// String fields describing one store receipt.
	/// </summary>
	public class IAPReceipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;
        public string json;
    }

    /// <summary>
    /// Pairs a json string with its signature string.
    /// </summary>
    public class IAPReceiptJsonData
    {
        public string json;
        public string signature;
    }

    /// <summary>
    /// String fields of a purchase payload.
    /// </summary>
    public class IAPPayLoad
    {
        public string orderId;
        public string packageName;
        public string productId;
        public string purchaseTime;
        public string purchaseState;
        public string developerPayload;
        public string purchaseToken;
    }

    Dictionary<int, InAppPurchaseInfo> m_inAppPurchaseTable;
	#endregion
	#region function

	#region MonoSingleton Functions
	public override void Init() { }
	public override void Quit() { }
	#endregion

	#region ILoadData interface
	public void LoadData()
	{
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.InAppPurchase, this);
		LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InAppPurchase.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.InAppPurchase, delegate (WWWData docs)
		{
            InAppPurchaseCSV[] _InAppPurchaseCSVs = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<InAppPurchaseCSV[]>(docs.dataString) : Utils.GetInstance_Docs<InAppPurchaseCSV[]>(docs.Lines);
            // An empty sheet keeps the previous table (null if never loaded), while the flag still
            // turns true.
            if (_InAppPurchaseCSVs.Length > 0)
            {
                m_inAppPurchaseTable = new Dictionary<int, InAppPurchaseInfo>();
                foreach (var _InAppPurchaseCSV in _InAppPurchaseCSVs)
                {
                    // Rows whose BundleIdentifier differs from GameDefine.BundleIdentifier are
                    // dropped, so the table can end up empty even when the sheet has rows.
                    if (_InAppPurchaseCSV.BundleIdentifier != GameDefine.BundleIdentifier)
                        continue;

                    // A repeated Id within this bundle keeps the last row.
                    m_inAppPurchaseTable[_InAppPurchaseCSV.Id] = new InAppPurchaseInfo(_InAppPurchaseCSV);
                }
            }

			if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.InAppPurchase.ToString()))
				LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InAppPurchase.ToString()] = true;
		});
	}

    public void BeforehandTranslate()
    {
        foreach(InAppPurchaseInfo info in m_inAppPurchaseTable.Values) 
        {
			string nameStr = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.InAppName, info.Id);
            // Only non-empty translations replace the sheet text.
            if (nameStr != string.Empty)
                info.Name = nameStr;
            nameStr = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.InAppDescription, info.Id);
            if (nameStr != string.Empty)
                info.Description = nameStr;
        }
    }

	public void SetInCludeData(){}
	public void SetGameEvent(CustomNetwork.GameEventInfo info) {}
	#endregion

	#region public function
	public InAppPurchaseInfo GetInAppPurchaseInfo(int id)
	{
		// Unknown ids give null rather than an exception.
		if(!m_inAppPurchaseTable.ContainsKey(id))
			return null;
		
		return m_inAppPurchaseTable[id];
	}
    public InAppPurchaseInfo GetInAppPurchaseInfobyProductId(string id, int marketType)
    {
        foreach (InAppPurchaseInfo info in m_inAppPurchaseTable.Values)
        {
            string productId = string.Empty;

            // marketType is cast to SocialPlatformManager.SocialPlatform to choose which product
            // id column to compare; any other platform leaves productId as string.Empty.
            switch ((SocialPlatformManager.SocialPlatform)marketType)
            {
                case SocialPlatformManager.SocialPlatform.Apple:
                    productId = info.IOSProductId;
                    break;
                case SocialPlatformManager.SocialPlatform.Google:
                    productId = info.AOSProductId;
                    break;
                case SocialPlatformManager.SocialPlatform.Culture:
                    productId = info.CultureLandProductId;
                    break;
                default:
                    break;
            }

            // Returns the first row met in dictionary order whose chosen column equals id, or null
            // if there is none.
            if (productId == id)
                return info;
        }

        return null;
    }
	public List<InAppPurchaseInfo> GetInAppPurchaseListByType(InAppPurchase_Type type)
	{
		List<InAppPurchaseInfo> list = new List<InAppPurchaseInfo>();
		
		foreach(InAppPurchaseInfo info in m_inAppPurchaseTable.Values)
		{
			// Exact type match; the result keeps dictionary order.
			if(info.Type != type)
				continue;
			
			list.Add(info);
		}
		
		return list;
	}
	public List<InAppPurchaseInfo> GetShopInAppPurchaseList()
	{
		// LimitPackage Type 은 list 에서 제외.
		List<InAppPurchaseInfo> list = new List<InAppPurchaseInfo>();
		
		foreach(InAppPurchaseInfo info in m_inAppPurchaseTable.Values)
		{
			if(info.Type == InAppPurchase_Type.LimitPakage)
				continue;
			
			list.Add(info);
		}
		
		return list;
	}
	public List<InAppPurchaseInfo> GetLimitPakageInAppPurchaseList()
	{
		List<InAppPurchaseInfo> list = new List<InAppPurchaseInfo>();
		
		foreach(InAppPurchaseInfo info in m_inAppPurchaseTable.Values)
		{
			if(info.Type != InAppPurchase_Type.LimitPakage)
				continue;
			
			list.Add(info);
		}
		
		return list;
	}
	public List<InAppPurchaseInfo> GetAllInAppPurchaseList()
	{
		List<InAppPurchaseInfo> list = new List<InAppPurchaseInfo>();
		
		// A new list on each call, holding the same info objects.
		foreach(InAppPurchaseInfo item in m_inAppPurchaseTable.Values)
		{
			list.Add(item);
		}
		
		return list;
	}
	public void SetInAppPurchaseList(int _id, InAppPurchaseInfo InApp)
	{
		// Only replaces an existing id; an unknown id is ignored rather than added.
		if (m_inAppPurchaseTable.ContainsKey(_id))
		  m_inAppPurchaseTable[_id] = InApp;
	}
	
	public void UpdateInAppPurchaseListItem(int _id, int _FirstPurchaseBonus)
	{
		if (m_inAppPurchaseTable.ContainsKey(_id))
			m_inAppPurchaseTable[_id].FirstPurchaseBonus = _FirstPurchaseBonus;
	}

	// Unit Test
	public Dictionary<int, InAppPurchaseInfo> GetDataForUnitTesting()
	{
		// Returns the live dictionary, so a test can inspect or change the loaded rows.
		return m_inAppPurchaseTable;
	}
	public void ClearData()
	{
		m_inAppPurchaseTable.Clear();
	}
	#endregion

	#endregion
}
