/*
 * Shows the result popup after a character unlock or a gacha draw. OnPopupOpened reads the item,
 * count and result type from the hash, switches on the matching effects that init created, and
 * calls SettingUI, which fills either the character panel or the gacha panel; the gacha panel has
 * a treasure view and a generic item view. While a character result is up, the displayed lobby
 * character is swapped to the won one. ClearUI runs from the confirm buttons and from OnDisable,
 * hides everything and, when ChangeCharId is set, puts the player's current character back. init
 * must run before OnPopupOpened, because OnPopupOpened toggles the effect objects that init
 * creates.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
using DG.Tweening;
using TangentFramework;

public class StageGachaAndUnLockResult : Stage
{
    //인스펙터에서 받아올곳
    public enum ResultType
    {
        CharacterUnLock,
        Gacha,
        None
    };

    /// <summary>
    /// Local position handed to the lobby to place the displayed character parent while the unlock
    /// view is up.
    /// </summary>
    private Vector3 CharacterPos = new Vector3(0.02f,0.30f,0.17f); 
    public GameObject sp_obj_Character { get; set; }
    public Text sp_txt_CharTitle { get; set; }
    public Text sp_txt_CharName { get; set; }
    public Text sp_txt_CharInfo { get; set; }
    public Text sp_txt_CharBtnTitle { get; set; }

    public GameObject sp_obj_Gacha { get; set; }
    public GameObject sp_obj_Treasure { get; set; }
    public Text sp_txt_TreTitle { get; set; }
    public Image sp_img_Frame { get; set; }
    public Image sp_img_Icon { get; set; }
    public Text sp_txt_TreName { get; set; }
    public Text sp_txt_TreInfo { get; set; }
    public GameObject sp_obj_Mystery { get; set; }
    public Text sp_txt_MysteryTiTle { get; set; }
    public Image sp_img_ItemIcon { get; set; }
    public Image sp_img_CharIcon { get; set; }
    public Text sp_txt_MysName { get; set; }
    public Text sp_txt_MysCount { get; set; }
    public Text sp_txt_BtnTitle { get; set; }

    //임시변수
    private ResultType m_ResultType;
    private ItemInfo m_ItemInfo;
    private int m_ItemCount;

    GameObject resultEffect;
    GameObject GacharesultEffect;
    GameObject GetCharacterEffect;


    /// <summary>
    /// True when the result was requested as Gacha, and it stays true even if OnPopupOpened then
    /// switches the view to CharacterUnLock. It decides both whether a new-character notice is
    /// added and whether ClearUI restores the current character.
    /// </summary>
    bool ChangeCharId;

    public override void init()
    {  
        // The three effect objects are fetched once here and only toggled afterward. Their names
        // come from the string config table, and each gets its own position.
        resultEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(StringConfigTableMgr.instance.GetStringConfigData("CharBuyResultEffect"), new Vector3(1f, 3.5f, 1f), Vector3.one);
        GacharesultEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(StringConfigTableMgr.instance.GetStringConfigData("GachaResultEffect"), new Vector3(1f, 16.21f, 1f), Vector3.one);
        GetCharacterEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(StringConfigTableMgr.instance.GetStringConfigData("CharGetEffect"), new Vector3(1f, 16f, 1f), Vector3.one);

        LocalInit();
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        // A missing key leaves m_ItemInfo or m_ItemCount holding the value from the previous open.
        if (hash.ContainsKey("Type"))
        {
            m_ItemInfo = (ItemInfo)hash["Type"];
        }
        if (hash.ContainsKey("Count"))
        {
            m_ItemCount = (int)hash["Count"];
        }
        // The enum is parsed only when the string names a ResultType member; any other value skips
        // the whole setup, including the canvas sort.
        if (hash.ContainsKey("ResultType") && Utils.IsEnumParseName(typeof(ResultType), hash["ResultType"].ToString() ))
        {
            m_ResultType = (ResultType)Enum.Parse(typeof(ResultType), hash["ResultType"].ToString());
            if (m_ResultType != ResultType.None)
            {
                // Computed from the requested type before the override below. Example: Gacha with
                // a Character item gives ChangeCharId true and then the CharacterUnLock view, so a
                // new-character notice is added and the current character is restored on close.
                ChangeCharId = m_ResultType == ResultType.CharacterUnLock ? false : true;
                if(m_ItemInfo.ItemType == ItemTableMgr.ItemInfo_ItemType.Character)
                {
                    m_ResultType = ResultType.CharacterUnLock;
                }
                GacharesultEffect.SetActive(m_ResultType == ResultType.Gacha);
                GetCharacterEffect.SetActive(m_ResultType == ResultType.CharacterUnLock);
                resultEffect.SetActive(m_ResultType == ResultType.CharacterUnLock);
                SettingUI();
                // Writing None back into the caller's Hashtable means that reopening with the same
                // table parses None and only re-sorts the canvas.
                hash["ResultType"] = ResultType.None.ToString();
                PlayerData.instance.ActiveAnimation(false);
            }
            BuildUI.Instance.SetCanvasSortOder(gameObject.name);
        }
    }

    protected override void setVariable() { }
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_GachaConfirm":
                ClearUI();
                StageMgr.instance.CloseCurPopup(true);
                if (PopupCallback != null)
                {
                    PopupCallback("No");
                }
                break;
            case "Button_CharConfirm":
                ClearUI();
                // Clears the flag that SettingUI set for the unlock view; the ClearUI call above
                // has already restored the character if ChangeCharId was set.
                Active_CharacterController.CharacterGachaUnLock = false;
                if(GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
                {
                    // Only a Korea_Kakao build with at least one platform friend opens the boast
                    // popup after closing this one; every other case just closes.
                    if(PlayerData.instance.GetPlatformFriendList().Count > 0 && GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
                    {
                        StageMgr.instance.CloseCurPopup(true);
                        StageMgr.instance.OpenPopup("StageBoastRareCharacter", UTIL.Hash("Type", m_ItemInfo), (str) =>
                        {  
                        }, false);
                    }
                    else
                    {
                        StageMgr.instance.CloseCurPopup(true, false);
                    }
                }
                else
                {
                    StageMgr.instance.CloseCurPopup(true, false);
                }
                if (PopupCallback != null)
                {    
                    PopupCallback("No");
                
                }
                break;
        }
    }

    void LocalInit()
    {
        sp_txt_TreTitle.text  = LocalizationMgr.GetMessage(10373);
        sp_txt_MysteryTiTle.text = LocalizationMgr.GetMessage(10374);

        sp_txt_BtnTitle.text = LocalizationMgr.GetMessage(50033);
        sp_txt_CharTitle.text = LocalizationMgr.GetMessage(10234);
        sp_txt_CharBtnTitle.text = LocalizationMgr.GetMessage(50033);
    }

    void SettingUI()
    {
        switch(m_ResultType)
        {
            case ResultType.CharacterUnLock:
                // Swaps the displayed lobby character to the won item and moves its parent to
                // CharacterPos; ClearUI undoes the swap only when ChangeCharId is true.
                Active_CharacterController.SetCharacterIndex(m_ItemInfo.ItemId);
                Active_CharacterController.CharacterGachaUnLock = true;
                StageLobby.instance.setPosition_displayedCharacterParent_Handler(CharacterPos);

                if (ChangeCharId)
                {
                    UINotificationMgr.instance.AddNotive(UINotificationMgr.PopUpNoticeType.Character_BuyNew, m_ItemInfo.ItemId);
                }
                sp_obj_Character.SetActive(true);
                sp_obj_Gacha.SetActive(false);
                SettingCharacterResult();
                break;
            case ResultType.Gacha:
                sp_obj_Gacha.SetActive(true);
                sp_obj_Character.SetActive(false);
                SettingGachaResult();
                break;
        }
    }

    void SettingCharacterResult()
    {  
        sp_txt_CharName.text = m_ItemInfo.Name;
        sp_txt_CharInfo.text = m_ItemInfo.Description;
        
    }

    void SettingGachaResult()
    {
        // Treasure items get the treasure panel with frame tint, icon and description; every other
        // type gets the generic panel, which adds a count line.
        switch(m_ItemInfo.ItemType)
        {
            case ItemTableMgr.ItemInfo_ItemType.Treasure:
                sp_obj_Mystery.SetActive(false);
                StageLobby.instance.SetIcon_ItemIconColorSet_Handler(m_ItemInfo.Grade, sp_img_Frame,sp_txt_TreName);
                sp_txt_TreName.text = m_ItemInfo.Name;
                sp_img_Icon.sprite = DataMgr.instance.GetSprite(m_ItemInfo.Icon);
                sp_txt_TreInfo.text = m_ItemInfo.Description;
                sp_obj_Treasure.SetActive(true);
            break;
            default:
                sp_obj_Treasure.SetActive(false);
                // Ids from 150001 up to 200000 put the icon in the CharIcon image and all others
                // put it in ItemIcon, so 150001 uses CharIcon and 200001 uses ItemIcon. Only one
                // of the two images is left active.
                if (m_ItemInfo.ItemId >= 150001 && m_ItemInfo.ItemId < 200001)
                {
                    sp_img_CharIcon.gameObject.SetActive(true);
                    sp_img_ItemIcon.gameObject.SetActive(false);
                    sp_img_CharIcon.sprite = DataMgr.instance.GetSprite(m_ItemInfo.Icon);
                }
                else
                {
                    sp_img_CharIcon.gameObject.SetActive(false);
                    sp_img_ItemIcon.gameObject.SetActive(true);
                    sp_img_ItemIcon.sprite = DataMgr.instance.GetSprite(m_ItemInfo.Icon);
                }
                
                StageLobby.instance.SetIcon_ItemIconColorSet_Handler(m_ItemInfo.Grade, sp_img_Frame, sp_txt_MysName);
                sp_txt_MysName.text = m_ItemInfo.Name;
                // m_ItemCount is formatted into a localized message and appears only in this
                // generic view.
                sp_txt_MysCount.text = LocalizationMgr.GetMessage(10216, m_ItemCount);
                sp_obj_Mystery.SetActive(true);
            break;
        }
    }

    void ClearUI()
    {
        // Returns before touching anything when sp_obj_Character is unset.
        if (sp_obj_Character == null)
            return;
        
        sp_obj_Character.SetActive(false);
        sp_obj_Gacha.SetActive(false);
        sp_obj_Mystery.SetActive(false);
        sp_obj_Treasure.SetActive(false);
        resultEffect.SetActive(false);
        GacharesultEffect.SetActive(false);
        GetCharacterEffect.SetActive(false);

        // Restores the player's current character after a Gacha-requested result swapped the
        // display. ClearUI can run twice, from a confirm button and then from OnDisable; the
        // second pass sets the same state again.
        if (ChangeCharId)
        {
            Active_CharacterController.SetCharacterIndex(PlayerData.instance.GetCurCharacterID());
        }
    }

    void OnDisable()
    {
        ClearUI();

    }

}
