/*
 * Describes one localization row that holds per-language strings for an item text, addressed by
 * TableName, Id and SubId. ItemLocalizationInfo copies the row's fields and turns the TableName
 * text into the ItemLocalizationTableMgr.TableName enum.
 */
using RennoTro;
using TangentFramework;

public class ItemLocalizationCSV
{
	public string TableName;
	public int Id;
	public int SubId;
	public string Korean;
	public string Formats;
	public string English;
	public string Japanese;
	public string Chinese;
	public string Spanish;
	public string Portuguese;
	public string French;
	public string Russian;
	public string German;
}

public class ItemLocalizationInfo
{
	#region Public
	public ItemLocalizationInfo(ItemLocalizationCSV csvinfo)
	{
		// When Utils.IsEnumParseName rejects the text, TableName falls back to None, so Enum.Parse
		// only runs on names that pass the check.
		if (Utils.IsEnumParseName(typeof(ItemLocalizationTableMgr.TableName), csvinfo.TableName) == true)
		{
			TableName = (ItemLocalizationTableMgr.TableName)System.Enum.Parse(typeof(ItemLocalizationTableMgr.TableName), csvinfo.TableName);
		}
		else
		{
			TableName = ItemLocalizationTableMgr.TableName.None;
		}

		Id = csvinfo.Id;
		SubId = csvinfo.SubId;
		Korean = csvinfo.Korean;
		English = csvinfo.English;
		Japanese = csvinfo.Japanese;
		Chinese = csvinfo.Chinese;
		Spanish = csvinfo.Spanish;
		Portuguese = csvinfo.Portuguese;
		French = csvinfo.French;
		Russian = csvinfo.Russian;
		German = csvinfo.German;
		Formats = csvinfo.Formats;
	}
	#endregion

	#region var
	public ItemLocalizationTableMgr.TableName TableName;
	public int Id;
	public int SubId;
	public string Korean;
	public string English;
	public string Japanese;
	public string Chinese;
	public string Spanish;
	public string Portuguese;
	public string French;
	public string Russian;
	public string German;
	public string Formats;
	#endregion
}
