/*
 * A row in an admin helper list whose button runs a debug action chosen by m_Type, but only after
 * the server confirms the user code. SetInfo stores the type and label, and OnListItemActivated
 * replays them when the row is shown again. On a click, CheckUserCode's reply is checked first,
 * then the action is sent to PlayerDataMgr server calls, UserBehaviorMgr, or local PlayerData
 * flags. init must run before the input fields are used, since it caches them and limits them to
 * integers.
 */
using RennoTro;
using System;
using Tangent.Game;
using UnityEngine;
using UnityEngine.UI;
using TangentFramework;
using static CustomNetwork;
using static TangentFramework.HttpNetwork;

public class ListItemAdminHelper : ListItem
{
	private StageAdminHelper.HelperType m_Type;

	private InputField UserInput_Coin;

	private InputField UserInput_Cash;

	private InputField UserInput_Stamina;

	private TomInGameManager m_ingameManager;

	private TomRunnerController character;

	private string HelperName;

	public Text sp_txt_MainName
	{
		get;
		set;
	}

	public GameObject sp_obj_InputField
	{
		get;
		set;
	}

	public GameObject sp_obj_InputField_Coin
	{
		get;
		set;
	}

	public GameObject sp_obj_InputField_Cash
	{
		get;
		set;
	}

	public GameObject sp_obj_InputField_Stemina
	{
		get;
		set;
	}

	public override void init()
	{
		// The three input objects must already be assigned, because GetComponent is called on each
		// one and a null object throws here.
		UserInput_Coin = sp_obj_InputField_Coin.GetComponent<InputField>();
		UserInput_Cash = sp_obj_InputField_Cash.GetComponent<InputField>();
		UserInput_Stamina = sp_obj_InputField_Stemina.GetComponent<InputField>();
		UserInput_Coin.characterValidation = InputField.CharacterValidation.Integer;
		UserInput_Cash.characterValidation = InputField.CharacterValidation.Integer;
		UserInput_Stamina.characterValidation = InputField.CharacterValidation.Integer;
	}

	public override void OnListItemActivated()
	{
		// Re-applies the stored type and name so a reused row shows its own label and input state.
		SetInfo(m_Type, HelperName);
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		MonoSingleton<PlayerDataMgr>.instance.CheckUserCode(delegate (Packet p, bool success)
		{
			// Nothing runs, not even the base click handler, unless ERROR is 0 and the reply
			// reports isSucceeded as 1.
			if (p.ERROR == 0)
			{
				CommonPacket commonPacket = p as CommonPacket;
				if (commonPacket.isSucceeded == 1)
				{
					base.OnBtnClickEvent(go);
					string name;
					// Only an object named "Button" triggers an action, and other names get only
					// the base handling.
					switch (name = go.name)
					{
						case "Button":
							switch (m_Type)
							{
								case StageAdminHelper.HelperType.AllCharacterPiecePlus:
									MonoSingleton<PlayerDataMgr>.instance.GetAllPieceOfCharacter1000(delegate (Packet p2, bool success2)
									{
										if (success2)
										{
											// The material list is refreshed only after the piece
											// grant reports success.
											MonoSingleton<PlayerDataMgr>.instance.GetMaterialList(null);
										}
									});
									break;
								case StageAdminHelper.HelperType.ClearEpisodeQuest:
									MonoSingleton<UserBehaviorMgr>.instance.AdminHelperQuestUpdate();
									break;
								case StageAdminHelper.HelperType.DeleteAccount:
									MonoSingleton<PlayerDataMgr>.instance.DeleteOldAccountForUnitTesting(delegate (Packet p2, bool success2)
									{
										if (p2.ERROR == 0)
										{
											MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", "delete account. It will be effective after you restart game"), null, false);
											// PlayerPrefs is cleared after the popup opens, and
											// only when the delete reply has no error.
											PlayerPrefs.DeleteAll();
										}
									});
									break;
								case StageAdminHelper.HelperType.GodMod_ButHP_Reduced:
									ControlKeyCodeFunction("c");
									break;
								case StageAdminHelper.HelperType.God_Mode:
									ControlKeyCodeFunction("v");
									break;
								case StageAdminHelper.HelperType.ResetUserInfo:
									// Sends coin, cash and stamina as zero, and the empty callback
									// ignores the result.
									MonoSingleton<PlayerDataMgr>.instance.UpdateUserData(0L, 0, 0, delegate (Packet p2, bool success2)
									{
									});
									break;
								case StageAdminHelper.HelperType.SendMailWith_Exp1000:
									MonoSingleton<PlayerDataMgr>.instance.UserSendMail(4, 1000, delegate (Packet p2, bool success2)
									{
									});
									break;
								case StageAdminHelper.HelperType.InfoShown:
									AdminHelper.isInfoShown = !AdminHelper.isInfoShown;
									break;
								case StageAdminHelper.HelperType.PlusCash:
									// Keeps the current coin and stamina and adds 1000 to cash as
									// a long before casting to int, so cash 500 is sent as 1500.
									MonoSingleton<PlayerDataMgr>.instance.UpdateUserData(MonoSingleton<PlayerData>.instance.Coin, (int)(MonoSingleton<PlayerData>.instance.Cash + 1000L), MonoSingleton<PlayerData>.instance.Stamina, delegate (Packet p2, bool success2)
									{
									});
									break;
								case StageAdminHelper.HelperType.AllTreasure:
									MonoSingleton<PlayerDataMgr>.instance.GetAllTreasure(delegate (Packet p2, bool success2)
									{
									});
									break;
								case StageAdminHelper.HelperType.GachaTest:
									// Other server types ignore this button.
									if (MonoSingleton<PlayerData>.instance.ServerType == 0)
									{
										MonoSingleton<PlayerDataMgr>.instance.UpdateUserData(MonoSingleton<PlayerData>.instance.Coin + 10000000L, (int)(MonoSingleton<PlayerData>.instance.Cash + 100000000L), MonoSingleton<PlayerData>.instance.Stamina, delegate (Packet p2, bool success2)
										{
										});
									}
									break;
							}
							break;
					}
				}
			}
		});
	}

	public void SetInfo(StageAdminHelper.HelperType type, string name)
	{
		m_Type = type;
		HelperName = name;
		// If the text is not bound yet, only the state is stored, and OnListItemActivated shows it
		// later.
		if (sp_txt_MainName == null)
		{
			return;
		}
		sp_txt_MainName.text = name;
		// The input field is shown only when the enum member's name contains "Set", matched
		// case-sensitively.
		bool active = type.ToString().Contains("Set");
		sp_obj_InputField.SetActive(active);
	}

	private void ControlKeyCodeFunction(string keycode)
	{
		// After either key, at most one of the two invincibility flags is true, because each
		// toggle clears the other flag. Other keys do nothing.
		if (keycode == "v")
		{
			MonoSingleton<PlayerData>.instance.IsInvincibleEditorMode = !MonoSingleton<PlayerData>.instance.IsInvincibleEditorMode;
			MonoSingleton<PlayerData>.instance.IsInvincibleButCanReduceHPByTime = false;
		}
		else if (keycode == "c")
		{
			MonoSingleton<PlayerData>.instance.IsInvincibleButCanReduceHPByTime = !MonoSingleton<PlayerData>.instance.IsInvincibleButCanReduceHPByTime;
			MonoSingleton<PlayerData>.instance.IsInvincibleEditorMode = false;
		}
	}
}
