using RennoTro;
using System;

// <summary>
// キャラクターのサウンド情報
// </summary>
public class CharacterSoundCSV {
	// <summary>
	// ItemId
	// </summary>
	public int ItemId;

	// <summary>
	// ActionType
	// </summary>
  public string Action;

	// <summary>
	// SoundName
	// </summary>
	public string SoundName;

}
