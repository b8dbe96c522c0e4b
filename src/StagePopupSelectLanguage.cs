/*
 * Lists the selectable languages as toggle rows and switches on only the row that matches the
 * selected language. init registers with the listener manager, sets the title and creates one row
 * per Language value. Each row receives RefreshScrollItem as its callback, so a choice in any row
 * re-syncs every toggle. Opening the popup refreshes the toggles again, and Close reports an empty
 * string to the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using RennoTro;

public class StagePopupSelectLanguage : Stage, IListener
{
	/// <summary>
	/// Member names must match LocalizationMgr.ELanguage names, because AddScrollItem converts by
	/// name with Enum.Parse, which throws if a name is missing; MAX only bounds the loop.
	/// </summary>
	enum Language
	{
		Korean,
		English,
		Japanese,
		MAX
	}

	public delegate void CallBack();

	public Text sp_txt_Language { get; set; }
	public GameObject sp_obj_ScrollView { get; set; }
	public GameObject sp_obj_ItemHolder { get; set; }

	Dictionary<LocalizationMgr.ELanguage, ListItemSelectLanguage> m_SelectLanguageList = new Dictionary<LocalizationMgr.ELanguage, ListItemSelectLanguage>();

	/// <summary>
	/// Accepts every event and does nothing with it.
	/// </summary>
	bool IListener.HandleEvent(string eventName, object data)
	{
		return true;
	}

	public override void init()
	{
		MonoSingleton<ListenerManager>.instance.AddListener (this);
		sp_txt_Language.text = LocalizationMgr.GetMessage (11710);
		AddScrollItem ();
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		RefreshScrollItem ();
		BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent (go);

		switch (go.name)
		{
		case "Button_Close":
			MonoSingleton<StageMgr> .instance.CloseCurPopup (true, true);
			if (PopupCallback != null)
			{
				PopupCallback (string.Empty);
			}
			break;
		}
	}
	public void AddScrollItem()
	{
		for (Language type = Language.Korean; type < Language.MAX; type++)
		{
			LocalizationMgr.ELanguage langType = (LocalizationMgr.ELanguage) Enum.Parse (typeof(LocalizationMgr.ELanguage), type.ToString ());
			// The indexer assignment keeps a single row per language key.
			m_SelectLanguageList[langType] = CreateItem (sp_obj_ItemHolder, typeof(ListItemSelectLanguage).Name, typeof(ListItemSelectLanguage).Name, langType);
		}
	}
	ListItemSelectLanguage CreateItem (GameObject parent, string prefabName, string scriptName, LocalizationMgr.ELanguage language)
	{
		GameObject showPF = BuildUI.Instance.LoadPrefabFromListOrAB (prefabName, scriptName, false);

		// Creates the row at the origin, parents it under the holder and resets its scale to one.
		GameObject loadObj = UnityEngine.Object.Instantiate (showPF, Vector3.zero, Quaternion.identity) as GameObject;
		Radical.SetParent (loadObj.transform, parent);

		loadObj.transform.localScale = Vector3.one;
		ListItemSelectLanguage checkbox = loadObj.GetComponent<ListItemSelectLanguage> ();
		// Gives the row its language name and RefreshScrollItem, so the row can trigger a refresh
		// of all toggles.
		checkbox.SyncItemData (language.ToString(), new CallBack (RefreshScrollItem));
		return checkbox;
	}
	void RefreshScrollItem()
	{
		foreach (ListItemSelectLanguage item in m_SelectLanguageList.Values)
		{
			if (GameDefine.SelectedLanguage == item.GetLanguage ())
			{
				item.SetToggle (true);
			}
			else
			{
				item.SetToggle (false);
			}
		}

		// Scrolling is enabled only for four or more rows; the three languages here leave it off.
		sp_obj_ScrollView.GetComponent<ScrollRect> ().enabled = m_SelectLanguageList.Count >= 4 ? true : false;
	}
}
