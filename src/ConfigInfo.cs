using RennoTro;

// <summary>
// 一般的なコンフィグ情報
// </summary>
public class ConfigInfo {

	// <summary>
	// コンフィグＩＤ
	// </summary>
	public int 		ConfigId;

	// <summary>
	// Key
	// </summary>
	public string	Key;

	// <summary>
	// Value
	// </summary>
	public int		Value;

	// <summary>
	// イベント係数
	// </summary>
	public int		EventFactor;

	/// <summary>
	/// Field names match the sheet columns. EventFactor is read but not kept by ConfigTableMgr.
	/// </summary>
	public ConfigInfo()
	{
	}
}
