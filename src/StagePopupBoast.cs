/*
 * Confirms sending a game message to a list of friends. OnPopupOpened reads the friend list,
 * template id and value from the hash, builds the main text from the nicknames, and re-enables
 * both buttons. Confirm disables the buttons and calls PlayerDataMgr.SendKaKaoGameMessage. On
 * success, PlayerPrefs records the friend count and, for each friend, the platform id and send
 * time. The static m_ClearUIHandler set in init lets other code show a toast whose closing clears
 * the friend list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using static TangentFramework.HttpNetwork;
using static CustomNetwork;
using RennoTro;

public class StagePopupBoast : RennoTro.Stage
{
    #region Target UI
    [RennoTro.SP("sp_txt_MainInfo")]
    public Text sp_txt_MainInfo { get; set; }
    [RennoTro.SP("sp_txt_CancleBtnTitle")]
    public Text sp_txt_CancleBtnTitle { get; set; }
    [RennoTro.SP("sp_txt_ConfirmBtnTitle")]
    public Text sp_txt_ConfirmBtnTitle { get; set; }
    [RennoTro.SP("sp_obj_Complate")]
    public GameObject sp_obj_Complate { get; set; }
    [RennoTro.SP("sp_txt_ComplateInfo")]
    public Text sp_txt_ComplateInfo { get; set; }
    [RennoTro.SP("sp_btn_Cancel")]
    public Button sp_btn_Cancel { get; set; }
    [RennoTro.SP("sp_btn_Confirm")]
    public Button sp_btn_Confirm { get; set; }
    #endregion
    public delegate void ClearUI();
    /// <summary>
    /// Static, so it points at the instance that last ran init.
    /// </summary>
    public static ClearUI m_ClearUIHandler;


    private List<PlayerData.UserFriend> m_FriendsList = new List<PlayerData.UserFriend>();
    private int id;
    private long value;
    /// <summary>
    /// Does nothing if a toast is already current. A "No" from the toast empties m_FriendsList,
    /// which makes a later Confirm return without sending.
    /// </summary>
    void SetClearUI()
    {
        if (MonoSingleton<StageMgr>.instance.CurPopupName != "StageToast")
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageToast", UTIL.Hash("TextInfo", LocalizationMgr.GetMessage(50066), "LocalPosition", new Vector3(-2.9f, 65.5f, 0)), (str) =>
            {
                if (str == "No")
                {
                    //카카오톡 토스트 팝업 종료
                    m_FriendsList.Clear();
                }
            });
        }
    }
    // Use this for initialization
    public override void init()
    {
        m_ClearUIHandler = SetClearUI;
        sp_txt_CancleBtnTitle.text = LocalizationMgr.GetMessage(11206);
        sp_txt_ConfirmBtnTitle.text = LocalizationMgr.GetMessage(11210);
        sp_txt_ComplateInfo.text = LocalizationMgr.GetMessage(11215);
    }

    /// <summary>
    /// Keys missing from the hash keep their previous values, so a reopen without "FriendsInfo"
    /// reuses the last list. The unboxing casts need an int under "TemplateId" and a long under
    /// "Value"; any other boxed type throws.
    /// </summary>
    public override void OnPopupOpened(System.Collections.Hashtable hash, System.Action<string> callback)
    {
        if(hash.ContainsKey("FriendsInfo"))
        {
            m_FriendsList = (List<PlayerData.UserFriend>)hash["FriendsInfo"];
        }        
        if (hash.ContainsKey("TemplateId"))
        {
            id = (int)hash["TemplateId"];
        }
        if (hash.ContainsKey("Value"))
        {
            value = (long)hash["Value"];
        }

        SettingUI();

        // Re-enabled on every open because Confirm leaves both buttons disabled and the send
        // callback does not enable them.
        sp_btn_Cancel.interactable = true;
        sp_btn_Confirm.interactable = true;

        //소팅 순서 바꾸기.
        BuildUI.Instance.SetCanvasSortOder(this.gameObject.name);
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
            case "sp_btn_Cancel":
                // If a toast is the current popup it is closed first. The current popup is then
                // closed and "No" goes to the caller.
                if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageToast")
                {
                    //네트워크 실패 토스트팝업 중지.
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                }
                //팝업 중지.
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
                //창닫기.
                if (PopupCallback != null)
                    PopupCallback("No");
                break;
            case "sp_btn_Confirm":
                // A null or empty list makes Confirm a no-op and leaves both buttons enabled.
                if (m_FriendsList == null || m_FriendsList.Count <= 0)
                    return;

                sp_btn_Cancel.interactable = false;
                sp_btn_Confirm.interactable = false;
                MonoSingleton<PlayerDataMgr>.instance.SendKaKaoGameMessage(m_FriendsList, id, value, delegate(Packet p, bool success)
                {
                    if (success)
                    {
                        int BoastCount = PlayerPrefs.GetInt("BoastKakaoCount");
                        // The stored count is replaced by the size of this send, not added to the
                        // earlier value. Each friend then gets two keys suffixed with its
                        // PlatformId: one holds the id, the other holds DateTime.Now as text in
                        // the current culture's format.
                        PlayerPrefs.SetInt("BoastKakaoCount", m_FriendsList.Count);
                        for (int i = 0; i < m_FriendsList.Count; i++)
                        {
                            // 카카오톡 보낸 유저 필요한 정보 저장.
                            //플랫폼 아이디로 구분
                            PlayerPrefs.SetString("BoastKakao_PlatID_" + m_FriendsList[i].PlatformId, m_FriendsList[i].PlatformId);
                            //보낸 시간. 
                            PlayerPrefs.SetString("BoastKakao_Time_" + m_FriendsList[i].PlatformId, System.DateTime.Now.ToString());
                        }
                    }
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Wraps each nickname in message 11208 and joins them with commas, with no comma after the
    /// last, so three friends give "a,b,c". An empty list passes an empty string to message 11209.
    /// </summary>
    private void SettingUI()
    {
        string Names = string.Empty;
        for (int i = 0; i < m_FriendsList.Count; i++)
        {
            Names += LocalizationMgr.GetMessage(11208, m_FriendsList[i].NickName);
            if ((i + 1) < m_FriendsList.Count)
            {
                Names += ",";
            }
        }

        sp_txt_MainInfo.text = LocalizationMgr.GetMessage(11209, Names);
    }
}
