/*
 * Decides which lobby badges are lit and keeps a per-user record, in PlayerPrefs, of which popup
 * notices the player has already seen. Awake registers AlarmController as the static handler. A
 * caller passes it a dictionary of badge objects keyed by NoticeType names; it sets each badge
 * from player data and stored counts, then keeps the dictionary. From then on Update re-evaluates
 * the shop badge every frame from the free gacha cool times gathered in AlarmController, moves a
 * touch effect to each click and hides the guide badge while the guide quest popup is open. Update
 * indexes the stored dictionary, so AlarmController must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using RennoTro;


/// <summary>
/// 알림 등록 메니저
/// </summary>
public class UINotificationMgr : MonoBehaviour
{
    /// <summary>
    /// 알림 타입에 대한 enum
    /// 이 enum으로 GameObject 배열에 접근한다
    /// 순서가 바뀌면 각 오브젝트에 직접 넣어준 순서도 바뀌어야 하므로 주의
    /// </summary>
    public enum NoticeType
    {
        QuastNotice,
        CharacterNotice,
        TreasureNotice,
        ItemNotice,
        ShopNotice,
        FriendsNotice,
        MailNotice,
        ButtonBoxNotice,
        GuideNotice,
        GuideOnNotice
    }

    /// <summary>
    /// POP UP을 통해 알려주는 리스트
    /// 각 리스트가 나왔는지 안 나왔는지를 판단해주기 위한 리스트
    /// </summary>
    public enum PopUpNoticeType
    {
        Character_BuyNew,
        Shop_GoldEvent,
        Shop_CashEvent,
        Shop_HeartEvent,
        Shop_MedalEvent,
        Character_Lobby_Event,
        Character_Gacha
    }

    public static UINotificationMgr instance;

    // 각종 알람
    public delegate void NoticeController(Dictionary<string, GameObject> dic);
    /// <summary>
    /// Assigned to AlarmController in Awake, so outside code can refresh the badges by invoking it
    /// with its badge dictionary.
    /// </summary>
    public static NoticeController m_SetNoticeOn_Handler;

    private GameObject MouseEffect = null;
    private Canvas mycanvas = null;
    private Camera mycamera = null;
    /// <summary>
    /// Keyed by gacha id, valued by the last free draw time; refreshed by TurnOnShopNotice and read
    /// every frame by ShopNotice.
    /// </summary>
    private Dictionary<int, DateTime> m_ShopGachTime;
    private Dictionary<string, GameObject> NoticeDic;
    /// <summary>
    /// Gate for ShopNotice; while false the per-frame shop check does nothing.
    /// </summary>
    private bool OnlyGachaNoticeOn = false;
    private DateTime _NowTime;
    /// <summary>
    /// Shop badge state computed by ShopNotice and applied to the ShopNotice badge.
    /// </summary>
    private bool AlarmOn = false;

    void Awake()
    {
        m_SetNoticeOn_Handler = AlarmController;
        instance = this;
    }

    // 알림창의 메니저 - 모든 알림 등록창들은이 메니저를 통해서만 선택적으로 알림을 등록 및 제거하는 것이다.
    public void AlarmController(Dictionary<string, GameObject> alarmdic)
    {
        // In tag UI mode with no tutorial running, every badge except mail, friends, button box
        // and GuideOnNotice is forced off.
        bool LobbyGuide = StageLobby.instance.IsOnTagUiMode && MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null;
        bool ButtonBox = false;

        alarmdic[NoticeType.QuastNotice.ToString()].SetActive(MonoSingleton<PlayerData>.instance.CheckSuccessQuest() && !LobbyGuide);
        alarmdic[NoticeType.MailNotice.ToString()].SetActive(TurnOnMailNotice());
        alarmdic[NoticeType.TreasureNotice.ToString()].SetActive(TreasureNotice() && !LobbyGuide);
        alarmdic[NoticeType.ItemNotice.ToString()].SetActive(TurnOnItemNotice() && !LobbyGuide);
        alarmdic[NoticeType.FriendsNotice.ToString()].SetActive(TurnOnFriendsNotice());
        alarmdic[NoticeType.CharacterNotice.ToString()].SetActive(TurnOnCharacterNotice() && !LobbyGuide);
        alarmdic[NoticeType.ShopNotice.ToString()].SetActive(TurnOnShopNotice() && !LobbyGuide);
        alarmdic[NoticeType.GuideNotice.ToString()].SetActive(GuideNotice() && !LobbyGuide);
        // Keeps GuideOnNotice the inverse of GuideNotice, so exactly one of the two is lit.
        alarmdic[NoticeType.GuideOnNotice.ToString()].SetActive(!alarmdic[NoticeType.GuideNotice.ToString()].activeSelf);
        NoticeDic = alarmdic;

        // The button box badge summarizes the two badges that sit inside it: it is lit if mail or
        // friends is lit.
        if (alarmdic[NoticeType.MailNotice.ToString()].activeSelf
            || alarmdic[NoticeType.FriendsNotice.ToString()].activeSelf
            )
        {
            ButtonBox = true;
        }

        alarmdic[NoticeType.ButtonBoxNotice.ToString()].SetActive(ButtonBox);
        // TurnOnShopNotice returns false, so this always sets OnlyGachaNoticeOn and AlarmOn to
        // true, handing the shop badge over to the per-frame ShopNotice check.
        OnlyGachaNoticeOn = !(TurnOnShopNotice() && !LobbyGuide);
        AlarmOn = OnlyGachaNoticeOn;
    }

    /// <summary>
    /// Refreshes m_ShopGachTime from player data as a side effect and returns false.
    /// </summary>
    private bool TurnOnShopNotice()
    {
        Dictionary<int, ShopInfo> shopTable = MonoSingleton<ShopTableMgr>.instance.GetShopTable();
        m_ShopGachTime = MonoSingleton<PlayerData>.instance.GetFreeGachaCoolTimeList();

        OnlyGachaNoticeOn = true;
        return false;
    }

    private bool TurnOnCharacterNotice()
    {
        // GetInt returns 0 for a missing key, so with no stored count any owned character lights
        // the badge; it lights only when the count has grown.
        int oldNumber = PlayerPrefs.GetInt("OldCharacterItemNum");
        List<PlayerData.UserCharacterItem> list = MonoSingleton<PlayerData>.instance.GetUserCharacterList();
        int number = list.Count;

        if (oldNumber < number)
        {
            return true;
        }

        // Lights the badge when any number recorded under Character_BuyNew has not also been
        // recorded under Character_Gacha.
        if (GetNoticeNumver(PopUpNoticeType.Character_BuyNew) != null)
        {
            int[] number2 = GetNoticeNumver(PopUpNoticeType.Character_BuyNew);
            for (int i = 0; i < number2.Length; ++i)
            {
                if (IsNotiveOn(PopUpNoticeType.Character_Gacha, number2[i]))
                {
                    return true;
                }
            }
        }

        PopUpNoticeType type = PopUpNoticeType.Character_Lobby_Event;

        //업데이트된 캐릭터 알림 
        if (IsNotiveOn(type, DateTime.Now.Day))
        {
            List<ItemInfo> UnUseCharacter = MonoSingleton<ItemTableMgr>.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.Character);
            for (int i = 0; i < UnUseCharacter.Count; ++i)
            {
                // A table character the player does not own lights the badge only if it carries an
                // event or new mark.
                if (list.Find(item => item.ItemId == UnUseCharacter[i].ItemId) == null)
                {
                    ItemInfo data = MonoSingleton<ItemTableMgr>.instance.GetItemData(UnUseCharacter[i].ItemId);
                    if (data.EventMark == 1 || data.NewMark == 1)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private bool TurnOnMailNotice()
    {
        return MonoSingleton<PlayerData>.instance.IsMailRequest;
    }

    private bool TurnOnFriendsNotice()
    {
        bool isRequest = MonoSingleton<PlayerData>.instance.IsWaitFriendCheck;

        return isRequest;
    }

    private bool TurnOnItemNotice()
    {
        // Sums stack sizes, not entries: stacks of 3 and 2 give 5, which lights the badge against
        // a stored 4 but not against 5 or more.
        int oldNumber = PlayerPrefs.GetInt("OldAllItemCountNum");
        int number = 0;
        List<PlayerData.UserItem> userMaterial = MonoSingleton<PlayerData>.instance.GetUserMaterialList();

        for (int i = 0; i < userMaterial.Count; ++i)
        {
            number += userMaterial[i].Number;
        }

        if (oldNumber < number)
        {
            return true;
        }

        return false;
    }

    private bool TreasureNotice()
    {
        // Same stored-count rule as items, counting treasure entries.
        int oldNumber = PlayerPrefs.GetInt("OldTreasureItemNum");
        int number = MonoSingleton<PlayerData>.instance.GetUserTreasureList().Count;

        if (oldNumber < number)
        {
            return true;
        }

        return false;
    }

    private bool GuideNotice()
    {
        List<PlayerData.UserQuest> UserQuestList = MonoSingleton<PlayerData>.instance.GetUserQuestListByType(PlayerData.QuestType.Guide);
        List<QuestInfo> QuestTable = MonoSingleton<QuestTableMgr>.instance.GetQuestListByType(QuestTableMgr.Quest_Type.Guide);

        // Only the first open, unrewarded guide quest found in the table is judged; the break
        // stops the scan whether or not it is complete.
        for (int i = 0; i < UserQuestList.Count; ++i)
        {
            bool isOpen = MonoSingleton<PlayerData>.instance.CheckOpenLimit(UserQuestList[i].QuestId);
            if (isOpen && UserQuestList[i].IsTakeReward != 1)
            {
                QuestInfo Info = QuestTable.Find(item => item.Id == UserQuestList[i].QuestId);
                if (Info != null)
                {
                    // Progress as a ratio of the target, e.g. 3 of 3 gives 1 and lights the badge,
                    // 2 of 3 does not.
                    float percent = (float)UserQuestList[i].Value / (float)Info.Postcondition.Value;

                    if (percent >= 1)
                    {
                        return true;
                    }
                    break;
                }
            }
        }

        return false;
    }

    void Update()
    {
        // On the first frame with a lobby, finds the sub UI canvas and camera and spawns the touch
        // effect; on later frames the effect follows each left click.
        if(StageLobby.instance != null &&
           MouseEffect == null)
        {
            mycanvas = GameObject.Find("d10_SubUIPopupCanvas").GetComponent<Canvas>();
            mycamera = GameObject.Find("d3_SubUICamera").GetComponent<Camera>();
            MouseEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler("FX_Screentouch", Vector3.zero, Vector3.one);
        }
        else if(MouseEffect != null && Input.GetMouseButtonDown(0))
        {
            // Turning the effect off before moving it and back on re-enables it at each new click
            // point.
            MouseEffect.SetActive(false);
            Vector2 pos = mycamera.ScreenToWorldPoint(Input.mousePosition);

            MouseEffect.transform.localPosition = new Vector3(pos.x, pos.y, 0);
            MouseEffect.SetActive(true);
        }

        ShopNotice();

        // Hides the guide badge while the guide quest popup is the current popup.
        if(MonoSingleton<RennoTro.StageMgr>.instance.CurPopupName == "StageGuideQuest")
        {
            NoticeDic[NoticeType.GuideNotice.ToString()].SetActive(false);
        }
    }

    private void ShopNotice()
    {
        // Skipped in tag UI mode.
        if (!OnlyGachaNoticeOn || StageLobby.instance.IsOnTagUiMode)
            return;

        if (m_ShopGachTime != null)
        {
            // An empty free draw table turns the shop badge on without checking any cool time.
            if (m_ShopGachTime.Count == 0)
            {
                AlarmOn = true;
            }
            else
            {
                // Each entry's cool time ends at its last draw time plus the gacha's FreeCoolTime
                // seconds. Example: server time 12:00, last draw 11:50, FreeCoolTime 900 gives an
                // end of 12:05, so interval is 5 minutes; a device clock of 12:06 makes
                // coolTimeInterval 6 minutes and lights the badge. If no entry matches, AlarmOn
                // ends false.
                foreach (KeyValuePair<int, DateTime> Time in m_ShopGachTime)
                {
                    if (Time.Value == DateTime.MinValue)
                    {
                        AlarmOn = true;
                        break;
                    }
    
                    DateTime time = Time.Value;
                    GachaInfo tempInfo = MonoSingleton<GachaTableMgr>.instance.GetGachaList().Find(item => item.GachaId == Time.Key);

                    if (tempInfo != null)
                    {
                        time = time.AddSeconds(tempInfo.FreeCoolTime);
                    }

                    TimeSpan interval = time - MonoSingleton<PlayerData>.instance.m_ServerDateTime;
                    TimeSpan coolTimeInterval = DateTime.Now - MonoSingleton<PlayerData>.instance.m_ServerDateTime;

                    if (_NowTime == DateTime.MinValue)
                    {
                        _NowTime = DateTime.Now;
                    }

                    if ((coolTimeInterval >= interval && !StageLobby.instance.IsOnTagUiMode) || MonoSingleton<PlayerData>.instance.m_ServerDateTime > time)
                    {
                        AlarmOn = true;

                        break;

                    }
                    AlarmOn = false;
                }
            }

            // 조건체크
            if (NoticeDic[NoticeType.ShopNotice.ToString()].activeSelf == !AlarmOn)
            {
                NoticeDic[NoticeType.ShopNotice.ToString()].SetActive(AlarmOn);
            }
        }
        else if (NoticeDic != null)
        {
            // With no cool time list, the shop badge is forced on if it exists.
            if (NoticeDic.ContainsKey(NoticeType.ShopNotice.ToString()) && !NoticeDic[NoticeType.ShopNotice.ToString()].activeSelf)
            {
                NoticeDic[NoticeType.ShopNotice.ToString()].SetActive(true);
            }
        }
    }

    /// <summary>
    /// 유저별 Notice를 알려주기 위해 등록된 번호를 Player의 Local 값으로 저장해준다.
    /// (type의 string 값과 _Notice라는 이름으로 저장됨)
    /// </summary>
    public void AddNotive(PopUpNoticeType type, int Number)
    {
        // Appends Number to the comma-separated list under "<type>_Notice" unless already present;
        // "3,7" plus 9 becomes "3,7,9", while adding 7 leaves it unchanged.
        string OldSaveNumber = PlayerPrefs.GetString(type.ToString() + "_Notice");
        int[] oldValue = null;

        if (!string.IsNullOrEmpty(OldSaveNumber))
        {
            oldValue = TangentFramework.Utils.ConvertToIntList(OldSaveNumber);
            for (int i = 0; i < oldValue.Length; ++i)
            {
                if (oldValue[i] == Number)
                {
                    return;
                }
            }

            OldSaveNumber += ",";
        }
        
        OldSaveNumber += Number;

        PlayerPrefs.SetString(type.ToString() + "_Notice", OldSaveNumber);
    }
    /// <summary>
    /// 저장되어있는 PopUpNoticeType의 Notice 등록 코드를 얻어 온다. 
    /// </summary>
    public int[] GetNoticeNumver(PopUpNoticeType type)
    {
        string OldSaveNumber = PlayerPrefs.GetString(type.ToString() + "_Notice");
        // Returns null for a missing key, which callers check before looping.
        return (OldSaveNumber == string.Empty) ? null : TangentFramework.Utils.ConvertToIntList(OldSaveNumber);
    }

    /// <summary>
    /// 등록되있는 알림 내용이 있는지 확인, 없으면 True
    /// type은 저장할 type, Number는 저장하기 위해 식별해줄 번호
    /// </summary>
    public bool IsNotiveOn(PopUpNoticeType type, int Number)
    {
        // True when Number is not yet in the stored list, meaning the notice is still unseen.
        string OldSaveNumber = PlayerPrefs.GetString(type.ToString() + "_Notice");
        int[] oldValue = null;

        if (!string.IsNullOrEmpty(OldSaveNumber))
        {
            oldValue = TangentFramework.Utils.ConvertToIntList(OldSaveNumber);
            for (int i = 0; i < oldValue.Length; ++i)
            {
                if (oldValue[i] == Number)
                {
                    return false;
                }
            }
        }
        return true;
    }

    // 튜토리얼 전용 함수
    public void TutorialNoticeOn(NoticeType type)
    {
        // Shows exactly one badge during the tutorial by first deactivating every stored badge.
        foreach (var NoticeObject in NoticeDic.Values)
        {
            NoticeObject.SetActive(false);
        }
        NoticeDic[type.ToString()].SetActive(true);
    }

    // 외부 스크립트에 상호작용을 걸어준다.
    void OnNotice(string OnNoticeName)
    {
        // Forwards the name as a direct "OnNotice" event; OffNotice does the same with
        // "OffNotice".
        MonoSingleton<ListenerManager>.instance.SendDirectEvent("OnNotice", OnNoticeName);
    }
    void OffNotice(string OffNoticeName)
    {
        MonoSingleton<ListenerManager>.instance.SendDirectEvent("OffNotice", OffNoticeName);
    }
}
