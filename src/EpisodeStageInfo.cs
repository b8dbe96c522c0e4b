using RennoTro;
using System;

/// <summary>
/// EpisodeEffectId is not set by this constructor, so it stays null here.
/// </summary>
public class EpisodeStageInfo {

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
	public string[] 	MapList;

	// <summary>
	//自動回復量
	// </summary>
	public int 		Hpr;

  // <summary>
  //エピソードごとのエフェクトID
  // </summary>
  public string EpisodeEffectId;

	// <summary>
	//グラフィックエフェクトパターン
	// </summary>
	public int 		GraphicEffectId;

	// <summary>
	//エフェクトアイテム
	// </summary>
	public int[] 	EffectItemIds;

	// <summary>
	//抽選開始間隔
	// </summary>
	public int 		CalcRandInterval;

	// <summary>
	//抽選%(抽選間隔で区切られてるブロックの中でアイテムが出る確率)
	// </summary>
	public float 	CalcRandPercent;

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
	public float 		SpeedVariation;

	// <summary>
	//未知のポータル遭遇時のポータルレベル基準値
	// </summary>
	public int 		BattlePorterMobLvDefaultValue;

	// <summary>
	//チェイスポータルに入った際のクールタイム短縮率（％）
	// </summary>
	public float 		ChasePortalCoolTimeFactor;

	// <summary>
	//ハードルをジャンプで越えた際のラッシュの加速度倍率（％）
	// </summary>
	public float 		RushHurdleSpeedFactor;


	public EpisodeStageInfo( EpisodeStageCSV csvinfo )
	{
				StageId  = csvinfo.StageId;
				Name = csvinfo.Name;
				PatternId = csvinfo.PatternId;
				// Splits on both commas and quotes and drops empty pieces, so "\"a,b\"" gives [a,
				// b]. An empty column leaves MapList null, not empty.
				if ( !string.IsNullOrEmpty( csvinfo.MapList ) ) MapList = csvinfo.MapList.Split( new char[] { ',', '"' }, StringSplitOptions.RemoveEmptyEntries );

				Hpr = csvinfo.Hpr;
				GraphicEffectId = csvinfo.GraphicEffectId;

				EffectItemIds = TangentFramework.Utils.ConvertToIntList( csvinfo.EffectItemIds );

				CalcRandInterval = csvinfo.CalcRandInterval;
				// Converts percent to a fraction rounded to 2 places, so 35 becomes 0.35.
				CalcRandPercent = TangentFramework.Utils.RoundValue( csvinfo.CalcRandPercent * 0.01f, 2 );

				DurationDistance = csvinfo.DurationDistance;
				OccurrenceMin = csvinfo.OccurrenceMin;
				OccurrenceMax = csvinfo.OccurrenceMax;

				StageSound        = csvinfo.StageSound;
				// Same conversion as above: 120 becomes 1.2.
				SpeedVariation    = TangentFramework.Utils.RoundValue(csvinfo.SpeedVariation * 0.01f, 2);
				BattlePorterMobLvDefaultValue = csvinfo.BattlePorterMobLvDefaultValue;

				// Both factors use the same conversion, so 50 becomes 0.5.
				ChasePortalCoolTimeFactor = TangentFramework.Utils.RoundValue(csvinfo.ChasePortalCoolTimeFactor * 0.01f, 2);
				RushHurdleSpeedFactor = TangentFramework.Utils.RoundValue(csvinfo.RushHurdleSpeedFactor * 0.01f, 2);
  }
}
