/*
 * Loads per-character action sounds and groups them by character item id. LoadData fetches the
 * rows, and in the WWWData callback SetCharacterSoundData splits them into one list per item id,
 * stored in m_characterSoundTable. The sheet's finished flag is set afterwards whether or not any
 * rows came back.
 */
using UnityEngine;

using RennoTro;
using System.Collections.Generic;

public class CharacterSoundTableMgr : MonoSingleton<CharacterSoundTableMgr>, ILoadData
{
  public enum ActionType : int {
    /// <summary>
    /// Jump is 0, Damaged 1 and Attack 2, and None follows as 3; None is what CharacterSoundInfo
    /// stores for an unrecognised action name.
    /// </summary>
    Jump = 0,
    Damaged = 1,
    Attack = 2,
    None
  }

  private Dictionary<int, List<CharacterSoundInfo>> m_characterSoundTable = null;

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
    LoadDataMgr.instance.AddToILoadDataList( DataGID.GameDataGID.CharacterSound, this );
    LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.CharacterSound.ToString() ] = false; //set docs EOF flag.
    WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.CharacterSound, ( WWWData docs ) =>
    {
      CharacterSoundCSV[] recordList = GameDefine.IsTableEncodedAsJson
                      ? TangentFramework.Utils.GetInstance_Docs<CharacterSoundCSV[]>( docs.dataString )
                      : TangentFramework.Utils.GetInstance_Docs<CharacterSoundCSV[]>( docs.Lines );
      if ( recordList.Length > 0 )
      {
        m_characterSoundTable = SetCharacterSoundData( recordList );
      }
      if ( LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey( DataGID.GameDataGID.CharacterSound.ToString() ) )
      {
        LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.CharacterSound.ToString() ] = true; //set docs EOF flag.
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
  /// Rows for one item id must be adjacent, because a new list starts whenever the next row's
  /// ItemId differs. Ids 5, 5, 8 give 5→[row0,row1] and 8→[row2]; another run of 5 later would
  /// replace the first list. At least one row is required, because infos[0] is read first.
  /// </summary>
  private Dictionary<int, List<CharacterSoundInfo>> SetCharacterSoundData( CharacterSoundCSV[] infos )
  {
    List<CharacterSoundInfo> soundinfolist = new List<CharacterSoundInfo>();
    Dictionary<int, List<CharacterSoundInfo>> sound = new Dictionary<int, List<CharacterSoundInfo>>();
    int bufid = infos[0].ItemId;
    for ( int i = 0; i < infos.Length; i++ )
    {
      var Sound = new CharacterSoundInfo( infos[i] );
      soundinfolist.Add( Sound );
      if ( infos.Length - 1 == i || infos[i + 1].ItemId != bufid )
      {
        sound[bufid] = soundinfolist;
        if ( infos.Length > i + 1 )
        {
          soundinfolist = new List<CharacterSoundInfo>();
          bufid = infos[i + 1].ItemId;
        }
      }
    }
    return sound;
  }

  public Dictionary<int, List<CharacterSoundInfo>> GetDataForUnitTesting()
  {
            return m_characterSoundTable;
  }

  public void ClearData()
  {
    // Clears in place, so the field stays non-null after this.
    m_characterSoundTable.Clear();
  }
}
