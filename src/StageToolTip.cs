/*
 * Shows an item tooltip popup next to the pointer. Opening it with an item fills the icon, type,
 * owned count, name and description, then places the panel relative to the current touch or mouse
 * position. Labels are localised once in init. OnDisable clears the item-specific parts, so a
 * reused popup starts blank. The close button closes the popup and reports "No" to the opener's
 * callback.
 */
using System;
using System.Collections;
using RennoTro;
using static RennoTro.UTIL;
using static TangentFramework.HttpNetwork;
using UnityEngine;
using UnityEngine.UI;

public class StageToolTip : Stage
{
    /// <summary>
    /// Reference screen width. Screen.width divided by this value gives the ratio used to size the
    /// panel offset.
    /// </summary>
    private const int DefulatWidth = 1440;

    public Image sp_img_CharIcon { get; set; }
    public Text sp_txt_typeTitle { get; set; }
    public Text sp_txt_typeName { get; set; }
    public Text sp_txt_HaveTitle { get; set; }
    public Text sp_txt_HaveCount { get; set; }
    public Text sp_txt_ItemName { get; set; }
    public Text sp_txt_ItemInfo { get; set; }

    public Image sp_img_BG { get; set; }
    public Image sp_img_ItemFrame { get; set; }
    public Image sp_img_ItemIcon { get; set; }

    private ItemInfo UserItemInfo;
    // Use this for initialization
    public override void init()
    {
        LocalInit();
    }


    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        if (hash.ContainsKey("Iteminfo"))
        {
            UserItemInfo =(ItemInfo) hash["Iteminfo"];
            SettingUI();
        }        

        float PosY = 0f;

        if (hash.ContainsKey("PosY"))
        {
            PosY = (float)hash["PosY"];
        }        

        Canvas cs = gameObject.transform.parent.GetComponent<Canvas>();

        float _Ratio = Screen.width / ((float)DefulatWidth);

        Vector2 localPoint = new Vector2();

        RectTransform rect = cs.GetComponent<RectTransform>();

        float width = sp_img_BG.rectTransform.rect.width * cs.scaleFactor;
        float height = sp_img_BG.rectTransform.rect.height * cs.scaleFactor;

        // Uses the first active touch, or the mouse position when there are no touches.
        localPoint = Camera.main.ScreenToWorldPoint(Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition);
        // Converts the pointer to world space with the main camera, back to screen space with the
        // canvas camera, and then into the canvas rectangle's local coordinates.
        localPoint = RectTransformUtility.WorldToScreenPoint(cs.worldCamera, localPoint);

        Vector2 outPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(cs.transform as RectTransform, localPoint, cs.worldCamera, out outPoint);

        // Offsets use the background size scaled by the screen ratio and divided by the canvas
        // scale factor. For example, a 600-wide panel on a 2880-pixel screen (ratio 2) with scale
        // factor 2 gives a width of 600.
        width = sp_img_BG.rectTransform.rect.width * _Ratio / cs.scaleFactor;
        height = sp_img_BG.rectTransform.rect.height * _Ratio / cs.scaleFactor;

        // Within 50 units of the canvas centre the panel sits straight below the pointer. Left of
        // that it shifts right by two thirds of its width, and right of that it shifts left. For
        // example, pointer x -300 with width 600 gives x = -300 + 600 - 200 = 100.
        if (outPoint.x < 50f && outPoint.x > -50f)
        {
            transform.localPosition = new Vector2(outPoint.x, outPoint.y - height);
        }
        else if (outPoint.x < 0f)
        {
            transform.localPosition = new Vector2(outPoint.x + width - (width / 3f), outPoint.y - height);
        }
        else
        {
            transform.localPosition = new Vector2(outPoint.x - width + (width/3f), outPoint.y - height);
        }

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
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                    if (PopupCallback != null)
                    {
                        PopupCallback("No");
                    }
                }
                break;
        }
    }

    void SettingUI()
    {
        ItemInfo ItemData = MonoSingleton<ItemTableMgr>.instance.GetItemData(UserItemInfo.ItemId);

        // Items with ids from 150001 up to, but not including, 200001 show the character icon with
        // no frame. All other items show the frame tinted by grade.
        if (ItemData.ItemId >= 150001 && ItemData.ItemId < 200001)
        {
            sp_img_CharIcon.gameObject.SetActive(true);
            sp_img_ItemFrame.gameObject.SetActive(false);

        }
        else
        {
            sp_img_CharIcon.gameObject.SetActive(false);
            sp_img_ItemFrame.gameObject.SetActive(true);
            StageLobby.instance.SetIcon_ItemIconColorSet_Handler(ItemData.Grade, sp_img_ItemFrame);
        }

        sp_img_ItemIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(ItemData.Icon);
        // Both icon images get the same sprite, so whichever one is active shows it.
        sp_img_CharIcon.sprite = sp_img_ItemIcon.sprite;
        sp_txt_typeName.text = ItemData.ItemTypeName;
        PlayerData.UserItem UseItem = MonoSingleton<PlayerData>.instance.GetUserItem(UserItemInfo.ItemId);
        // The owned count depends on the passed item's type. Currency types read the player's
        // totals; any other type reads the owned item entry and shows 0 when the player has none.
        switch (UserItemInfo.ItemType)
        {
            case ItemTableMgr.ItemInfo_ItemType.Cash:
                {
                    sp_txt_HaveCount.text = MonoSingleton<PlayerData>.instance.Cash.ToString();
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.Coin:
                sp_txt_HaveCount.text = MonoSingleton<PlayerData>.instance.Coin.ToString();
                break;
            case ItemTableMgr.ItemInfo_ItemType.Stamina:
                {
                    sp_txt_HaveCount.text = MonoSingleton<PlayerData>.instance.Stamina.ToString();
                }
                break;
            default:
                {
                    if (UseItem != null)
                    {
                        sp_txt_HaveCount.text = UseItem.Number.ToString();
                    }
                    else
                    {
                        sp_txt_HaveCount.text = "0";
                    }
                }
                break;
        }
        sp_txt_ItemName.text = ItemData.Name;
        sp_txt_ItemInfo.text = ItemData.Description;
    }

    private void LocalInit()
    {
        sp_txt_typeTitle.text = LocalizationMgr.GetMessage(11600);
        sp_txt_HaveTitle.text = LocalizationMgr.GetMessage(11601);
    }

    void OnDisable()
    {
        // Skipped while the UI properties are unassigned. Only item-specific parts are cleared;
        // the localised titles set in LocalInit stay.
        if (sp_txt_HaveTitle != null)
        {
            sp_img_CharIcon.gameObject.SetActive(false);
            sp_img_ItemFrame.gameObject.SetActive(false);
        
            sp_txt_typeName.text = string.Empty;
            sp_txt_HaveCount.text = string.Empty;
            sp_txt_ItemName.text = string.Empty;
            sp_txt_ItemInfo.text = string.Empty;
        }
    }
}
