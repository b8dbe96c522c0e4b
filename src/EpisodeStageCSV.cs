using RennoTro;

/// <summary>
/// Raw stage row. Percent columns are whole-number percents, such as 35 for 35%; EpisodeStageInfo
/// turns them into fractions.
/// </summary>
public class EpisodeStageCSV {

	// <summary>
	//ステージID
	// </summary>
	public int 		StageId;

	// <summary>
	//ステージ名
	// </summary>
	public string 	Name;

	// <summary>
	//パターンID
	// </summary>
	public int 		PatternId;

	// <summary>
	//出現マップ
	// </summary>
	public string 	MapList;

	// <summary>
	//自動回復量
	// </summary>
	public int 		Hpr;

	// <summary>
	//グラフィックエフェクトパターン
	// </summary>
	public int 		GraphicEffectId;

	// <summary>
	//エフェクトアイテム
	// </summary>
	public string 	EffectItemIds;

	// <summary>
	//抽選開始間隔
	// </summary>
	public int 		CalcRandInterval;

	// <summary>
	//抽選%(抽選間隔で区切られてるブロックの中でアイテムが出る確率)
	// </summary>
	public int 		CalcRandPercent;

	// <summary>
	//出現の間隔距離
	// </summary>
	public int 		DurationDistance;

	// <summary>
	//スキルのドロップ数(最小)
	// </summary>
	public int 		OccurrenceMin;

	// <summary>
	//スキルのドロップ数(最大)
	// </summary>
	public int 		OccurrenceMax;

	// <summary>
	//ステージサウンド
	// </summary>
	public string 	StageSound;

	// <summary>
	//加速度倍率（％）（ステージごとの速度倍率）
	// </summary>
	public int 		SpeedVariation;

	// <summary>
	//未知のポータル遭遇時のポータルレベル基準値
	// </summary>
	public int 		BattlePorterMobLvDefaultValue;

	// <summary>
	//チェイスポータルに入った際のクールタイム短縮率（％）
	// </summary>
	public int 		ChasePortalCoolTimeFactor;

	// <summary>
	//ハードルをジャンプで越えた際のラッシュの加速度倍率（％）
	// </summary>
	public int 		RushHurdleSpeedFactor;

}
