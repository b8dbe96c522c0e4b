/*
 * Fills the message and the OK label when StageMgr opens the popup, then answers its one button.
 * The callback kept in PopupCallback is called only after CloseCurPopup has run.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;

/// <summary>
/// One-button message popup of the ranking screens, shown above them; OK closes it and reports
/// "Yes" to the callback.
/// </summary>
public class StageRankingBasicPopUp : Stage
{
    public Text sp_txt_text { get; set; }
    public Text sp_txt_onebuttonok { get; set; }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        PopupCallback = callback;
        // Without a "Text" key, the label keeps whatever text it already had.
        if (hash.ContainsKey("Text"))
        {
            sp_txt_text.text = hash["Text"].ToString();
        }
        string ok = LocalizationMgr.GetMessage(10000);
        // Message 10000 labels the button. An empty lookup falls back to
        // GameDefine.PopupTextWhenOKBtn.
        sp_txt_onebuttonok.text = ok == string.Empty ? GameDefine.PopupTextWhenOKBtn : ok;
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "Button_OK":
                // The popup is closed before the callback, so any stage change the callback makes
                // happens with this popup already gone.
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                if (PopupCallback != null)
                {
                    PopupCallback("Yes");
                }
                break;
        }
    }
}
