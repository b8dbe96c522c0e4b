/*
 * Runs a three-step countdown while gameplay is nearly frozen, then hands control back to
 * StageInGame. Activation sets Time.timeScale to 0.0000001 and starts the Pause coroutine. The
 * static type field, set beforehand by other stages, decides how Clear resumes play.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using RennoTro;

public class StageInGameTimeCount : Stage
{
    public Image sp_img_Circle { get; set; }
    public Text sp_txt_Count { get; set; }

    public enum pauseType
    {
        InGame_UnPause,
        Revival,
    }

    float time = 0;
    private static bool startcount = false;
    int count = 3;
    public static pauseType type = pauseType.InGame_UnPause;
    float numberchangeTime = 1f;

    public override void init()
    {
    }
    public override void OnStageActivated()
    {
        startcount = true;
        Time.timeScale = 0.0000001f;
        StartCoroutine(Pause(160000));
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    protected override void setVariable()
    {
    }

    IEnumerator Pause(float delay)
    {
        while (count > 0)
        {
            if (time < numberchangeTime)
            {
                // Multiplying by timeScale cancels the tiny scale: 160000 × 0.0000001 = 0.016 per
                // frame, so each number lasts about 63 frames.
                time += delay* Time.timeScale;  
            }
            else
            {
                count -= 1;
                time = 0;
                sp_txt_Count.text = count.ToString();
            }

            // time runs from 0 up to just over 1, which matches the image's 0–1 fill range.
            sp_img_Circle.fillAmount = time;
            yield return null;
        }

        Clear();
    }

    public override void loop()
    {
        base.loop();
    }

    public static bool IsCounting()
    {
        return startcount;
    }

    /// <summary>
    /// Resets the counter and text to 3 for the next activation. Only the Revival branch restores
    /// Time.timeScale here; the InGame_UnPause branch sends an event and leaves timeScale
    /// unchanged.
    /// </summary>
    void Clear()
    {
        startcount = false;
        sp_img_Circle.fillAmount = 0;
        time = 0;
        count = 3;
        sp_txt_Count.text = count.ToString();

        if (type == pauseType.InGame_UnPause)
        {
            MonoSingleton<StageMgr>.instance.SetCurStage("StageInGame");
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGame_UnPause");
        }
        else if(type == pauseType.Revival)
        {
            Time.timeScale = 1;
            MonoSingleton<StageMgr>.instance.SetCurStage("StageInGame");
        }
    }
}
