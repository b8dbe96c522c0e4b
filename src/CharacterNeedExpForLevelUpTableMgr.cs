/*
 * Holds the experience-per-level table and turns a character's level and exp into a progress ratio
 * or a level. LoadData deserialises the rows straight into CharacterNeedExpForLevelUpInfo objects,
 * in sheet order. The per-character ratio works out the current level cap from two ConfigTableMgr
 * values and passes a level to the int overload, which finds that level's row. Level 1 has no row
 * and is synthesised with Exp 0. GetCharacterLevelInfoFromExp relies on the rows being sorted by
 * rising Exp.
 */
using System.Collections.Generic;

using UnityEngine;
using RennoTro;

// <summary>
// レベルアップに必要な経験値を定義しているデーブルの管理クラス
// </summary>
public class CharacterNeedExpForLevelUpTableMgr : MonoSingleton<CharacterNeedExpForLevelUpTableMgr>, ILoadData
{

	/// <summary>
	/// Null until a load delivers rows, so the lookups below need a completed load.
	/// </summary>
	private List<CharacterNeedExpForLevelUpInfo> m_characterNeedExpForLevelUpTable;
	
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
		LoadDataMgr.instance.AddToILoadDataList( DataGID.GameDataGID.CharacterNeedExpForLevelUp, this );
		LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.CharacterNeedExpForLevelUp.ToString() ] = false; //set docs EOF flag.
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.CharacterNeedExpForLevelUp, (WWWData docs) => {
			CharacterNeedExpForLevelUpInfo[] recordList =  GameDefine.IsTableEncodedAsJson
											? TangentFramework.Utils.GetInstance_Docs< CharacterNeedExpForLevelUpInfo[] >( docs.dataString )
											: TangentFramework.Utils.GetInstance_Docs< CharacterNeedExpForLevelUpInfo[] >( docs.Lines );

			if( recordList.Length > 0 ) {
				m_characterNeedExpForLevelUpTable = new List<CharacterNeedExpForLevelUpInfo>();
				foreach( var record in recordList ) {
					m_characterNeedExpForLevelUpTable.Add( record );
				}
			}
			if( LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey( DataGID.GameDataGID.CharacterNeedExpForLevelUp.ToString() ) ) {
				LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.CharacterNeedExpForLevelUp.ToString() ] = true; //set docs EOF flag.
			}
		} );

	}


	public void BeforehandTranslate()
	{
	}

	public void SetInCludeData()
	{
	}

	public void SetGameEvent( CustomNetwork.GameEventInfo info )
	{
	}

  /// <summary>
  /// 現在のキャラのカンストレベルからレベルアップに必要なEXP%を取得 0.0f～1.0f
  /// </summary>
  public float GetCharacterNeedToLevelUpExpPer( PlayerData.UserCharacterItem characteritem )
  {
    int enhance = characteritem.EnhanceLevel;

    int expvalue = characteritem.Exp;//現在の経験値


    int baselevel = MonoSingleton<ConfigTableMgr>.instance.GetConfigData( "DefaultCharacterMaxLevel" );
    int addlevel = MonoSingleton<ConfigTableMgr>.instance.GetConfigData( "PlusCharacterMaxLevelPerBreakLimit" );

    //現在の最大レベルを求める
    int max = baselevel + characteritem.NumberBreakLimit * addlevel;

    float needper = 0.0f;

    // For example, a base of 50, plus 10 per break and 2 breaks give a max of 70. A level-70
    // character is measured against its own level's row, while a level-30 character is measured
    // against level 31's row.
    if ( characteritem.EnhanceLevel == max )
    {//最上位レベル

      needper = this.GetCharacterNeedToLevelUpExpPer( enhance, expvalue );
    }
    else
    {
      needper = this.GetCharacterNeedToLevelUpExpPer( enhance + 1, expvalue );
    }

    return needper;
  }

  /// <summary>
  /// 指定したレベルからレベルアップに必要なEXP%を取得 0.0f～1.0f
  /// </summary>
  public float GetCharacterNeedToLevelUpExpPer( int level, int exp )
	{

		float returnper = 0.0f;
		//残り経験值 / レベルアップに必要な経験値


		CharacterNeedExpForLevelUpInfo nextlevelforexp = this.GetCharacterLevelInfoFromLevel( level );

		if ( nextlevelforexp == null )
		{//存在しない
			return 0.0f;
		}

		// The ratio is not clamped, so exp above the row's Exp gives more than 1.0. For example,
		// exp 250 against a row Exp of 1000 gives 0.25.
		returnper = ( float )exp / ( float )nextlevelforexp.Exp;

		return returnper;

	}


	/// <summary>
	/// レベルから経験値を取得
	/// </summary>
	public CharacterNeedExpForLevelUpInfo GetCharacterLevelInfoFromLevel( int level )
	{
    // This new instance is returned only for level 1; any other level returns the table row
    // itself, or null from Find when no row has that level.
    CharacterNeedExpForLevelUpInfo returnname = new CharacterNeedExpForLevelUpInfo();

    //追加でレベル1の情報を生成して返す
    if ( level == 1 )
    {
      returnname.Level = 1;
      returnname.Exp = 0;
      return returnname;
    }

		returnname = this.m_characterNeedExpForLevelUpTable.Find( item => item.Level == level );
		return returnname;
	}

	/// <summary>
	/// 経験値からレベルを取得
	/// </summary>
	/// <returns>The character level info from exp.</returns>
	public CharacterNeedExpForLevelUpInfo GetCharacterLevelInfoFromExp( int exp )
  {
    CharacterNeedExpForLevelUpInfo returnname = new CharacterNeedExpForLevelUpInfo();

    //レベル1の経験値区間未満なので、
    if( exp < this.m_characterNeedExpForLevelUpTable[ 0 ].Exp )
    {
      returnname.Level = 1;
      returnname.Exp = exp;
      return returnname;
    }

		for( int i = 0; i < this.m_characterNeedExpForLevelUpTable.Count - 1; i++ )
		{
			// A match returns the shared table row, whose Exp is the row's threshold rather than
			// the caller's exp. With rows of Exp 100, 300 and 600, exp 350 returns the 300 row.
			// Exp 600 or more falls through to the last-level case below, because the loop stops
			// before the final row.
			if( exp >= this.m_characterNeedExpForLevelUpTable[i].Exp && exp < this.m_characterNeedExpForLevelUpTable[i + 1].Exp )
			{
        return this.m_characterNeedExpForLevelUpTable[i];
			}
		}

    //それでも引っかからない場合
    //一番大きい数値のレベルが適応　かつ　経験値は0
    returnname.Level = this.m_characterNeedExpForLevelUpTable[this.m_characterNeedExpForLevelUpTable.Count - 1].Level;
    returnname.Exp = 0;
    return returnname;
  }

  public List<CharacterNeedExpForLevelUpInfo> GetDataForUnitTesting()
  {
            return m_characterNeedExpForLevelUpTable;
  }

  public void ClearData()
  {
    // Replaces the list instead of clearing it, so a list obtained earlier from
    // GetDataForUnitTesting keeps its old rows.
    m_characterNeedExpForLevelUpTable = new List<CharacterNeedExpForLevelUpInfo>();
  }
}
