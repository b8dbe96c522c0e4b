/*
 * Holds the state of a run in progress: score, coins, experience, distance, play time and items
 * gained or used, with item entries in dictionaries keyed by int. TotalScore adds a level bonus
 * derived from the live player level.
 */
using System;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;
using UnityEngine;

[Serializable]
public class OngoingGameData
{
    public bool IsValid;
    public long PlayCode;
    public string DateNameOfDB;
    public long MyBestScore;
    public long Score;
    public int Coin;
    public int playerExp;
    public int characterExp;
    public float PlayTime;
    public int scoreDistance;
    public int distance;
    public int MileStone;
    public long ApplyActiveSkillScore;
    public DateTime StartSaveTime;


    public Dictionary<int, ItemInfo> listGainingItem = new Dictionary<int, ItemInfo>();
    public Dictionary<int, ItemInfo> listUsedItemWhileRunning = new Dictionary<int, ItemInfo>();

    public List<UserBehavior> listUserBehaviorOfGainingItem = new List<UserBehavior>();

    public long levelBonus
    {
        get
        {
            // The rate is 0.01 per level above 1, passed to Utils.RoundValue with 2. For example,
            // level 11 gives 0.10, so a Score of 5000 yields 500.
            var levelBonus = Utils.RoundValue((MonoSingleton<PlayerData>.instance.PlayerLevel - 1) * 0.01f, 2);
            return (long) (Score * levelBonus);
        }
    }

    public long TotalScore
    {
        // The level is read from PlayerData on each get, so the bonus follows the level at read
        // time.
        get { return Score + levelBonus; }
    }

    [Serializable]
    public class ItemInfo
    {
        // 아이템 구별하기위한 유니크 아이디
        public long UID;

        // 아이템 DB상의 아이디
        public int ItemId;
        public int Number;
    }
}
