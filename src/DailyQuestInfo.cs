using RennoTro;
using System;


// <summary>
// 毎日のクエスト
// </summary>
public class DailyQuestInfo
{
	// <summary>
	// ID
	// </summary>
	public int Id;

	// <summary>
	// DailyDate
	// </summary>
  public DateTime Date;

	// <summary>
	// QuestIds
	// </summary>
  public int[] QuestIds;

  public DailyQuestInfo( DailyQuestCSV csvinfo )
	{
		Id = csvinfo.Id;
		// Convert.ToDateTime parses with the current culture and throws FormatException on text it
		// cannot parse, which aborts the whole load callback.
		Date = Convert.ToDateTime(csvinfo.Date);
		QuestIds = TangentFramework.Utils.ConvertToIntList(csvinfo.QuestIds);
	}
}
