/*
 * Shows the detail popup for one treasure item. OnPopupOpened reads an optional user item, table
 * item and evolve flag from the hashtable. DetailSet then fills the name, icon, grade look,
 * collect-method text and equipped effect, and SetTreasureScroll fills the evolve-from panel. When
 * a user item was passed, the item definition comes from the item table by its id; otherwise the
 * passed ItemInfo is used. The evolve flag switches the name and icon to their evolved forms and
 * hides the evolve-from panel. Labels are localized once in init, apart from each opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using RennoTro;

public class StagePopupTreasureBookDetail : Stage
{
	#region Private Member

	/// <summary>
	/// When non-null, this takes priority over m_ItemInfo: the item is looked up in the table by
	/// this entry's ItemId.
	/// </summary>
	private PlayerData.UserTreasureItem m_UserIteminfo;

    private ItemInfo m_ItemInfo;

    /// <summary>
    /// Set only when the hashtable has an "IsEvolve" entry. Otherwise it keeps the value from an
    /// earlier opening, which is false at first.
    /// </summary>
    private bool IsEvolve;

	private ListItemManager<ListItemTreasure> m_itemList = new ListItemManager<ListItemTreasure>();

	#endregion


    /* **********************************************************************************
     * SP : SetProperty
     * **********************************************************************************/
    #region SetProperty

    public Text sp_txt_Title { get; set; }

    public Text sp_txt_CollectionTitle { get; set; }

    public Text sp_txt_CollectionInfo { get; set; }

    public Text sp_txt_EvolvedFromeTitle { get; set; }

    public GameObject sp_obj_itemholder { get; set; }

    public Image sp_img_Frame { get; set; }

    public Image sp_img_Icon { get; set; }

    public Text sp_txt_Name { get; set; }

    public Text sp_txt_EquippedEffectTitle { get; set; }

    public Text sp_txt_EquippedEffectInfo { get; set; }

    public GameObject sp_obj_EvolveMark { get; set; }

    public Image sp_img_EvolveFrame { get; set; }

    public Image sp_img_EvolveIcon { get; set; }

    public GameObject sp_obj_EvolveMarkMini { get; set; }

    public GameObject sp_obj_EvolveFrom { get; set; }

    public GameObject sp_obj_ScrollContent { get; set; }

    #endregion

    public override void init()
    {
        LocalInit();
    }

    public override void OnPopupOpened(Hashtable hash, System.Action<string> callback)
    {
        // Each key is optional. A missing key leaves its field as it was, so values can carry over
        // between openings.
        if (hash.ContainsKey("UserItemInfo") == true)
        {
            m_UserIteminfo = (PlayerData.UserTreasureItem)hash["UserItemInfo"];
        }

        if (hash.ContainsKey("ItemInfo") == true)
        {
            m_ItemInfo = (ItemInfo)hash["ItemInfo"];
        }

        if (hash.ContainsKey("IsEvolve") == true)
        {
            IsEvolve = (bool)hash["IsEvolve"];
        }

        // This must run after all three fields are read, because DetailSet and SetTreasureScroll
        // choose the item source and the evolved look from them.
        DetailSet();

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
            case "Button_Close":
                {
                    MonoSingleton<StageMgr>
                        .instance
                        .CloseCurPopup(true, true);

                    if (PopupCallback != null)
                        PopupCallback("No");
                }
                break;
        }
    }



    #region Private Method


    /// <summary>
    /// 로컬 번역
    /// </summary>
    private void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10300);
        sp_txt_CollectionTitle.text = LocalizationMgr.GetMessage(10377);
        sp_txt_EvolvedFromeTitle.text = LocalizationMgr.GetMessage(10378);
        sp_txt_EquippedEffectTitle.text = LocalizationMgr.GetMessage(10336);
    }

    private void DetailSet()
    {
        // Resets the scroll content's local y to 0 and keeps x, so each opening starts from the
        // same scroll offset.
        sp_obj_ScrollContent.transform.localPosition =
               new Vector2(
                   sp_obj_ScrollContent.transform.localPosition.x, 0);

        ItemInfo info;
      
        // Example: with a user item whose ItemId is 500, the row for 500 is loaded from
        // ItemTableMgr. With no user item, the ItemInfo passed in is shown as is.
        if (m_UserIteminfo != null)
        {
            info = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_UserIteminfo.ItemId);
        }
        else
        {
            info = m_ItemInfo;
        }

        List<ItemAbilityInfo> iteminfo =
                info.ListItemAbility;

        // The lobby handler receives the grade together with the frame image and name text, and
        // sets their look from it.
        StageLobby.instance.SetIcon_ItemIconColorSet_Handler(info.Grade ,sp_img_Frame , sp_txt_Name);

        // Hidden first and shown below only for the evolve case, so a mark from an earlier evolved
        // opening does not stay visible.
        sp_obj_EvolveMark.SetActive(false);

        sp_txt_Name.text = info.Name;

        sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(info.Icon);

        // Overrides the plain name and icon set just above with the evolved ones.
        if (IsEvolve == true)
        {
            sp_obj_EvolveMark.SetActive(true);

            sp_txt_Name.text = info.EvolveName;

            sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(info.EvloveIcon);
        }



        // Cleared first so the text stays empty, rather than stale, when StageLobby.instance is
        // null.
        sp_txt_CollectionInfo.text = string.Empty;

        if (StageLobby.instance != null)
        {
            sp_txt_CollectionInfo.text = StageLobby.instance.GetCollectMethod_Item_Handler(info, "<color=#401F0AFF><size=24>▶</size></color>");
        }
     

        // Both item sources and the evolve flag are passed on, so the effect text is chosen by the
        // same inputs as the rest of the popup.
        StageSetTreasure.instance.SetEquippedEffect(StageLobby.SortStringTextSize.TreasureDetailBook, sp_txt_EquippedEffectInfo, IsEvolve, m_UserIteminfo, m_ItemInfo, 35);

        SetTreasureScroll();
    }

    /// <summary>
    /// Resolves the item the same way DetailSet does and shows its evolved icon in the small evolve
    /// frame.
    /// </summary>
    private void SetTreasureScroll()
    {
        ItemInfo info;
        if (m_UserIteminfo != null)
        {
            info = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_UserIteminfo.ItemId);
        }
        else
        {
            info = m_ItemInfo;
        }

        StageLobby.instance.SetIcon_ItemIconColorSet_Handler(info.Grade, sp_img_EvolveFrame);

        sp_img_EvolveIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(info.EvloveIcon);

        // These four objects are shown only when not evolved. For example, IsEvolve false shows
        // the evolve-from panel; true hides all four.
        sp_img_EvolveFrame.gameObject.SetActive(!IsEvolve);

        sp_obj_EvolveMarkMini.SetActive(!IsEvolve);

        sp_obj_EvolveFrom.SetActive(!IsEvolve);

        sp_obj_itemholder.SetActive(!IsEvolve);
    }
    #endregion

}
