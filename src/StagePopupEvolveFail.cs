/*
 * Shows the evolve-failure popup: init sets its two labels from localization, opening plays the
 * failure sound and raises the canvas sort order, and the close button closes the popup and
 * reports "No" to the opener.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
using System;

public class StagePopupEvolveFail : Stage {

    #region UI
    public Text sp_txt_failed { get; set; }
    public Text sp_txt_confirm { get; set; }
    #endregion

    public override void init()
    {
        sp_txt_failed.text = LocalizationMgr.GetMessage(10365);
        sp_txt_confirm.text = LocalizationMgr.GetMessage(50033);
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        SoundMgr.PlaySound2D(ESOUND_TYPE.UI, "TreasureEvolveFail");        
        BuildUI.Instance.SetCanvasSortOder(name);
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
                // The close call comes before the callback, so the opener receives "No" only after
                // the popup has been closed.
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
                if (PopupCallback != null)
                {
                    PopupCallback("No");
                }
                break;
        }
    }
}
