/*
 * Turns one sound row into a typed record, parsing the action name into ActionType.
 */
using RennoTro;
using System;

// <summary>
// キャラクターのアクションごとのサウンド情報
// </summary>
public class CharacterSoundInfo {
	// <summary>
	// ItemId
	// </summary>
	public int 		ItemId;

	// <summary>
	// ActionType
	// </summary>
  public CharacterSoundTableMgr.ActionType Action;

	// <summary>
	// SoundName
	// </summary>
	public string   SoundName;

  public CharacterSoundInfo( CharacterSoundCSV csvinfo )
	{
		ItemId   = csvinfo.ItemId;

    // Names that IsEnumParseName rejects become None, so such rows still load under that action.
    if( TangentFramework.Utils.IsEnumParseName( typeof( CharacterSoundTableMgr.ActionType ), csvinfo.Action ) ) {
			Action = ( CharacterSoundTableMgr.ActionType )Enum.Parse( typeof( CharacterSoundTableMgr.ActionType ), csvinfo.Action );
		} else {
			Action = CharacterSoundTableMgr.ActionType.None;
		}

    SoundName = csvinfo.SoundName;
  }
}
