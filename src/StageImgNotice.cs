/*
 * Shows a popup for one image notice: it finds the notice by UID in the player's notice list,
 * downloads its image in a coroutine and shows it as a sprite. Clicking the image opens the
 * notice's link. Closing saves any "don't show today" choice in PlayerPrefs, clears the checkmark,
 * closes the popup and passes "No" to the caller's callback. The click, download and save steps
 * all use the NoticeUID and m_NoticeList set on opening.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
using System.IO;
using System.Collections;

public class StageImgNotice : Stage
{
    public Image sp_img_ImgNotice { get; set; }

    public Text sp_txt_info { get; set; }
    public Image sp_img_TodayOff { get; set; }
    public Text sp_txt_TodayOff { get; set; }

    List<PlayerData.UserImageNotice> m_NoticeList;
    private long NoticeUID;
    private static Dictionary<string, int> atm;

    public override void init()
    {
        sp_txt_TodayOff.text = LocalizationMgr.GetMessage(12200);
        sp_txt_info.text = LocalizationMgr.GetMessage(12201);
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback = null)
    {
        PopupCallback = callback;

        // Without a "Data" entry, nothing is downloaded and NoticeUID keeps whatever value it
        // already had.
        if (hash.ContainsKey("Data"))
        {
            PlayerData.UserImageNotice NoticeInfo = (PlayerData.UserImageNotice)hash["Data"];
            NoticeUID = NoticeInfo.UID;
            m_NoticeList = MonoSingleton<PlayerData>.instance.GetImageNoticeList();
            if (m_NoticeList != null)
            {
                OpenImgNotice();
            }
            
        }
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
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
                CloseUI();
                break;
            case "Button_CheckBg":
                // The checkmark flips before CloseUI runs, so SetTodayShow sees the new state: an
                // unchecked box becomes checked and today's date is saved.
                sp_img_TodayOff.gameObject.SetActive(!sp_img_TodayOff.gameObject.activeSelf);
                CloseUI();
                break;
            case "sp_img_ImgNotice":
                Application.OpenURL( m_NoticeList.Find(item => item.UID == NoticeUID).LinkURL);
                break;
        }
    }

    private void CloseUI()
    {
        SetTodayShow();
        ClearUI();
        MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
        if (PopupCallback != null)
        {
            PopupCallback("No");
        }
    }

    /// <summary>
    /// 오늘 하루 보지 않기 선택시 호출
    /// </summary>
    public void SetTodayShow()
    {
        if (!sp_img_TodayOff.gameObject.activeSelf) return;
        // The key holds the UID, so UID 42 gives "GetImgView_42"; the value is today's date as
        // eight digits (year, month, day).
        PlayerPrefs.SetString("GetImgView_" + NoticeUID.ToString(), System.DateTime.Now.ToString("yyyyMMdd"));
    }

    private void OpenImgNotice()
    {
        StartCoroutine(OpenImg());
    }

    IEnumerator OpenImg() //url 이미지 표시
    {
        var www = new WWW(m_NoticeList.Find(item => item.UID == NoticeUID).ImageURL);
        yield return www;

        // The sprite spans the whole downloaded texture, uses the image's own pivot and one pixel
        // per unit.
        Rect rec = new Rect(0, 0, www.texture.width, www.texture.height);
        Sprite sprite = Sprite.Create(www.texture, rec, sp_img_ImgNotice.rectTransform.pivot, 1);
        sp_img_ImgNotice.sprite = sprite;
    }

    private void ClearUI()
    {
        // Clearing the checkmark after saving means the next opening starts unchecked.
        sp_img_TodayOff.gameObject.SetActive(false);
    }
}
