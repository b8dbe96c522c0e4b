/*
 * Drives the lobby side of the out-of-game tutorial. On init it either shows a quit-only popup,
 * when the tutorial manager reports a server error, or sends "OutCameTutorialStart" to begin the
 * steps. Each click passes through base handling and EnsureButtonIsBlockedByTutorial first. Clicks
 * that get through open the shop, character or guide quest popup, or send tutorial events through
 * ListenerManager. Opening any of those popups moves the character anchor down to
 * PopupOpenCharacterPos, and leaving the shop puts it back at LobbyCharacterPos.
 */
using UnityEngine;
using UnityEngine.UI;
using static TangentFramework.HttpNetwork;
using static CustomNetwork;
using RennoTro;

public class StageOutGameTutorial : RennoTro.Stage, IListener
{
    /// <summary>
    /// One-shot guard shared by two buttons. sp_obj_DrawOpen02 and sp_obj_CharacterSkillBtn both
    /// set it, and only sp_obj_ShopCloseBtn clears it. So after either button fires once, both
    /// ignore clicks until the shop close button is pressed.
    /// </summary>
    bool GachaFirstClick = false;

    //Stage Out Game Tutorial.
    [RennoTro.SP("sp_obj_Tutorial")]
    public GameObject sp_obj_Tutorial { get; set; }
    [RennoTro.SP("sp_txt_tutorialTextBox")]
    public Text sp_txt_tutorialTextBox { get; set; }
    [RennoTro.SP("sp_obj_ShopHand")]
    public GameObject sp_obj_ShopHand { get; set; }
    [RennoTro.SP("sp_obj_ShopBtn")]
    public GameObject sp_obj_ShopBtn { get; set; }
    [RennoTro.SP("sp_obj_tutorial_Image_Balloon")]
    public GameObject sp_obj_tutorial_Image_Balloon { get; set; }
    [RennoTro.SP("sp_obj_tutorial_Image_Jake01")]
    public GameObject sp_obj_tutorial_Image_Jake01 { get; set; }
    [RennoTro.SP("sp_obj_tutorial_Image_Jake02")]
    public GameObject sp_obj_tutorial_Image_Jake02 { get; set; }
    [RennoTro.SP("sp_obj_tutorial_Image_Jake03")]
    public GameObject sp_obj_tutorial_Image_Jake03 { get; set; }

    //Tutorial Gacha.
    [RennoTro.SP("sp_obj_ShopDraw")]
    public GameObject sp_obj_ShopDraw { get; set; }
    [RennoTro.SP("sp_obj_ShopDrawNonClick")]
    public GameObject sp_obj_ShopDrawNonClick { get; set; }
    [RennoTro.SP("sp_obj_DrawOpen01")]
    public GameObject sp_obj_DrawOpen01 { get; set; }
    [RennoTro.SP("sp_obj_DrawOpen02")]
    public GameObject sp_obj_DrawOpen02 { get; set; }
    [RennoTro.SP("sp_obj_DrawHand")]
    public GameObject sp_obj_DrawHand { get; set; }
    [RennoTro.SP("sp_obj_ShopCloseBtn")]
    public GameObject sp_obj_ShopCloseBtn { get; set; }
    [RennoTro.SP("sp_obj_ShopCloseHand")]
    public GameObject sp_obj_ShopCloseHand { get; set; }

    //Tutorial Character.
    [RennoTro.SP("sp_obj_CharacterBtn")]
    public GameObject sp_obj_CharacterBtn{ get; set; }
    [RennoTro.SP("sp_obj_CharacterNonClickBtn")]
    public GameObject sp_obj_CharacterNonClickBtn{ get; set; }
    [RennoTro.SP("sp_obj_CharacterHand")]
    public GameObject sp_obj_CharacterHand { get; set; }
    [RennoTro.SP("sp_obj_FinnBtn")]
    public GameObject sp_obj_FinnBtn { get; set; }

    //Tutorial Character Skill UI
    [RennoTro.SP("sp_obj_CharacterSkill")]
    public GameObject sp_obj_CharacterSkill{ get; set; }
    [RennoTro.SP("sp_obj_CharacterSkillBtn")]
    public GameObject sp_obj_CharacterSkillBtn{ get; set; }
    [RennoTro.SP("sp_obj_CharacterSkillHand")]
    public GameObject sp_obj_CharacterSkillHand { get; set; }

    //Tutorial Popup Position Move.
    [RennoTro.SP("sp_obj_CharacterPos")]
    public GameObject sp_obj_CharacterPos { get; set; }
    /// <summary>
    /// Anchor position while a popup is open, 144 units below the lobby position. LobbyCharacterPos
    /// is zero: init places the anchor there, and leaving the shop returns it there.
    /// </summary>
    Vector3 PopupOpenCharacterPos = new Vector3(0, -144f, 0);
    Vector3 LobbyCharacterPos = Vector3.zero;

    //Tutorial GuideQuest
    [RennoTro.SP("sp_obj_ShopBtnNonClick")]
    public GameObject sp_obj_ShopBtnNonClick { get; set; }
    [RennoTro.SP("sp_obj_GuideIcon")]
    public GameObject sp_obj_GuideIcon { get; set; }
    [RennoTro.SP("sp_obj_NonClickGuideBtn")]
    public GameObject sp_obj_NonClickGuideBtn{ get; set; }
    [RennoTro.SP("sp_obj_GuideLine")]
    public GameObject sp_obj_GuideLine { get; set; }
    [RennoTro.SP("sp_obj_GuideHand")]
    public GameObject sp_obj_GuideHand { get; set; }

