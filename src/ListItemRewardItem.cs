/*
 * Shows one reward item in a list and opens a tooltip popup on a long press. Pressing sets a flag,
 * and Update turns that flag into accumulated time. Once the time passes half a second, Update
 * opens the "StageToolTip" popup once. Releasing resets the timer and closes that popup if it is
 * the current one. setInfo stores the item and draws it at once only when the icon images are
 * already bound; otherwise drawing waits for list activation.
 */
using RennoTro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ListItemRewardItem : ListItem, IPointerDownHandler, IPointerUpHandler
{
	public Image sp_img_IconFrame{ get; set; }
	public Image sp_img_ItemIcon{ get; set; }
	public Image sp_img_CharIcon{ get; set; }	

	private ItemInfo m_iteminfo;
	
	bool pointerDown;
	float elapsedTime_pointerDown;
	private bool OpenPopup;

	public override void init ()
	{
	}

	public override void OnListItemActivated ()
	{
		UISet ();
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		pointerDown = true;
	}
	
	public void OnPointerUp (PointerEventData eventData)
	{
		ClickenventClear ();
	}

	private void Update ()
	{
		if (pointerDown) {
			elapsedTime_pointerDown += Time.smoothDeltaTime;
		}
				
		// OpenPopup stops the tooltip from reopening on every frame while the press continues, and
		// only pointer up clears it. The current local Y position is passed so the popup can be
		// placed by the row.
		if (!OpenPopup && elapsedTime_pointerDown > 0.5f) {
			MonoSingleton<StageMgr>.instance.OpenPopup ("StageToolTip", UTIL.Hash ("Iteminfo", m_iteminfo, "PosY", this.transform.localPosition.y), delegate(string str) {
			}, false);
			
			OpenPopup = true;
			pointerDown = false;
		}
	}

	private void ClickenventClear ()
	{
		pointerDown = false;
		elapsedTime_pointerDown = 0.0f;
				
		OpenPopup = false;
		//close tooltip
		if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageToolTip") {
			MonoSingleton<StageMgr>.instance.CloseCurPopup (true, true);
		}			
	}

	public void setInfo(ItemInfo info)
	{
		m_iteminfo = info;

		if (sp_img_CharIcon != null)
		{
			UISet();
		}
	}

	private void UISet()
	{
		// Ids from 150001 through 200000 show the character icon with no frame, and any other id
		// shows a frame colored by grade. Both images get the same sprite, and Clear hides them
		// again when the row is disabled.
		if (m_iteminfo.ItemId >= 150001 && m_iteminfo.ItemId < 200001)
		{
			sp_img_CharIcon.gameObject.SetActive(true);
		}
		else
		{
			sp_img_IconFrame.gameObject.SetActive(true);
			StageLobby.instance.SetIcon_ItemIconColorSet_Handler (m_iteminfo.Grade, sp_img_IconFrame);
		}

		Sprite sp = MonoSingleton<DataMgr>.instance.GetSprite (m_iteminfo.Icon);
		sp_img_ItemIcon.sprite = sp;
		sp_img_CharIcon.sprite = sp;
	}

	public void Clear ()
	{
		if (sp_img_CharIcon != null) {
			sp_img_CharIcon.gameObject.SetActive(false);
			sp_img_IconFrame.gameObject.SetActive(false);
		}
	}

	private void OnDisable()
	{
		Clear();
	}
}
