using RennoTro;
using System;

// <summary>
// キャラクターに基づいた付け替え装備と弾のIDを定義しているテーブル
// </summary>
public class CharacterEquipmentInfo {
	// <summary>
	// ItemId
	// </summary>
	public int 		ItemId;

	// <summary>
	// EquipmentItemId
	// </summary>
	public int 		EquipmentItemId;

	// <summary>
	// BulletItemId
	// </summary>
	public int 		BulletItemId;

	// <summary>
	// 装備武器アイテム情報
	// </summary>
	public ItemInfo EquipmentItemInfo;

	// <summary>
	// 弾アイテム情報
	// </summary>
	public ItemInfo BulletItemInfo;


	// <summary>
	// MoveType
	// </summary>
	public CharacterEquipmentInfoTableMgr.MoveType MoveType;

  // <summary>
  //AI
  // </summary>
  public string AI;

  // <summary>
  //ExplosionPrefab
  // </summary>
  public string ExplosionPrefab;


  /// <summary>
  /// Copies the IDs only. EquipmentItemInfo and BulletItemInfo stay null until SetInCludeData links
  /// them.
  /// </summary>
  public CharacterEquipmentInfo( CharacterEquipmentCSV csvinfo )
	{
		ItemId		= csvinfo.ItemId;
    EquipmentItemId	= csvinfo.EquipmentItemId;
		BulletItemId	= csvinfo.BulletItemId;

		// An unknown or empty MoveType name falls back to None (0) rather than throwing.
		if( TangentFramework.Utils.IsEnumParseName( typeof( CharacterEquipmentInfoTableMgr.MoveType ), csvinfo.MoveType ) ) {
			MoveType = ( CharacterEquipmentInfoTableMgr.MoveType )Enum.Parse( typeof( CharacterEquipmentInfoTableMgr.MoveType ), csvinfo.MoveType );
		} else {
			MoveType = CharacterEquipmentInfoTableMgr.MoveType.None;
		}

		AI             = csvinfo.AI;
    ExplosionPrefab = csvinfo.ExplosionPrefab;
  }
}
