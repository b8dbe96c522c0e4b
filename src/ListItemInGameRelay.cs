/*
 * Shows one character portrait in a relay selection list, with its enhance level and a greyed
 * "played" state. SetItemInfo stores the character and redraws only once the image reference
 * exists. Clicking the portrait passes this item to StageInGameRelay's static handler unless the
 * character is marked as played. Played characters use the icon name with a "dis" suffix, and all
 * others use "nr".
 */
#region using

using RennoTro;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class ListItemInGameRelay : ListItem
{
	private PlayerData.UserCharacterItem CharacterItemInfo = null;
	private bool OnPlayedCharacter = false;

	public Image sp_img_charimg
	{ get; set; }

	public Text sp_txt_Level
	{ get; set; }

	public Text sp_txt_PlayedTitle
	{ get; set; }

	public GameObject sp_obj_Select
	{ get; set; }

	public override void init()
	{
		sp_txt_PlayedTitle.text = LocalizationMgr.GetMessage(11500);
		OnOffSelect(false);
	}

	public override void OnListItemActivated()
	{
		SettingUI();
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		switch (go.name)
		{
			case "sp_img_charimg":
				if (!OnPlayedCharacter && StageInGameRelay.Set_SelectItem_Handler != null)
				{
					StageInGameRelay.Set_SelectItem_Handler(this);
				}
				break;
		}
	}

	public void SetItemInfo(PlayerData.UserCharacterItem info)
	{
		CharacterItemInfo = info;
		if (sp_img_charimg != null)
		{
			SettingUI();
		}
	}

	/// <summary>
	/// Requires SetItemInfo to have run first, because CharacterItemInfo is null until then.
	/// </summary>
	private void SettingUI()
	{
		ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(CharacterItemInfo.ItemId);
		if (OnPlayedCharacter)
		{
			sp_img_charimg.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemInfo.Icon + "dis");
		}
		else
		{
			sp_img_charimg.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemInfo.Icon + "nr");
		}
		sp_txt_PlayedTitle.gameObject.SetActive(OnPlayedCharacter);
		sp_txt_Level.text = LocalizationMgr.GetMessage(10100, CharacterItemInfo.EnhanceLevel);
	}

	public void OnOffSelect(bool IsOn)
	{
		sp_obj_Select.SetActive(IsOn);
	}

	public int GetItemIndex()
	{
		return CharacterItemInfo.ItemId;
	}

	public bool GetOnPlayedCharacter()
	{
		return OnPlayedCharacter;
	}

	/// <summary>
	/// Only setting true triggers a redraw. Setting false changes the flag, but the greyed sprite
	/// stays until SettingUI runs again, for example on activation.
	/// </summary>
	public void SetOnPlayedCharacter(bool IsOn)
	{
		OnPlayedCharacter = IsOn;
		if (IsOn && sp_img_charimg != null)
		{
			SettingUI();
		}
	}
}
