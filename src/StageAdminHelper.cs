using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using RennoTro;
#if UNITY_ANDROID
    using SimpleJSON;
#endif

public class StageAdminHelper : RennoTro.Stage
{
    public enum HelperType{
        God_Mode,
        GodMod_ButHP_Reduced,
        ClearEpisodeQuest,
        AllCharacterPiecePlus,
        SendMailWith_Exp1000,
        DeleteAccount,
        ResetUserInfo,
        InfoShown,
        PlusCash,
        AllTreasure,
        GachaTest,
        Max
    }
    public GameObject sp_obj_Holder { get; set; }
    ListItemManager<ListItemAdminHelper> m_ListitemHelper = new ListItemManager<ListItemAdminHelper>();
    static Dictionary<string, int> anh;

    public override void init()
    {
        int index = 0;
        for (int i = 0; i < (int)HelperType.Max; i++){            
            m_ListitemHelper.Add(sp_obj_Holder, "ListItemAdminHelper");
            m_ListitemHelper.GetList()[index].SetInfo((HelperType)i, LocalizationMgr.GetMessage(12000 + i));                                            
            index++;
        }
    }


    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        RennoTro.BuildUI.Instance.SetCanvasSortOder(name, false);
    }

    public override void loop()
    {
        base.loop();
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "Button_Close":
                MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, true);
            break;
        }

    }
}