    public override void init()
    {
        // Multi-touch is off from here on; OnEnable sets it back to true whenever this object is
        // enabled again.
        Input.multiTouchEnabled = false;

        //캐릭터 노션이 튜토리얼 완료후 펫이랑 겹치는 경우가 있어 보정 함.
        sp_obj_CharacterPos.transform.localPosition = LobbyCharacterPos;

        // Registration pairs with HandleEvent below, which accepts every event and does nothing
        // with it.
        MonoSingleton<ListenerManager>.instance.AddListener(this);

        //튜토리얼 중 네트워크 통신이 끊긴 경우 튜토리얼 재시작 할 수 있음. 
        if (MonoSingleton<TutorialMgr>.instance.GetTutorialServerError())
        {
            //튜토리얼 강제 종료 서버.
            this.gameObject.SetActive(false);
            //WarningQuitMessage
            string Message = LocalizationMgr.GetMessage(-1);
            // The stage is deactivated before this popup opens. The popup's callback quits the
            // application whatever string it receives.
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", Message), delegate(string str)
            {
                //튜토리얼 앱 강제종료.
                Application.Quit();
            });
        }
        else
        {
            //외부 씬에서 튜토리얼 시작하기. 
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("OutCameTutorialStart");
        }

        //소팅 순서 바꾸기. 
        BuildUI.Instance.SetCanvasSortOder(this.gameObject.name);
    }

    /// <summary>
    /// Runs base handling first and then drops any click that EnsureButtonIsBlockedByTutorial
    /// reports as blocked. Remaining clicks are dispatched by GameObject name, and names not listed
    /// fall to the no-op default.
    /// </summary>
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        if (EnsureButtonIsBlockedByTutorial(go))
        {
            return;
        }

        switch (go.name)
        {
            #region 상점 버튼.
            case "sp_obj_ShopBtn":
                // A second click while the shop is already the current popup does nothing, so the
                // shop is not opened twice.
                if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageShop")
                    return;

                // The shop opens on its "Draw" type with an empty close callback, and the
                // character anchor then moves to PopupOpenCharacterPos.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Draw"), delegate (string str)
                {
                });

                //펫 캐릭터 이동.
                sp_obj_CharacterPos.transform.localPosition = PopupOpenCharacterPos;
                break;
            #endregion

            #region 튜토리얼 상점 Draw 버튼.
            case "sp_obj_ShopDraw":
                // Only raises "TutorialGachaBtnClick" to listeners; nothing is opened here.
                MonoSingleton<ListenerManager>.instance.SendDirectEvent("TutorialGachaBtnClick");
                break;

            case "sp_obj_DrawOpen02":
                // A repeat click, such as a double tap, is ignored until sp_obj_ShopCloseBtn
                // clears the flag. The first click sends "TutorialBtnClick", closes the current
                // popup and resets the anchor.
                if (GachaFirstClick)
                    return;

                GachaFirstClick = true;
                MonoSingleton<ListenerManager>.instance.SendDirectEvent("TutorialBtnClick");
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);

                //펫 캐릭터 원래 위치로 초기화.
                sp_obj_CharacterPos.transform.localPosition = LobbyCharacterPos;

                break;

            case "sp_obj_ShopCloseBtn":
                // Clearing the flag re-arms both sp_obj_DrawOpen02 and sp_obj_CharacterSkillBtn.
                // Unlike the draw reveal, this closes the popup before sending "TutorialBtnClick".
                GachaFirstClick = false;
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                MonoSingleton<ListenerManager>.instance.SendDirectEvent("TutorialBtnClick");

                //펫 캐릭터 원래 위치로 초기화.
                sp_obj_CharacterPos.transform.localPosition = LobbyCharacterPos;
                break;
            #endregion

            #region 튜토리얼 캐릭터 
            // Opens the character popup with no parameters and moves the anchor down; nothing in
            // this class moves it back afterward.
            case "sp_obj_CharacterBtn":
                //세팅창 -> 캐릭터 정보창 -> 펫 캐릭터 확인 버튼.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageSetCharacter", null, delegate (string str) {});

                //펫 캐릭터 이동.
                sp_obj_CharacterPos.transform.localPosition = PopupOpenCharacterPos;

                break;
            #endregion
            #region 캐릭터 강화 버튼.
            case "sp_obj_CharacterSkillBtn":
                // Shares GachaFirstClick with the draw reveal. If the reveal set it and the shop
                // close button has not cleared it yet, this click is ignored. After one skill-up
                // event, further clicks are ignored too.
                if (GachaFirstClick)
                    return;

                GachaFirstClick = true;
                MonoSingleton<ListenerManager>.instance.SendDirectEvent("TutorialCharacterSkillUp");
                break;
            #endregion
            #region 퀘스트 가이드 버튼.
            case "sp_obj_GuideIcon":
                //최초 가이드 퀘스트 옵셔널 처리후 갱신 할 수 있도록... 
                sp_obj_GuideIcon.GetComponent<Button>().interactable = false;
                
                MonoSingleton<StageMgr>.instance.OpenPopup("StageGuideQuest", null, delegate (string str) {});

                //펫 캐릭터 이동.
                sp_obj_CharacterPos.transform.localPosition = PopupOpenCharacterPos;
                break;
            #endregion
            default:
                break;
        }
    }
    /// <summary>
    /// Re-enables multi-touch each time the stage is enabled, undoing the setting made in init.
    /// </summary>
    void OnEnable()
    {
        Input.multiTouchEnabled = true;
    }

    /// <summary>
    /// Returns true for every event and ignores both its name and its data.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        return true;
    }
}
