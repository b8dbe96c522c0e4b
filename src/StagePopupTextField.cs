/*
 * One popup serves two forms, nickname change and coupon entry, picked by the "Type" value:
 * "Nickname" selects the first, anything else the coupon form. OnPopupOpened stores the callbacks
 * and mode, SetData shows the matching panel and its texts, and loop strips surrogate characters
 * from both input fields every frame. Button_Confirm checks the text locally, shows a one-button
 * StageBasicPopup for the first rule that fails, and sends the request to PlayerDataMgr only when
 * all checks pass. A successful reply runs m_callback and closes the popup; an unsuccessful reply
 * leaves the popup open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RennoTro;
using UnityEngine;
using UnityEngine.UI;

public class StagePopupTextField : Stage, IListener
{
	public delegate void CallBack();

	/// <summary>
	/// Run only after a successful nickname change or coupon use; PopupCallback is separate and
	/// gets "Yes" when the close button is pressed.
	/// </summary>
	public CallBack m_callback;

	public InputField InputField_NickName;

	public InputField InputField_Coupon;

	private string m_popupType;

	/// <summary>
	/// Reset to empty on every opening so a quest value from an earlier opening does not carry
	/// over.
	/// </summary>
	private string m_guidequstType;

	public Text sp_txt_Notice { get; set; }

	public GameObject sp_obj_NickName { get; set; }

	public Image sp_img_IconDia { get; set; }

	public Text sp_txt_CountDigit { get; set; }

	public GameObject sp_obj_NickChange { get; set; }

	public Text sp_txt_NeedChange { get; set; }

	public Text sp_txt_FirstChangeNick { get; set; }

	public Text sp_txt_ChangeNickname { get; set; }

	public Text sp_txt_InputFieldTitle { get; set; }

	public Text sp_txt_Placeholder { get; set; }

	public Text sp_txt_CouponPlaceholder { get; set; }

	public Text sp_txt_Confirm { get; set; }

	public GameObject sp_obj_Coupon { get; set; }

	public Text sp_txt_CouponCode { get; set; }

	/// <summary>
	/// Accepts every event by returning true without acting on it.
	/// </summary>
	bool IListener.HandleEvent(string eventName, object data)
	{
		return true;
	}

	public override void init()
	{
		MonoSingleton<ListenerManager>.instance.AddListener(this);
		// The input fields are found as the parents of these Text components, so each Text must
		// sit directly under its InputField.
		InputField_NickName = sp_txt_ChangeNickname.transform.parent.GetComponent<InputField>();
		InputField_Coupon = sp_txt_CouponCode.transform.parent.GetComponent<InputField>();
		sp_txt_FirstChangeNick.text = LocalizationMgr.GetMessage(50032);
	}

	public override void loop()
	{
		base.loop();
		// \p{Cs} matches UTF-16 surrogate code units, so characters outside the Basic Multilingual
		// Plane, such as many emoji, are removed as soon as they appear.
		if (InputField_NickName != null && InputField_NickName.text != string.Empty)
		{
			string text = Regex.Replace(InputField_NickName.text, "\\p{Cs}", string.Empty);
			InputField_NickName.text = text;
		}
		if (InputField_Coupon != null && InputField_Coupon.text != string.Empty)
		{
			string text2 = Regex.Replace(InputField_Coupon.text, "\\p{Cs}", string.Empty);
			InputField_Coupon.text = text2;
		}
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		PopupCallback = callback;
		if (hash.ContainsKey("Type"))
		{
			// The as cast gives null for a non-string value, and SetData then shows the coupon
			// form because null is not "Nickname".
			m_popupType = hash["Type"] as string;
			SetData();
		}
		if (hash.ContainsKey("Callback"))
		{
			m_callback = (hash["Callback"] as CallBack);
		}
		m_guidequstType = string.Empty;
		if (hash.ContainsKey("GuideQuest"))
		{
			m_guidequstType = (hash["GuideQuest"] as string);
		}
		BuildUI.Instance.SetCanvasSortOder(base.gameObject.name, false);
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		switch (go.name)
		{
		case "Button_Close":
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
			if (PopupCallback != null)
			{
				PopupCallback("Yes");
			}
			break;
		case "Button_Confirm":
		{
			// Both modes derive text3 and text4 from sp_txt_ChangeNickname, with spaces removed
			// first.
			string text3 = sp_txt_ChangeNickname.text.Replace(" ", string.Empty);
			// Every character other than a digit, an ASCII letter or a Hangul syllable becomes
			// "!", so Contains("!") flags any disallowed character; e.g. "ab_c" becomes "ab!c".
			string text4 = Regex.Replace(text3, "[^0-9a-zA-Z가-힣]", "!");
			if (m_popupType == "Nickname")
			{
				int configData3 = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MinNickNameLength");
				int configData4 = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxNickNameLength");
				// Length is counted after spaces are removed; e.g. with limits 2 and 8, "a b"
				// counts as 2 and passes.
				int length = text3.Length;
				if (text4.Contains("!"))
				{
					string message = LocalizationMgr.GetMessage(50095);
					MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", message), delegate
					{
						sp_txt_ChangeNickname.text = string.Empty;
						InputField_NickName.text = string.Empty;
					});
				}
				else if (text3 == MonoSingleton<PlayerData>.instance.m_NickName)
				{
					string message2 = LocalizationMgr.GetMessage(-108);
					MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", message2), delegate
					{
					});
				}
				else if (text3 == string.Empty)
				{
					string message3 = LocalizationMgr.GetMessage(-106);
					MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", message3), delegate
					{
					});
				}
				else if (length < configData3 || length > configData4)
				{
					string message4 = LocalizationMgr.GetMessage(50043);
					MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", message4), delegate
					{
					});
				}
				else if (MonoSingleton<ProhibitedNickNameTableMgr>.instance.GetStringContains(text3))
				{
					string message5 = LocalizationMgr.GetMessage(50076);
					MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", message5), delegate
					{
					});
				}
				else
				{
					// Sends the space-stripped name; the popup stays open until the server reports
					// success.
					MonoSingleton<PlayerDataMgr>.instance.SetNickName(text3, 2, delegate(TangentFramework.HttpNetwork.Packet p, bool success)
					{
						if (success)
						{
							// Quest progress counts only when the popup was opened with GuideQuest
							// "ChangeNickName".
							if (m_guidequstType.Equals("ChangeNickName"))
							{
								MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.ChangeNickName, 1L);
							}
							SetData();
							// Kakao builds also push the new name to the platform account.
							if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
							{
								NativeHelperContainer.platformHelper.UpdateKakaoUserName(MonoSingleton<PlayerData>.instance.m_NickName, delegate
								{
								});
							}
							if (m_callback != null)
							{
								m_callback();
							}
							MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
						}
					});
				}
			}
			else if (text4.Contains("!"))
			{
				string message6 = LocalizationMgr.GetMessage(50095);
				MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", message6), delegate
				{
					sp_txt_ChangeNickname.text = string.Empty;
					InputField_NickName.text = string.Empty;
				});
			}
			else if (sp_txt_CouponCode.text == string.Empty)
			{
				string message7 = LocalizationMgr.GetMessage(-205);
				MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", message7), delegate
				{
				});
			}
			else
			{
				// The coupon text is sent exactly as typed, with no space removal.
				MonoSingleton<PlayerDataMgr>.instance.UseCoupon(sp_txt_CouponCode.text, delegate(TangentFramework.HttpNetwork.Packet p, bool success)
				{
					if (success)
					{
						CustomNetwork.CouponReward couponReward = p as CustomNetwork.CouponReward;
						List<PlayerData.UserItem> list = new List<PlayerData.UserItem>();
						for (int i = 0; i < couponReward.rewarditemlist.Length; i++)
						{
							PlayerData.UserItem userItem = new PlayerData.UserItem();
							userItem.ItemId = couponReward.rewarditemlist[i].ItemId;
							userItem.Number = couponReward.rewarditemlist[i].Number;
							list.Add(userItem);
						}
						string message8 = LocalizationMgr.GetMessage(50028);
						MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", message8), delegate
						{
						});
						// m_callback runs before this popup closes, while the reward message popup
						// is already open.
						if (m_callback != null)
						{
							m_callback();
						}
						MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
					}
				});
			}
			break;
		}
		}
	}

	private void SetData()
	{
		if (m_popupType == "Nickname")
		{
			sp_obj_NickName.SetActive(true);
			sp_obj_Coupon.SetActive(false);
			sp_txt_Notice.text = LocalizationMgr.GetMessage(50029);
			sp_txt_InputFieldTitle.text = LocalizationMgr.GetMessage(11800);
			sp_txt_Placeholder.text = LocalizationMgr.GetMessage(11801);
			sp_txt_NeedChange.text = LocalizationMgr.GetMessage(11802);
			sp_txt_Confirm.text = LocalizationMgr.GetMessage(11804);
			// A change count of 0 shows the first-change text; any later change shows the cost
			// panel instead.
			if (MonoSingleton<PlayerData>.instance.m_NumChangeNickName == 0)
			{
				sp_obj_NickChange.SetActive(false);
				sp_txt_FirstChangeNick.gameObject.SetActive(true);
			}
			else
			{
				sp_obj_NickChange.SetActive(true);
				sp_txt_FirstChangeNick.gameObject.SetActive(false);
			}
			// Shows the configured NeedCashForChangeNickName amount, e.g. "x 100" for a value of
			// 100.
			sp_txt_CountDigit.text = $"x {MonoSingleton<ConfigTableMgr>.instance.GetConfigData("NeedCashForChangeNickName")}";
			InputField_NickName.text = MonoSingleton<PlayerData>.instance.m_NickName;
		}
		else
		{
			sp_txt_CouponPlaceholder.text = LocalizationMgr.GetMessage(11803);
			sp_txt_Confirm.text = LocalizationMgr.GetMessage(11805);
			sp_obj_NickName.SetActive(false);
			sp_obj_Coupon.SetActive(true);
			sp_txt_Notice.text = LocalizationMgr.GetMessage(50034);
			// The coupon field is emptied on each opening, unlike the nickname field, which is
			// prefilled with the current name.
			InputField_Coupon.text = string.Empty;
		}
	}
}
