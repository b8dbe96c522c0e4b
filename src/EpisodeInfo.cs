/*
 * Builds an episode record from one parsed CSV row by copying its scalar fields, turning its id
 * fields into int arrays through TangentFramework.Utils, and collecting drop item ids from the
 * row's JSON column.
 */
using System.Collections.Generic;
using UnityEngine;

public class EpisodeInfo
{
    /// <summary>
    /// ID编号
    /// </summary>
    public int Id;
    /// <summary>
    /// 标题名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 关卡的ID编号群组
    /// </summary>
    public int[] StageIds;
    /// <summary>
    /// 开通条件
    /// </summary>
    public int[] OpenCondition;
    /// <summary>
    /// 最佳挑战奖励
    /// </summary>
    public int[] BestRewardItem;
    /// <summary>
    /// 章节成就最大数量
    /// </summary>
    public int AchievementMaxCount;
    /// <summary>
    /// 白天时减少血量的速度
    /// </summary>
    public int DayReduceHpSpeed;
    /// <summary>
    /// 黑夜时减少血量的速度
    /// </summary>
    public int NightReduceHpSpeed;
    /// <summary>
    /// Created at declaration, so it stays an empty list rather than null when the JSON column is
    /// absent or yields no ids.
    /// </summary>
    public List<int> DropItemList = new List<int>();

    public EpisodeInfo(EpisodeCSV csvinfo)
    {
        Id = csvinfo.Id;
        Name = csvinfo.Name;
        StageIds = TangentFramework.Utils.ConvertToIntList(csvinfo.StageIds);
        BestRewardItem = TangentFramework.Utils.ConvertToIntList(csvinfo.BestRewardItem);
        OpenCondition = TangentFramework.Utils.ConvertToIntList(csvinfo.OpenCondition);
        // A null JSON column leaves DropItemList empty.
        if (csvinfo.DropItem_Json != null)
        {
            // Each entry under "Items" is a string array, and only its first element is read as
            // the item id.
            var lists = TangentFramework.Utils.ConvertJsonToStringList("Items", csvinfo.DropItem_Json);
            foreach (var list in lists)
            {
                if (list.Length > 0)
                {
                    int itemId = 0;
                    // Entries whose first element does not parse as an int are skipped; for
                    // example ["12","3"] adds 12, while ["x"] adds nothing.
                    if (int.TryParse(list[0], out itemId))
                    {
                        DropItemList.Add(itemId);
                    }
                }
            }
        }
        AchievementMaxCount = csvinfo.AchievementMaxCount;
        DayReduceHpSpeed = csvinfo.DayReduceHpSpeed;
        NightReduceHpSpeed = csvinfo.NightReduceHpSpeed;
    }
}
