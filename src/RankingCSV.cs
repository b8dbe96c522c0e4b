using UnityEngine;
using System.Collections.Generic;
using System;
using TangentFramework;
using RennoTro;

public class RankingCSV 
{
	public int 		RankingId;			// 랭킹 아이디
	public string	Type;				// 랭킹 타입 over, under, same, user
	/// <summary>
	/// Each method text is parsed into RankingTableMgr.RankMethod; unknown names become None.
	/// </summary>
	public string	RankMethod;			// 등수 측정 방식 라인본 값 기반, 트리거에서 컷라인 계산, 트리거에서 기여도 계산
	public string	MinValueCalcMethod;	// 최소 컷라인 계산 방식 라인본 값 기반, 트리거에서 컷라인 계산, 트리거에서 기여도 계산
	public string	MaxValueCalcMethod;	// 최대 컷라인 계산 방식 라인본 값 기반, 트리거에서 컷라인 계산, 트리거에서 기여도 계산
	public int		MinValue;			// 최소 컷라인
	public int		MaxValue;			// 최대 컷라인
}

public class RankingInfo 
{ 
	public int 		RankingId;			// 랭킹 아이디
	public RankingTableMgr.RankingType	Type;			// 랭킹 타입 over, under, same
	public RankingTableMgr.RankMethod	RankMethod;		// 등수 측정 방식
	public RankingTableMgr.RankMethod	MinValueCalcMethod;	// 최소 컷라인 계산 방식
	public RankingTableMgr.RankMethod	MaxValueCalcMethod;	// 최대 컷라인 계산 방식
	public int			MinValue;			// 최소 컷라인
	public int			MaxValue;			// 최대 컷라인

	/// <summary>
	/// Not filled in by the constructor; it stays empty until rewards are attached.
	/// </summary>
	public List<RankingRewawrdInfo> ListRankingReward	= new List<RankingRewawrdInfo>();

	public RankingInfo(RankingCSV csvinfo)
	{
		RankingId			= csvinfo.RankingId;

		// Every enum field falls back to None when its text fails to parse, so one bad cell does
		// not stop the row from loading.
		if( Utils.IsEnumParseName(typeof(RankingTableMgr.RankingType), csvinfo.Type)  )
		{
			Type = (RankingTableMgr.RankingType)System.Enum.Parse( typeof(RankingTableMgr.RankingType), csvinfo.Type );
		}
		else
		{
			Type = RankingTableMgr.RankingType.None;
		}
		if( Utils.IsEnumParseName(typeof(RankingTableMgr.RankMethod), csvinfo.RankMethod)  )
		{
			RankMethod = (RankingTableMgr.RankMethod)System.Enum.Parse( typeof(RankingTableMgr.RankMethod), csvinfo.RankMethod );
		}
		else
		{
			RankMethod = RankingTableMgr.RankMethod.None;
		}
		if( Utils.IsEnumParseName(typeof(RankingTableMgr.RankMethod), csvinfo.MinValueCalcMethod)  )
		{
			MinValueCalcMethod = (RankingTableMgr.RankMethod)System.Enum.Parse( typeof(RankingTableMgr.RankMethod), csvinfo.MinValueCalcMethod );
		}
		else
		{
			MinValueCalcMethod = RankingTableMgr.RankMethod.None;
		}
		if( Utils.IsEnumParseName(typeof(RankingTableMgr.RankMethod), csvinfo.MaxValueCalcMethod)  )
		{
			MaxValueCalcMethod = (RankingTableMgr.RankMethod)System.Enum.Parse( typeof(RankingTableMgr.RankMethod), csvinfo.MaxValueCalcMethod );
		}
		else
		{
			MaxValueCalcMethod = RankingTableMgr.RankMethod.None;
		}
		MinValue			= csvinfo.MinValue;
		MaxValue			= csvinfo.MaxValue;
	}
}

public class RankingRewawrdInfo
{
	public int			RankingId;		// 랭킹 Reward Id
	public int			ItemId;			// 아이템 아이디
	public int			Number;			// 아이템 개수
}
