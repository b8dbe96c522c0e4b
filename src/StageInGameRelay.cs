/*
 * Shows the relay screen, where the player picks another owned character to continue a run. On
 * activation it sets the relay price from the ids stored under the PlayerPrefs key
 * "Relay_PlayedItemId". It then fills a pooled list sorted by CompareCharacterList and marks the
 * stored ids and the current character as played. List items report taps through the static
 * Set_SelectItem_Handler, which init points at this instance's SelectItem, so init must run before
 * any item is tapped. Starting a relay checks coins, stores the chosen id, sets the countdown to
 * Revival and returns to StageInGame; quitting goes to StageResult.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using RennoTro;
using static CustomNetwork;

public class StageInGameRelay : Stage
{
    /// <summary>
    /// Pool of list item objects reused across activations; it only grows, and RelayScroll hides
    /// the surplus.
    /// </summary>
    ListItemManager<ListItemInGameRelay> m_Relaylist = new ListItemManager<ListItemInGameRelay>();
    /// <summary>
    /// Currently highlighted item, or null; SelectItem and ClearUI keep at most one item
    /// highlighted.
    /// </summary>
    ListItemInGameRelay selectitem = null;
	public delegate void SelectItemSet(ListItemInGameRelay item);
	public static SelectItemSet Set_SelectItem_Handler;

    public GameObject sp_obj_CharHolder { get; set; }
    public Text sp_txt_coin { get; set; }
    public Text sp_txt_RelayStartTitle { get; set; }
    public Text sp_txt_QuitBtnTitle { get; set; }
    public Text sp_txt_MainTitle { get; set; }

    /// <summary>
    /// Coins the player must hold to relay, set by setCoin on each activation and read by
    /// selectRelay.
    /// </summary>
    private int RevivalCost;

    public override void init()
    {
        Set_SelectItem_Handler = SelectItem;

        LocalInit();
    }
    public override void OnStageActivated()
    {
        setCoin();
        RelayScroll();
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    protected override void setVariable()
    {
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_RelayStart":
                // Without a selection the start button only shows a one-button message and the
                // screen stays open.
                if(selectitem != null)
                {
                    selectRelay();
                    MonoSingleton<ListenerManager>.instance.SendDirectEvent("SelectRelayCharacter");
                }
                else
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash(new object[]{
                           "Type", "OneBtn",
                           "Text", LocalizationMgr.GetMessage(50051)
                    }), (str) =>
                    {
                    }, false);
                }
                break;
            case "Button_Quit":

                ClearUI();
                MonoSingleton<StageMgr>.instance.SetCurStage("StageResult");
                MonoSingleton<ListenerManager>.instance.SendDirectEvent("OpenUI_StageGameResult");
                break;
        }
    }
    /// <summary>
    /// When the stored list yields no ids the cost is 0 and a localized message replaces the
    /// number; otherwise the cost comes from the config value NeedCoinToSecondRelay.
    /// </summary>
    void setCoin()
    {
        int[] playeditemid = TangentFramework.Utils.ConvertToIntList(PlayerPrefs.GetString("Relay_PlayedItemId"));

        if (playeditemid.Length <= 0)
        {
            RevivalCost = 0;
        }
        else
        {
            RevivalCost = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("NeedCoinToSecondRelay");
        }

        if (RevivalCost == 0)
        {
            sp_txt_coin.text = LocalizationMgr.GetMessage(10904);
        }
        else
        {
            sp_txt_coin.text = RevivalCost.ToString();
        }

    }
    void selectRelay()
    {

        // Only compares the balance with RevivalCost; no coins are taken here.
        if (RevivalCost <= MonoSingleton<PlayerData>.instance.Coin)
        {
            MonoSingleton<PlayerData>.instance.m_RelayCharacterId = selectitem.GetItemIndex();
            // The id is read from selectitem before ClearUI, because ClearUI sets selectitem to
            // null.
            ClearUI();
            string playeditemid = PlayerPrefs.GetString("Relay_PlayedItemId");

            // Ids are kept comma-separated: a stored "3" plus chosen id 7 becomes "3,7", while an
            // empty string becomes just "7".
            if (playeditemid != string.Empty)
            {
                playeditemid += ",";
            }
            playeditemid += MonoSingleton<PlayerData>.instance.m_RelayCharacterId;
            PlayerPrefs.SetString("Relay_PlayedItemId", playeditemid);


            // Makes StageInGameTimeCount's Clear take the Revival branch, which restores
            // Time.timeScale to 1.
            StageInGameTimeCount.type = StageInGameTimeCount.pauseType.Revival;
            MonoSingleton<StageMgr>.instance.SetCurStage("StageInGame");
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGameContinue_SelectContinue");

        }
        else
        {
            // Not enough coins: the popup callback moves to the result screen only when the answer
            // is "No"; any other answer leaves this screen open.
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash(new object[]{
                           "Type", "OneBtn",
                           "Text", LocalizationMgr.GetMessage(50047)
                    }), (str) =>
                    {
                        if (str == "No")
                        {
                            MonoSingleton<StageMgr>.instance.SetCurStage("StageResult");
                            MonoSingleton<ListenerManager>.instance.SendDirectEvent("OpenUI_StageGameResult");
                            
                        }
                    }, false);
            
        }
    }

    void LocalInit()
    {
        sp_txt_RelayStartTitle.text = LocalizationMgr.GetMessage(11502);
        sp_txt_QuitBtnTitle.text = LocalizationMgr.GetMessage(10800); ;
        sp_txt_MainTitle.text = LocalizationMgr.GetMessage(11501);
    }


    /// <summary>
    /// Sorts the player's character list in place, then writes entry i into pooled item i, adding
    /// an item under sp_obj_CharHolder only when the pool is shorter than the list.
    /// </summary>
    void RelayScroll()
    {
        List<PlayerData.UserCharacterItem> userCharacterList = MonoSingleton<PlayerData>.instance.GetUserCharacterList();

        userCharacterList.Sort(CompareCharacterList);
        int[] playeditemid = TangentFramework.Utils.ConvertToIntList(PlayerPrefs.GetString("Relay_PlayedItemId"));   

        for (int i = 0; i < userCharacterList.Count; i++)
        {
            if (m_Relaylist.GetList().Count <= i)
            {
                m_Relaylist.Add(sp_obj_CharHolder, "ListItemInGameRelay");
            }


            m_Relaylist.GetList()[i].SetItemInfo(userCharacterList[i]);           

            m_Relaylist.GetList()[i].gameObject.SetActive(true);
        }


        for (int i = 0; i < playeditemid.Length; i++)
        {
            ListItemInGameRelay playedItem = m_Relaylist.GetList().Find(item => item.GetItemIndex() == playeditemid[i]);
            if (playedItem != null)
            {
                playedItem.SetOnPlayedCharacter(true);
            }
        }

        // The character currently in use is marked as played along with earlier relay picks.
        m_Relaylist.GetList().Find(item => item.GetItemIndex() == MonoSingleton<PlayerData>.instance.GetCurCharacterID()).SetOnPlayedCharacter(true);

        // Pool items beyond the list length, left over from a longer earlier list, are hidden.
        for (int i = userCharacterList.Count; i < m_Relaylist.GetList().Count; i++)
        {
            m_Relaylist.GetList()[i].gameObject.SetActive(false);
        }

    }



    /// <summary>
    /// Clears the played mark on every pooled item and removes the highlight, because the same
    /// items are reused on the next activation.
    /// </summary>
    void ClearUI()
    {
        for (int i = 0; i < m_Relaylist.GetList().Count; i++)
        {
            m_Relaylist.GetList()[i].SetOnPlayedCharacter(false);
        }

        if(selectitem != null)
        {
            selectitem.OnOffSelect(false);
        }

        selectitem = null;
    }

    bool PlayedCharacterCheck(int itemid1, int itemid2)
    {
        if(itemid1 == itemid2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks up the player's character entry whose ItemId equals that of item[index].
    /// </summary>
    PlayerData.UserCharacterItem ItemInfodata(int index, List<PlayerData.UserCharacterItem> item)
    {

        return MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find(items => items.ItemId == item[index].ItemId);
    }

    /// <summary>
    /// Member order sets the comparison priority in CompareCharacterList, and MAX gives the key
    /// array length of four.
    /// </summary>
    enum SortType
    {
        Grade,
        Level,
        BreakLimit,
        Itemid,

        MAX,
    }

    /// <summary>
    /// Sorts in descending order by grade, then enhance level, then break limit, then item id, and
    /// the first key that differs decides. Example: grades 5 and 4 return -1, so Item1 comes first;
    /// with equal grades, levels 10 and 12 return 1, so Item2 comes first.
    /// </summary>
    public static int CompareCharacterList(PlayerData.UserCharacterItem Item1, PlayerData.UserCharacterItem Item2)
    {
        ItemInfo item1 = MonoSingleton<ItemTableMgr>.instance.GetItemData(Item1.ItemId);
        ItemInfo item2 = MonoSingleton<ItemTableMgr>.instance.GetItemData(Item2.ItemId);

        int[] checking = new int[(int)SortType.MAX] { item1.Grade, Item1.EnhanceLevel, Item1.NumberBreakLimit, Item1.ItemId };
        int[] compare = new int[(int)SortType.MAX] { item2.Grade, Item2.EnhanceLevel, Item2.NumberBreakLimit, Item2.ItemId };

        for (int i = 0; i < checking.Length; i++)
        {
            if (checking[i] > compare[i])
            {
                return -1;
            }
            else if (checking[i] < compare[i])
            {
                return 1;
            }
        }

        return 0;
    }


	/// <summary>
	/// Removes the highlight from the previous pick before highlighting the new one, so only one
	/// item stays selected.
	/// </summary>
	void SelectItem(ListItemInGameRelay item)
	{
        if(selectitem != null)
        {
            selectitem.OnOffSelect(false);
        }

		selectitem = item;
		item.OnOffSelect (true);
	}
}
