/*
 * Loads the character equipment sheet and keeps one CharacterEquipmentInfo per character item id.
 * LoadData fetches the rows and fills m_characterEquipmentTable in the WWWData callback.
 * SetInCludeData must run after that, since it walks the table and attaches the ItemInfo for each
 * equipment id and bullet id from ItemTableMgr. GetCharacterEquipData then answers lookups by item
 * id.
 */
using System.Collections.Generic;

using UnityEngine;
using RennoTro;

public class CharacterEquipmentInfoTableMgr : MonoSingleton<CharacterEquipmentInfoTableMgr>, ILoadData
{
	// <summary>
	// 移動タイプ
	// </summary>
  public enum MoveType : int {
    /// <summary>
    /// None is 0, and it is also what CharacterEquipmentInfo stores when the sheet's move type name
    /// is not recognised.
    /// </summary>
    None = 0,

    // <summary>
    // 通常
    // </summary>
    Normal = 1,

    // <summary>
    // ダッシュ
    // </summary>
    Rush = 2,

    // <summary>
    // ワープ
    // </summary>
    Shift = 3,

    // <summary>
    // 直進
    // </summary>
    Line = 4
   
  }

  private Dictionary<int, CharacterEquipmentInfo> m_characterEquipmentTable = null;

	//--------------------------------------------------------
	// MonoSingleton Methods
	//--------------------------------------------------------
	public override void Init()
	{
	}
    public override void Quit()
	{
	}
	
	//--------------------------------------------------------
	// Implement of IContentLoder
	//--------------------------------------------------------
	public void LoadData()
	{
		// Please register the instance to the array of the iContentLoder of LoadDataMgr to start the DataLoad of WebRequest.
		LoadDataMgr.instance.AddToILoadDataList( DataGID.GameDataGID.CharacterEquipmentInfo, this );
		LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.CharacterEquipmentInfo.ToString() ] = false; //set docs EOF flag.
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.CharacterEquipmentInfo, (WWWData docs) => {
			CharacterEquipmentCSV[] recordList =  GameDefine.IsTableEncodedAsJson
											? TangentFramework.Utils.GetInstance_Docs< CharacterEquipmentCSV[] >( docs.dataString )
											: TangentFramework.Utils.GetInstance_Docs< CharacterEquipmentCSV[] >( docs.Lines );

			if( recordList.Length > 0 ) {
				m_characterEquipmentTable = new Dictionary<int, CharacterEquipmentInfo>();
				foreach( var record in recordList ) {
					// Keyed by ItemId, so a later row with the same ItemId replaces the earlier
					// one.
					m_characterEquipmentTable[ record.ItemId ] = new CharacterEquipmentInfo( record );
				}
			}
			if( LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey( DataGID.GameDataGID.CharacterEquipmentInfo.ToString() ) ) {
				LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.CharacterEquipmentInfo.ToString() ] = true; //set docs EOF flag.
			}
		} );

	}


	public void BeforehandTranslate()
	{
	}

	public void SetInCludeData()
	{
		// Changes the shared info objects in place, so anything already holding them sees the item
		// data once this runs.
		foreach( CharacterEquipmentInfo info in m_characterEquipmentTable.Values ) {
			ItemInfo item = ItemTableMgr.instance.GetItemData( info.EquipmentItemId );
			info.EquipmentItemInfo = item;

			ItemInfo bullet = ItemTableMgr.instance.GetItemData( info.BulletItemId );
			info.BulletItemInfo = bullet;
		}
	}

	public void SetGameEvent( CustomNetwork.GameEventInfo info )
	{
	}

  /// <summary>
  /// キャラ　付け替え装備　
  /// </summary>
  public CharacterEquipmentInfo GetCharacterEquipData( int itemid )
  {
    // Returns null for an unknown item id instead of throwing.
    if( !m_characterEquipmentTable.ContainsKey( itemid ) ) return null;
    return m_characterEquipmentTable[itemid];
  }

  public Dictionary<int, CharacterEquipmentInfo> GetDataForUnitTesting()
  {
            return m_characterEquipmentTable;
  }

  public void ClearData()
  {
    // Clears in place: the field stays non-null, so lookups after this return null rather than
    // failing.
    m_characterEquipmentTable.Clear();
  }
}
