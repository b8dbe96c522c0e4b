/*
 * Shows a short message toast as a popup stage. Opening it fills the text, can move the panel,
 * restores full opacity and restarts the timer. Update keeps the toast fully visible for MaxTime
 * seconds, starts a half-second fade on every part, and closes it once the fade time has also
 * passed. ToastMessageClose is the one exit path, reached from Update, OnDisable and the static
 * handler. It resets the timer and the fade flag so the next opening starts from zero.
 */
using System;
using System.Collections;
using UnityEngine;
using RennoTro;
using static RennoTro.UTIL;
using static TangentFramework.HttpNetwork;
using UnityEngine.UI;
using DG.Tweening;

public class StageToast : Stage
{
    public GameObject sp_obj_PurchaseComplete { get; set; }
    public Text sp_txt_PurchaseTitle { get; set; }
    
    public Image sp_img_PurchaseMark { get; set; }


    private Vector3 PurchasePos;

    public delegate void OnToastMessageClose ();
    /// <summary>
    /// Static, so code elsewhere can close the toast without holding a reference to it; init points
    /// it at this instance, so the last initialised toast wins.
    /// </summary>
    public static OnToastMessageClose m_ToastMessageClose_Handler;

    float nowTime = 0f;
    float MaxTime = 0.5f; 
    // Use this for initialization

    public override void init()
    {
        if(GameDefine.SelectedLanguage == LocalizationMgr.ELanguage.English)
        {
            sp_img_PurchaseMark.transform.localPosition = new Vector3(-274, 1.5f, 0);
        }
        m_ToastMessageClose_Handler = ToastMessageClose;
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        PopupCallback = callback;
        if (hash.ContainsKey("TextInfo"))
        {
            sp_txt_PurchaseTitle.text = (string)hash["TextInfo"];
        }
        if (hash.ContainsKey("LocalPosition"))
        {
            sp_obj_PurchaseComplete.transform.localPosition = (Vector3)hash["LocalPosition"];
        }
        Clear();
        sp_obj_PurchaseComplete.SetActive(true);
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);

        nowTime = 0f;
    }
    public void RestartToast(string text)
    {
        nowTime = 0f;
        sp_txt_PurchaseTitle.text = text;

        sp_obj_PurchaseComplete.GetComponent<Image>().CrossFadeAlpha(1f, 0f, true);
        sp_txt_PurchaseTitle.CrossFadeAlpha(1f, 0f, true);
        sp_img_PurchaseMark.CrossFadeAlpha(1f, 0f, true);
        purchasr = false;
    }
    /// <summary>
    /// Static, so every StageToast instance shares this fade-started flag. It makes the fade calls
    /// run once per showing rather than on every frame.
    /// </summary>
    static bool purchasr = false;
    void Update()
    {
        // Closes as soon as another popup becomes current, so the toast does not stay open under a
        // newer popup.
        if (gameObject.activeSelf && MonoSingleton<StageMgr>.instance.CurPopupName != gameObject.name)
        {
            ToastMessageClose();
            return;
        }

        if (gameObject.activeSelf)
        {
            if (nowTime < MaxTime)
            {
                nowTime += Time.deltaTime;
            }
            else
            {
                if (!purchasr)
                {
                    purchasr = true;
                    Clear();
                    sp_obj_PurchaseComplete.GetComponent<Image>().CrossFadeAlpha(0f, 0.5f, true);
                    sp_txt_PurchaseTitle.CrossFadeAlpha(0f, 0.5f, true);
                    sp_img_PurchaseMark.CrossFadeAlpha(0f, 0.5f, true);
                }
                // With MaxTime at 0.5, the toast stays opaque until nowTime passes 0.5, fades over
                // the next 0.5, and closes once nowTime reaches 1.0.
                if (nowTime < MaxTime + 0.5f)
                {
                    nowTime += Time.deltaTime;
                }
                else
                {
                    ToastMessageClose();
                }
            }
        }
    }
    private void Clear()
    {
        // Resets only the colour alpha. CrossFadeAlpha fades the CanvasRenderer alpha instead,
        // which is why RestartToast also cross-fades back to 1 with zero duration.
        sp_txt_PurchaseTitle.color = new Color(sp_txt_PurchaseTitle.color.r, sp_txt_PurchaseTitle.color.g, sp_txt_PurchaseTitle.color.b, 1);
        sp_img_PurchaseMark.color = new Color(sp_img_PurchaseMark.color.r, sp_img_PurchaseMark.color.g, sp_img_PurchaseMark.color.b,1);
        Image img = sp_obj_PurchaseComplete.GetComponent<Image>();
        img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
    }
    void ToastMessageClose()
    {
        sp_obj_PurchaseComplete.SetActive(false);
        Clear();
        if (MonoSingleton<StageMgr>.instance != null)
        {
            nowTime = 0f;
            purchasr=false;
            if (MonoSingleton<StageMgr>.instance.CurPopupName == gameObject.name && gameObject.activeSelf == true)
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
            if (PopupCallback != null)
            {
                PopupCallback("No");
            }
        }
    }

    void OnDisable()
    {
        if (sp_obj_PurchaseComplete != null)
        {
            StopAllCoroutines();
            ToastMessageClose();
        }
    }
}
