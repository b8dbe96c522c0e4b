using RennoTro;

// <summary>
// 今日のクエスト
// </summary>
public class DailyQuestCSV {
	// <summary>
	// ID
	// </summary>
	public int Id;

	// <summary>
	// DailyDate
	// </summary>
	public string Date;

	// <summary>
	// QuestIds
	// </summary>
	public string QuestIds;

}
