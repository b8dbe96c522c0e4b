using RennoTro;

/// <summary>
/// Raw sheet row. List and JSON columns stay as strings here.
/// </summary>
public class EpisodeCSV {

	// <summary>
	//ID
	// </summary>
	public int 		Id;

	// <summary>
	//プレチャプ名
	// </summary>
	public string 	Name;

	// <summary>
	//ステージID
	// </summary>
	public string 	StageIds;

	// <summary>
	//解放条件
	// </summary>
	public string 	OpenCondition;

	// <summary>
	//ベストリワード
	// </summary>
	public string 	BestRewardItem;

	// <summary>
	//ドロップリワード
	// </summary>
	public string 	DropItem_Json;

	// <summary>
	//総トロフィー数
	// </summary>
	public int 		AchievementMaxCount;

	// <summary>
	//のこりHP速度（昼）
	// </summary>
	public int 		DayReduceHpSpeed;

	// <summary>
	//のこりHP速度（夜）
	// </summary>
	public int 		NightReduceHpSpeed;
}
