/*
 * A material cell in a list. Set shows the cell and stores an icon name and amount,
 * OnListItemActivated draws them, and Clear hides the cell and resets the stored values.
 */
using RennoTro;
using UnityEngine;
using UnityEngine.UI;

public class ListItemTreasureMaterial : ListItem
{
	private int m_ItemValue;

	private string m_IconName;

	public Image sp_img_MaterialImg
	{
		get;
		set;
	}

	public Text sp_txt_MeterialNnmber
	{
		get;
		set;
	}

	public override void init()
	{
	}

	public override void OnListItemActivated()
	{
		SetUIUpdate();
	}

	private void SetUIUpdate()
	{
		sp_img_MaterialImg.sprite = MonoSingleton<DataMgr>.instance.GetSprite(m_IconName);
		// The amount is formatted through a localized message, not written as a bare number.
		sp_txt_MeterialNnmber.text = LocalizationMgr.GetMessage(10216, m_ItemValue);
	}

	/// <summary>
	/// Only stores the values. The icon and amount text are written when the list calls
	/// OnListItemActivated.
	/// </summary>
	public void Set(ItemInfo item, int ItemValue)
	{
		base.gameObject.SetActive(true);
		m_ItemValue = ItemValue;
		m_IconName = item.Icon;
	}

	public void Clear()
	{
		base.gameObject.SetActive(false);
		m_IconName = string.Empty;
		m_ItemValue = 0;
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		switch (go.name)
		{
		// Clicks on the icon are matched but do nothing beyond the base handler.
		case "sp_img_TreasureIcon":
			break;
		}
	}
}
