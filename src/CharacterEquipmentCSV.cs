using RennoTro;

// <summary>
// キャラクターに基づいた付け替え装備と弾のIDを定義しているテーブル
// </summary>
public class CharacterEquipmentCSV {
	// <summary>
	// ItemId
	// </summary>
	public int ItemId;

	// <summary>
	// EquipmentItemId
	// </summary>
	public int EquipmentItemId;

	// <summary>
	// BulletItemId
	// </summary>
	public int BulletItemId;
  
	// <summary>
	// MoveType
	// </summary>
	public string MoveType;

  //<summary>
  //AI
  //</summary>
  public string AI;
  
  // <summary>
  //ExplosionPrefab
  // </summary>
  public string ExplosionPrefab;
}
