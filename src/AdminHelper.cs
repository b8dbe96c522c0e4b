/*
 * Shows a developer overlay. When isValid is set, it draws a button that toggles a flag, and
 * Update opens the StageAdminHelper popup from that flag. When isInfoShown is set, it draws the
 * user id and a smoothed frame rate. ControlKeyCodeFunction finds the main character once and
 * forwards a key code to it.
 */
using UnityEngine;
using RennoTro;
using static TangentFramework.HttpNetwork;

public class AdminHelper : MonoBehaviour
{
    public static bool isValid = false;

    GUIStyle guiLabel_FrameInfo;
    float height;
    float width;
    Rect helperBtnRect;
    string info;

    TomInGameManager m_ingameManager = null;
    TomRunnerController character = null;

    public static bool isInfoShown = false;
    float deltaTime = 0.0f;
    bool isHelperOpened = false;

    void Start()
    {
        height = Screen.height;
        width = Screen.width;

        guiLabel_FrameInfo = new GUIStyle();
        guiLabel_FrameInfo.fontSize = 20;
        guiLabel_FrameInfo.normal.textColor = Color.black;
        guiLabel_FrameInfo.alignment = TextAnchor.UpperLeft;

        // Places the button at the top right, sized from the screen captured in Start; on a
        // 1080x1920 screen it sits at x 864, y 153.6 and measures 180 by 128.
        helperBtnRect = new Rect(width - width / 10f * 2, height / 15f * 1.2f, width / 6f, height / 15f);
    }

    void Update()
    {
        // Smooths the frame time with factor 0.1: from 0.02 s, a 0.03 s frame gives 0.021 s, which
        // OnGUI shows as fps 47.
        if (isInfoShown)
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        if (!isValid)
            return;

        // Opens the popup only if it is not already current, then clears both flags, so the button
        // stays hidden until something sets isValid again.
        if (isHelperOpened && MonoSingleton<StageMgr>.instance.CurPopupName != "StageAdminHelper")
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageAdminHelper", null, (str) => { }, false);
            isHelperOpened = false;
            isValid = false;
        }
    }

    void OnGUI()
    {
        if (!isInfoShown && !isValid)
            return;

        if (isValid)
        {
            if (GUI.Button(helperBtnRect, isHelperOpened ? "Close\nAdmin\nHelper" : "Open\nAdmin\nHelper"))
            {
                isHelperOpened = !isHelperOpened;
            }
        }

        float fps = 1.0f / deltaTime;
        if (isInfoShown)
        {
            info = string.Format("userid {0} / fps {1}", MonoSingleton<PlayerData>.instance.m_UserId, Mathf.FloorToInt(fps));

            Vector2 textSize = guiLabel_FrameInfo.CalcSize(new GUIContent(info));
            Rect rectLabel_FrameInfo = new Rect(Screen.width - textSize.x - 70, 0f, textSize.x, textSize.y);
            // The size is set after CalcSize, so the measured rect uses the size from the previous
            // frame; a width of 1080 gives 108 - 54 = 54.
            guiLabel_FrameInfo.fontSize = (int)(Screen.width * 0.1f) - (int)(Screen.width * 0.1f) / 2;
            guiLabel_FrameInfo.normal.textColor = new Color(8f, 0f, 255f);
            if (StageLobby.instance != null)
                guiLabel_FrameInfo.font = StageLobby.instance.sp_txt_playerlevel.font;
            GUI.Label(rectLabel_FrameInfo, info, guiLabel_FrameInfo);
        }

    }

    void ControlKeyCodeFunction(string keycode)
    {
        // A failed cast or lookup is swallowed and leaves the field null, so the next call
        // retries; once found, the manager and character are reused.
        if (m_ingameManager == null)
        {
            try
            {
                m_ingameManager = (TomInGameManager)InGameManager.Instance;
            }
            catch { }
        }

        if (m_ingameManager == null)
            return;

        if (character == null)
        {
            try
            {
                character = m_ingameManager.GetMainCharacter();
            }
            catch { }
        }

        if (character == null)
            return;

        character.ControlKeyCodeFunction(keycode);
    }

}
