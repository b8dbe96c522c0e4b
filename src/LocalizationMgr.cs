/*
 * Loads the localization table and answers text lookups by numeric key and language. LoadData
 * stores the persisted language choice, registers with LoadDataMgr, then fills two static
 * dictionaries from a table fetched asynchronously, with keys 60000–69999 also kept as loading
 * tips. GetMessage reads from the main dictionary. It falls back to the default language, then
 * rewrites '^' as commas and ';' as line breaks. The language choice is persisted under
 * "SelectedLanguage" as the enum's integer value, so renumbering a member changes what saved
 * preferences resolve to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RennoTro;
using TangentFramework;

public class LocalizationMgr : MonoSingleton<LocalizationMgr>, ILoadData
{
	public enum ELanguage
	{
		English   = 10,
		Korean    = 23,
		Japanese  = 22,
		Chinese   = 6,
		Spanish   = 34,
		Portuguese= 28,
		French    = 14,
		Russian   = 30,
		German    = 15,
		None      = 16,
	}

	public static void SetselectedLanguage( ELanguage _language )
	{
		GameDefine.selectedLanguage = _language;
		UTIL.PreSetInt( "SelectedLanguage" , (int)_language );
	}

	/// <summary>
	/// A fixed language skips the stored preference. Otherwise -1 marks "nothing stored yet". The
	/// device's system language is used only if its name matches an ELanguage member, else the
	/// default is used, and that result is saved so later calls read it back.
	/// </summary>
	public static ELanguage GetselectedLanguage()
	{
		if( GameDefine.IsLanguageFixed )
		{
			return GameDefine.DefaultLanguage;
		}

		int language = UTIL.PreGetInt( "SelectedLanguage" , -1 );
		ELanguage selectLanguage = GameDefine.DefaultLanguage;

		if ( language == -1 )
		{
			if ( Utils.IsEnumParseName ( typeof(ELanguage) , Application.systemLanguage.ToString() ) ) 
			{
				selectLanguage = (ELanguage)System.Enum.Parse ( typeof(ELanguage) , Application.systemLanguage.ToString() );
			}
			SetselectedLanguage(selectLanguage);
		}
		else
		{
			selectLanguage = (ELanguage)language;
		}
		return selectLanguage;
	}

	public static string GetMessage(int _key)
	{
		string text = getMessage (_key, GameDefine.SelectedLanguage);

		// Retries with the default language when the selected text is null or empty. After this
		// step the text is never null.
		if (string.IsNullOrEmpty(text)) {
			
			CLog.Log ("LocalizationMgr, GetMessage : Not key : " + _key);

			text = LocalizationMgr.getMessage(_key, GameDefine.DefaultLanguage);
			text = text == null ? string.Empty : text;
		}

		// Carets become commas and semicolons become line breaks, carets first: "A^B;C" turns into
		// "A,B\nC".
		if(text.Contains("^"))
		{
			string[] texts = text.Split('^');
			text = texts[0];
			for(int i=1;i<texts.Length;i++)
			{
				text += ",";
				text += texts[i];
			}
		}

		if(text.Contains(";"))
		{
			string[] texts = text.Split(';');
			text = texts[0];
			for(int i=1;i<texts.Length;i++)
			{
				text += "\n";
				text += texts[i];
			}
		}
		return text;
	}
	/// <summary>
	/// Returns an empty string for an unknown key or for a language with no case here, such as
	/// None, which makes the caller fall back to the default language.
	/// </summary>
	private static string getMessage(int _key,ELanguage type)
	{
		string text = string.Empty;
		if (dicLocalization.ContainsKey (_key)) 
		{
			switch (type) {
			case ELanguage.English:
				text = dicLocalization [_key].English;
				break;		
			case ELanguage.Korean:
				text = dicLocalization [_key].Korean;
				break;
			case ELanguage.Japanese:
				text = dicLocalization [_key].Japanese;
				break;
			case ELanguage.Chinese:
				text = dicLocalization [_key].Chinese;
				break;
			case ELanguage.Spanish:
				text = dicLocalization [_key].Spanish;
				break;
			case ELanguage.Portuguese:
				text = dicLocalization [_key].Portuguese;
				break;
			case ELanguage.French:
				text = dicLocalization [_key].French;
				break;
			case ELanguage.Russian:
				text = dicLocalization [_key].Russian;
				break;
			case ELanguage.German:
				text = dicLocalization [_key].German;
				break;
			}
		} 
		return text;
	}
	/// <summary>
	/// Formatting is skipped when no arguments are given or the text is empty. string.Format throws
	/// if the text has more placeholders than arguments.
	/// </summary>
	public static string GetMessage(int _key, params object[] list)
	{
		string text = LocalizationMgr.GetMessage (_key);
		if(list.Length > 0 && !string.IsNullOrEmpty(text))
		{
			return string.Format (text, list);
		}
		return text;
	}

	private static Dictionary<int, Localization> dicLocalization = new Dictionary<int, Localization>();
	private static Dictionary<int, Localization> dicLoadingTip = new Dictionary<int, Localization>();

	public static Dictionary<int, Localization> LoadingTipLocalization
	{
		get { return dicLoadingTip;  }
	}

	/// <summary>
	/// Uses the indexer directly, so an unknown key throws KeyNotFoundException rather than
	/// returning null.
	/// </summary>
	public static Localization GetLocalization(int _key)
	{
		return dicLocalization[_key];
	}

	#region LoadData

	public void LoadData()
	{
		loadSelectedLanguage();
		LoadDataMgr.instance.AddToILoadDataList ( DataGID.GameDataGID.Localization , this );
		// The completion flag is set to false before the request, so callers polling
		// m_DocsLoadComplete wait until the callback below flips it.
		LoadDataMgr.instance.m_DocsLoadComplete [DataGID.GameDataGID.Localization.ToString ()] = false;

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.Localization, www =>
        {
            Localization[] tableData = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<Localization[]>(www.dataString) : Utils.GetInstance_Docs<Localization[]>(www.Lines);
            // An empty table leaves the previously loaded dictionaries untouched instead of
            // clearing them.
            if (tableData.Length > 0)
            {
                dicLocalization.Clear();
                dicLoadingTip.Clear();
                foreach (Localization data in tableData)
                {
                    // On a duplicate key the first row wins and later rows are only logged.
                    if (dicLocalization.ContainsKey(data.Key))
                    {
                        CLog.LogError("LocalizationMgr.LoadData() / same key already exists. key name is " + data.Key);
                    }
                    else
                    {
                        dicLocalization.Add(data.Key, data);
                        if (data.Key >= 60000 && data.Key <= 69999)
                            dicLoadingTip.Add(data.Key, data);
                    }
                }
            }

            // The flag is set to true even when the table was empty, so completion does not imply
            // data was loaded.
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Localization.ToString()))
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Localization.ToString()] = true;
        });
	}

	public void BeforehandTranslate () {}

	public void SetInCludeData(){}
	public void SetGameEvent( CustomNetwork.GameEventInfo info ){}

	private static WWWData.Callback afx;

	#endregion

	void loadSelectedLanguage()
	{
		// The default argument is evaluated first, and GetselectedLanguage may itself write the
		// preference, so the value read here is usually the stored one.
		GameDefine.SelectedLanguage = (ELanguage)UTIL.PreGetInt ("SelectedLanguage", (int)LocalizationMgr.GetselectedLanguage());
	}

	public Dictionary<int, Localization> GetDicLocalization()
	{
		return dicLocalization;
	}

	public Dictionary<int, Localization> GetDicLoadingTip()
	{
		return dicLoadingTip;
	}

	public void ClearData()
	{
		dicLocalization.Clear();
		dicLoadingTip.Clear();
	}
}
