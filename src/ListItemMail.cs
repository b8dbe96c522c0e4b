/*
 * A scrolling-list row that shows one mail from the player's mailbox: the reward's icon and name,
 * a countdown until the mail expires, and a Collect or Use button depending on whether the list
 * holds normal or draw mails. SyncItemData stores the mail, index and type and redraws the row
 * through SetItemMailData, while Update rewrites the countdown every frame. Collect claims the
 * mail with ReceiveMail, shows a reward popup, then runs the player-data reloads chained into
 * _mainReceive before asking StageMail._RefreshMail to refresh the row. Use claims a draw mail the
 * same way, then plays a box effect or opens a result popup for each drawn item. init has to run
 * before a Use click, because it creates the effect objects the draw path animates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;
using static TangentFramework.HttpNetwork;
using System;
using static CustomNetwork;

public class ListItemMail : RennoTro.ListItem
{

    #region RefereneceObject



    public Image sp_img_Icon { get; set; }

    public Image sp_img_CharIcon { get; set; }

    public Text sp_txt_Title { get; set; }

    public Text sp_txt_RemainTime { get; set; }

    public Text sp_txt_RewardType { get; set; }

    public Text sp_txt_RewardName { get; set; }

    public Button sp_btn_Collect { get; set; }

    public Text sp_txt_CollectBtnTitle { get; set; }

    public Button sp_btn_Use { get; set; }

    public Text sp_txt_UseBtnTitle { get; set; }

    public GameObject sp_obj_TiKetGacha { get; set; }
    public Image sp_img_TiKetImg { get; set; }
    #endregion

    /// <summary>
    /// The mail this row currently shows. It stays null until SyncItemData runs, and while it is
    /// null Update returns at once and SetItemMailData leaves every widget unchanged.
    /// </summary>
    PlayerData.UserMail itemData = null;

    /// <summary>
    /// Row position handed back to StageMail._RefreshMail, so the owning list knows which row to
    /// update.
    /// </summary>
    public int _index = 0;


    /// <summary>
    /// Draw selects the gacha-table lookup and the Use button; Nomal selects the item-table lookup
    /// and the Collect button.
    /// </summary>
    StageMail.MailType MailType;

    /// <summary>
    /// Local expiry moment. DateTime.MinValue means "not computed yet", and the next Update then
    /// derives it from the mail's ReceiveLimit seconds.
    /// </summary>
    DateTime remainTime;

    /// <summary>
    /// Both effect objects are obtained once in init and passed to GachaEffectStart; child parts of
    /// BoxEffect are switched on for each drawn box.
    /// </summary>
    GameObject BoxEffect;
    GameObject WhilteEffect;

    /// <summary>
    /// Matches the PlayerDataMgr list-reload methods that ItemRefresh chains together; each of them
    /// reports its own result through the callback it is given.
    /// </summary>
    public delegate void Receive(AbstractPlayerDataStream.OnResult resultFunc);
    /// <summary>
    /// Multicast chain built for each claim. It is reset to null before the chain is built, so
    /// reloads from an earlier claim never run again.
    /// </summary>
    Receive _mainReceive = null;

    /// <summary>
    /// Fetches the box and white-out effects from StageLobby at fixed positions and scales, then
    /// sets the button captions; StageLobby.instance must exist by this point.
    /// </summary>
    public override void init()
    {
        BoxEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler("UI_Box", new Vector3(0.9f, 14.2f, 77.7f), new Vector3(5f, 5f, 5f));
        WhilteEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler("FX_white_out_ingame", new Vector3(0f, 12.7f, 0f), Vector3.one);

        // Set Lolcalization 
        LocalInit();
    }

    /// <summary>
    /// Redraws the row from the stored mail whenever the list activates it.
    /// </summary>
    public override void OnListItemActivated()
    {
        SetItemMailData();

    }

    /// <summary>
    /// Only a different mail object (compared by reference) clears remainTime, so re-syncing the
    /// same mail keeps its running countdown, while a new mail restarts it from ReceiveLimit on the
    /// next Update.
    /// </summary>
    public void SyncItemData(int index, PlayerData.UserMail item,StageMail.MailType type)
    {
        if (this.itemData != item)
            this.remainTime = DateTime.MinValue;
        this.itemData = item;
        this._index = index;
        this.MailType = type;
        SetItemMailData();
    }

    /// <summary>
    /// Needs the UI references to be bound (sp_txt_Title is the one checked) and a mail to be set.
    /// Only the first gift in giftList is displayed: a gift of item 150010 with Number 3 shows that
    /// item's name followed by " X 3", inside the character icon frame.
    /// </summary>
    public void SetItemMailData()
    {
        if (sp_txt_Title != null)
        {
            if (itemData != null)
            {
                // 보상 타입 결정(Comment) 텍스트가 있으면 우선 그것으로 표현
                if (itemData.TextId > 0)
                {
                    // TextId is offset by 9900 into the localization table, so a TextId of 5 reads
                    // message 9905.
                    sp_txt_RewardType.text = LocalizationMgr.GetMessage(9900 + itemData.TextId);
                }
                else
                {
                    sp_txt_RewardType.text = itemData.Text;
                }

                sp_txt_Title.text = itemData.NickName;

                if (itemData.giftList.Count != 0)
                {
                    sp_txt_RewardName.gameObject.SetActive(true);

                    ItemInfo _itemInfo = null;
                    GachaInfo _gachaInfo = null;

                    string _strName = string.Empty;
                    // Any MailType other than Draw or Nomal leaves the name empty and the icons as
                    // they were.
                    switch (MailType)
                    {
                        case StageMail.MailType.Draw:
                            _gachaInfo = MonoSingleton<GachaTableMgr>.instance.GetGachaInfo(itemData.giftList[0].ItemId);
                            sp_img_CharIcon.gameObject.SetActive(false);
                            Image _gachaTiketImg = null;
                            // Ticket-priced gachas draw their icon into the separate ticket frame
                            // and hide the plain icon; every other price type uses sp_img_Icon.
                            if (_gachaInfo.PriceType == ItemTableMgr.ItemInfo_ItemType.TiketGacha)
                            {
                                _gachaTiketImg = sp_img_TiKetImg;
                            }
                            else
                            {
                                _gachaTiketImg = sp_img_Icon;
                            }
                            sp_obj_TiKetGacha.SetActive(_gachaInfo.PriceType == ItemTableMgr.ItemInfo_ItemType.TiketGacha);
                            sp_img_Icon.gameObject.SetActive(!(_gachaInfo.PriceType == ItemTableMgr.ItemInfo_ItemType.TiketGacha));
                            _gachaTiketImg.sprite = DataMgr.instance.GetSprite(_gachaInfo.Icon);
                            _strName = _gachaInfo.Name;
                            break;
                        case StageMail.MailType.Nomal:
                            _itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(itemData.giftList[0].ItemId);
                            sp_obj_TiKetGacha.SetActive(false);
                            // Ids from 150001 up to 200000 get the character icon frame; 200001
                            // itself falls outside the strict upper bound and uses the plain icon.
                            if (itemData.giftList[0].ItemId >= 150001 && itemData.giftList[0].ItemId < 200001)
                            {
                                sp_img_CharIcon.sprite = DataMgr.instance.GetSprite(_itemInfo.Icon);
                                sp_img_CharIcon.gameObject.SetActive(true);
                                sp_img_Icon.gameObject.SetActive(false);
                            }
                            else
                            {
                                sp_img_Icon.sprite = DataMgr.instance.GetSprite(_itemInfo.Icon);
                                sp_img_CharIcon.gameObject.SetActive(false);
                                sp_img_Icon.gameObject.SetActive(true);
                            }
                            _strName = _itemInfo.Name;
                            break;
                    }


                    sp_txt_RewardName.text = _strName + " X " + itemData.giftList[0].Number;

                    // The type decides which single button is shown: Nomal shows Collect, Draw
                    // shows Use.
                    sp_btn_Collect.gameObject.SetActive(MailType == StageMail.MailType.Nomal);
                    sp_btn_Use.gameObject.SetActive(MailType == StageMail.MailType.Draw);
                    
                    
                }
                else
                {
                    // With no gifts, the reward name, the plain item icon and both buttons are
                    // hidden, so the row shows only its text.
                    this.sp_txt_RewardName.gameObject.SetActive(false);
                    this.sp_img_Icon.gameObject.SetActive(false);
                    this.sp_btn_Collect.gameObject.SetActive(false);
                    this.sp_btn_Use.gameObject.SetActive(false);
                }

            }

        }

     
    }

    private void LocalInit()
    {
        // Button captions come from localization messages 11000 and 11001.
        sp_txt_CollectBtnTitle.text = LocalizationMgr.GetMessage(11000);
        sp_txt_UseBtnTitle.text = LocalizationMgr.GetMessage(11001);
    }


    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "sp_btn_Collect":
                // When the gift is social points and its Number would push the player past the
                // configured MaxSocialPoint, a confirmation comes first. For example, with 95 held
                // and a maximum of 100, a gift of 10 takes the confirm path, while a gift of 5 is
                // claimed directly.
                if (itemData.giftList[0].ItemId == ITEMINFO_DB.IID_SOCIALPOINT && MonoSingleton<PlayerData>.instance.m_SocialPoint + itemData.giftList[0].Number > MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxSocialPoint"))
                {
                    SocialMaxCheck();
                }
                else
                {
                    GetMail();
                }
                break;
            case "sp_btn_Use":
                DrawMailUse();
                break;
        }
    }

    /// <summary>
    /// Opens a two-button popup with message 50070. Only a "Yes" answer claims the mail and closes
    /// the current popup; any other answer leaves the mail unclaimed.
    /// </summary>
    private void SocialMaxCheck()
    {
        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                                    UTIL.Hash("Type", "TweBtn",
                                            "Text", LocalizationMgr.GetMessage(50070)),
                                             new Action<string>((str) =>
                                            {
                                                if (str == "Yes")
                                                {
                                                    GetMail();
                                                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true,true);
                                                }
                                            }), false);
    }

    /// <summary>
    /// Claims the mail on the server by its UID; a failed call does nothing. On success it opens
    /// the reward-list popup with a one-element list holding this mail. If that popup answers "No"
    /// and the player's level is now above StageMail.OldPlayerLevel, the level-up popup follows.
    /// </summary>
    private void GetMail()
    {
        List<PlayerData.UserMail> maillist = new List<PlayerData.UserMail>();
        maillist.Add(itemData);
        MonoSingleton<PlayerDataMgr>.instance.ReceiveMail(itemData.UID, new AbstractPlayerDataStream.OnResult((Packet p, bool success) =>
        {
            if (success)
            {
                MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupRewardList",
                                                    UTIL.Hash("Type", maillist),
                                                     new Action<string>((str) =>
                                                    {
                                                        if(str == "No" && StageMail.OldPlayerLevel < PlayerData.instance.PlayerLevel)
                                                        {
                                                            MonoSingleton<StageMgr>.instance.OpenPopup("StagePlayerLevelUp",null,
                                                    new Action<string>((str2) =>
                                                    {
                                        
                                                    }), false);
                                                        }
                                                    }), false);

                // The item type of the first gift alone decides which lists to reload. An id
                // missing from the item table skips reloading and goes straight to refreshing the
                // row.
                ItemInfo _itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(itemData.giftList[0].ItemId);
                _mainReceive = null;

                if (_itemInfo != null)
                {
                    this.ItemRefresh(_itemInfo, itemData.giftList[0].Number);
                }

                // When a reload was chained, the row refresh waits for the reload's callback and
                // runs only if it reports success. Otherwise the row refreshes at once.
                if(_mainReceive != null)
                {
                    _mainReceive(new AbstractPlayerDataStream.OnResult((Packet p2, bool success2) =>
                    {
                        if (success2)
                        {
                            if (StageMail._RefreshMail != null)
                            {
                                // Passes 0 as the UID argument, whereas expiry in Update passes
                                // the mail's own UID.
                                StageMail._RefreshMail(_index, 0, this.gameObject);
                            }

                        }


                    }));
                }
                else
                {
                    if (StageMail._RefreshMail != null)
                    {
                        StageMail._RefreshMail(_index, 0, this.gameObject);
                    }
                }
            }

        }));
    }

    /// <summary>
    /// Maps an item type to the PlayerDataMgr reload that covers it and appends that reload to
    /// _mainReceive; unlisted types add nothing. Treasure also reports a CollectCount_Treasures
    /// behavior with the item id and count. Every call appends, so two items of the same type add
    /// the same reload twice.
    /// </summary>
    private void ItemRefresh(ItemInfo info,int count)
    {
        switch (info.ItemType)
        {
                
            case ItemTableMgr.ItemInfo_ItemType.Treasure:
                _mainReceive += MonoSingleton<PlayerDataMgr>.instance.GetTreasureList;
                MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.CollectCount_Treasures, count, info.ItemId, string.Empty, true);
                break;
            case ItemTableMgr.ItemInfo_ItemType.Material:
                _mainReceive += MonoSingleton<PlayerDataMgr>.instance.GetMaterialList;
                break;
            case ItemTableMgr.ItemInfo_ItemType.Character:
                _mainReceive += MonoSingleton<PlayerDataMgr>.instance.GetCharacterList;
                break;
            case ItemTableMgr.ItemInfo_ItemType.ConsumableItem:
            case ItemTableMgr.ItemInfo_ItemType.ExpPotion:
                _mainReceive += MonoSingleton<PlayerDataMgr>.instance.GetConsumableItemList;
                break;
        }
    }

    /// <summary>
    /// Claims a draw mail. On success the packet is cast to MailList, whose getitemlist carries the
    /// drawn item ids and counts as two parallel lists, each converted by ConvertToIntList.
    /// </summary>
    private void DrawMailUse()
    {
        MonoSingleton<PlayerDataMgr>.instance.ReceiveMail(itemData.UID, new AbstractPlayerDataStream.OnResult((Packet p, bool success) =>
        {
            if (success)
            {
                CustomNetwork.MailList _maillist = (object)p as CustomNetwork.MailList;

                int[] itemIndex = TangentFramework.Utils.ConvertToIntList(_maillist.getitemlist.ItemId);
                int[] itemCount = TangentFramework.Utils.ConvertToIntList(_maillist.getitemlist.Count);
                List<ItemInfo> infolist = new List<ItemInfo>();
                _mainReceive = null;
                for (int i = 0; i < itemIndex.Length; i++)
                {
                    ItemInfo _itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(itemIndex[i]);
                    // The item is added before the null check, so infolist keeps one entry per
                    // drawn id, including null entries, and its indices stay aligned with
                    // itemCount.
                    infolist.Add(_itemInfo);
                    if (_itemInfo == null)
                    {
                        continue;
                    }
                    ItemRefresh(_itemInfo, itemCount[i]);
                }


                if(_mainReceive != null)
                {
                    // pending counts the chained reloads, so the effects run once, after every
                    // reload has called back, and only if at least one of them succeeded. For
                    // example, a treasure plus material chain starts at 2; a success followed by a
                    // failure still runs the effects on the second callback.
                    int pending = _mainReceive.GetInvocationList().Length;
                    bool anySuccess = false;
                    _mainReceive(new AbstractPlayerDataStream.OnResult((Packet p2, bool success2) =>
                    {
                        if (success2) anySuccess = true;
                        if (--pending == 0 && anySuccess)
                        {
                            for (int i = 0; i < infolist.Count; i++)
                            {
                                // The comparison uses the mail's first gift id rather than the
                                // drawn item. When that id is at most UseMailGachaEffectMaxNumber,
                                // the box animation plays; otherwise a result popup opens for each
                                // item.
                                if (itemData.giftList[0].ItemId <= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("UseMailGachaEffectMaxNumber"))
                                {
                                    // Every child path ends with the gift id, so each such id
                                    // needs matching parts under BoxEffect.
                                    GameObject Effect_BoxTop = this.BoxEffect.transform.FindChild("UI_box/Dummy002/Dummy003/UI_box_basic_up" + itemData.giftList[0].ItemId).gameObject;
                                    GameObject Effect_BoxSkull = this.BoxEffect.transform.FindChild("UI_box/Dummy002/Dummy004/UI_box_basic_skull" + itemData.giftList[0].ItemId).gameObject;
                                    GameObject Effect_BoxHandle = this.BoxEffect.transform.FindChild("UI_box/Dummy002/Dummy005/UI_box_basic_handle" + itemData.giftList[0].ItemId).gameObject;
                                    GameObject Effect_BoxR = this.BoxEffect.transform.FindChild("UI_box/Dummy002/Dummy006/UI_box_basic_skull_R" + itemData.giftList[0].ItemId).gameObject;
                                    GameObject Effect_BoxL = this.BoxEffect.transform.FindChild("UI_box/Dummy002/Dummy007/UI_box_basic_skull_L" + itemData.giftList[0].ItemId).gameObject;
                                    GameObject Effect_Gold = this.BoxEffect.transform.FindChild("UI_box/Dummy002/Dummy008/UI_box_basic_gold" + itemData.giftList[0].ItemId).gameObject;
                                    GameObject Effect_BoxDown = this.BoxEffect.transform.FindChild("UI_box/Dummy002/UI_box_basic_down" + itemData.giftList[0].ItemId).gameObject;
    
                                    List<GameObject> GachaDiffrentEffect_Hanlder = new List<GameObject>();
    
                                    GachaDiffrentEffect_Hanlder.Add(Effect_BoxTop);
                                    GachaDiffrentEffect_Hanlder.Add(Effect_BoxSkull);
                                    GachaDiffrentEffect_Hanlder.Add(Effect_BoxHandle);
                                    GachaDiffrentEffect_Hanlder.Add(Effect_BoxR);
                                    GachaDiffrentEffect_Hanlder.Add(Effect_BoxL);
                                    GachaDiffrentEffect_Hanlder.Add(Effect_Gold);
                                    GachaDiffrentEffect_Hanlder.Add(Effect_BoxDown);
    
                                    // All seven parts are switched on before the list is handed to
                                    // GachaEffectStart.
                                    for (int z = 0; z < GachaDiffrentEffect_Hanlder.Count; ++z)
                                    {
                                        GachaDiffrentEffect_Hanlder[z].SetActive(true);
                                    }
    
                                    MonoSingleton<PlayerData>.instance.GachaEffectStart(BoxEffect, WhilteEffect, infolist[i], itemCount[i], StageMail.m_GetBackGround(), GachaDiffrentEffect_Hanlder, true);
    
                                }
                                else
                                {
                                    MonoSingleton<StageMgr>.instance.OpenPopup("StageGachaAndUnLockResult",
                                                                               UTIL.Hash("Type", infolist[i],
                                                                                        "Count", itemCount[i],
                                                                                        "ResultType", "Gacha"),
                                                                                         new Action<string>((str) =>
                                                                                        {
                                                                                        }), false);
                                }
                            }
                            if (StageMail._RefreshMail != null)
                            {
                                StageMail._RefreshMail(_index, 0, this.gameObject);
                            }

                        }

                    }));
                }
                else
                {
                    // With nothing chained, because none of the drawn items has a listed type,
                    // only the first drawn item gets a result popup.
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageGachaAndUnLockResult",
                                                                   UTIL.Hash("Type", infolist[0],
                                                                                        "Count", itemCount[0],
                                                                                        "ResultType", "Gacha"),
                                                                                         new Action<string>((str) =>
                                                                                         {
                                                                                         }), false);

                    // A ChangeItem value of 1 adds a one-button notice, message 50093, naming the
                    // first item and its count.
                    if (_maillist.getitemlist.ChangeItem == 1)
                    {
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                                        UTIL.Hash("Type", "OneBtn",
                                                "Text", LocalizationMgr.GetMessage(50093, infolist[0].Name, itemCount[0])),
                                                 new Action<string>((str) =>
                                                {
                                                }), false);
                    }
                    if (StageMail._RefreshMail != null)
                    {
                        StageMail._RefreshMail(_index, 0, this.gameObject);
                    }
                }
            }
        }));
    }

    /// <summary>
    /// Runs every frame. The first time after a mail is set, remainTime becomes the local clock
    /// plus ReceiveLimit seconds. Expiry is detected either against server time or against the
    /// local clock; either way MailRefresh notifies the list and remainTime is reset, so the next
    /// frame computes it again.
    /// </summary>
    private void Update()
    {
        if(itemData == null)
        {
            return;
        }

        if(remainTime == DateTime.MinValue)
        {
            remainTime = System.DateTime.Now.AddSeconds(itemData.ReceiveLimit);
        }

        // The locally derived expiry is compared with PlayerData's server time, so a server clock
        // running ahead of the device ends the countdown early.
        if(remainTime < PlayerData.instance.m_ServerDateTime)
        {
            MailRefresh(itemData.UID);
            remainTime = DateTime.MinValue;
            return;
        }


        TimeSpan diff = remainTime - System.DateTime.Now;

        if (diff.TotalSeconds <= 0)
        {
            MailRefresh(itemData.UID);
            remainTime = DateTime.MinValue;
            return;
        }

        // 표시가 최소 1초 이상 남았을 경우
       int nHour   = diff.Hours;
       // These are TimeSpan components, not totals. A diff of 1 day 5 h 30 min shows message 10608
       // with 1 and 5; a diff of 45 min 20 s shows message 10611 with 45 and 20.
       int nMinute = diff.Minutes;
       int nDays = diff.Days;
       int nSecond = diff.Seconds;

       if (diff.TotalDays < 1)
       {
           // 24 시간 미만
           if (diff.Hours < 1)
           {
               if (diff.TotalMinutes < 1)
               {
                   //--------60 초 미만
                   sp_txt_RemainTime.text = LocalizationMgr.GetMessage(10610, nSecond);
               }
               else
               {
                   //--------60 초 이상
                   sp_txt_RemainTime.text = LocalizationMgr.GetMessage(10611, nMinute, nSecond);
               }
           }
           else
           {
               //--------60 분 이상
               sp_txt_RemainTime.text = LocalizationMgr.GetMessage(10609, nHour, nMinute);
           }
       }
       else
       {
           // 24 시간 이상
           sp_txt_RemainTime.text = LocalizationMgr.GetMessage(10608, nDays, nHour);
       }
    }

    /// <summary>
    /// Sends the expired mail's UID to the list-level refresh callback, together with the row index
    /// and this row's object.
    /// </summary>
    private void MailRefresh(long UId)
    {
        if (StageMail._RefreshMail != null)
        {
            StageMail._RefreshMail(_index, UId, this.gameObject); 
        }
    }
}
