/*
 * Two lookup tables for placing UI stages: GetCanvasNameOfStage maps a stage name to the canvas
 * that hosts it, and GetCanvasSortOrderFromName maps that canvas name to its sort order. Chaining
 * them gives a stage's draw layer; for example StageToast maps to d11_SubUIPopupCanvas and then to
 * 11, above StageResult at d5_PopupCanvas and 5. Each prefixed canvas's order equals the number
 * after its d, and the two unprefixed canvases get 0 and 1.
 */
using RennoTro;
using UnityEngine;

public class UIBUilderInfo : MonoBehaviour {

    //ELSARIX 소스 커스텀 할 경우 새 프로젝트 생길 때마다 UIBUilderInfo에 stage 추가 
    public static string GetCanvasNameOfStage(string _name)
    {
        // Matching is exact and case-sensitive; a stage not listed returns an empty string, which
        // the sort-order lookup maps to -1.
        switch (_name)
        {
            case "StageLobby":
            {
                return "OutGameCanvas";
			} 
            // Stages sharing a case share one canvas, so this table sets no order among them.
            case "StageInGame":
            case "StageInGameTimeCount" :
            {
                return "InGameCanvas";
			} 
            case "StageInGameRelay":
            case "StageInGamePause":
            case "StageInGameLoading" :
            {
                return "d2_InGamePopupCanvas";
			} 
            
            //공통팝업
            case "StageAdventureRunLobby":
            case "StageTimeAttackLobby":
            case "StageItemInven":
            case "StageQuest":
            case "StageRanking":
            case "StageSetCharacter":
            case "StageShop":
            case "StageSetTreasure":
            case "StageFriend" :
            case "StageMail" :
            case "StageOption" :
			case "StageInGameContinue":
            case "StageResult" :
            { 
                // Most popups land here at order 5; the later groups sit above it in the order d7,
                // d8, d9, d10, d11, d20, d300.
                return "d5_PopupCanvas";
			}
			//상위 팝업
			case "StagePopupWeeklyReward":
			case "StagePopupFriendsWeeklyReward":
            case "StageEpisodeMapAdv" :
            case "StageCharacterLevelUp" : 
            case "StageCharacterBreakLimit" : 
            case "StageTreasureExtendInven" : //추가슬롯
            case "StageEnhanceTreasure" : //강화
            case "StageEvolveTreasure" : //성장
            case "StageTreasureDetail":
            case "StageItemExtract":
            case "StagePopupTextField" : //닉네임
            case "StagePopupSelectLanguage": //언어환경
            case "StagePopupBooster"://부스터
            case "StageSetTreasureBook" : //도감
            case "StageGachaAndUnLockResult":
            case "StagePopupTeamBonus": //팀보너스
            case "StageCharacterEvolution" :
            case "StagePopupRewardList": // 보상 리스트
            case "StageAttendance":
            {
				return "d7_PopupCanvas";
			}
            case "StageToolTip":
            case "StageTreasureExtract" :
            case "StageTreasureSell" :
            case "StageEvolveTreasureResult" :
            case "StageEnhanceTreasureResult" :
            case "StageCharacterSkill" :
            case "StagePopupRankingReward":
            case "StagePopupWeeklyRankingInfo":
            case "StagePopupSelectTreasure":
			case "StagePopupEvolveFail":
			case "StagePopupEvolveSuccess":

            // The blank line above does not end the group; these cases fall into the same d8
            // block.
            case "StagePopupBuyMaterials" : // 강화/성장  재료구입
            case "StageMedalShop" :
            case "StagePopupTreasureBookDetail" :
			case "StageCharacterEvolutionResult":
			case "StagePopupResultBoxOpen":
			case "StagePopupUnlockSkill" :
			{
				return "d8_PopupCanvas";
			}
            case "StageRankingBasicPopUp" :
            case "StageBoastRareCharacter" :
            case "StageRankingBoast": // 랭킹 자랑하기 결과
			{
				return "d9_PopupCanvas";
			}
            case "StagePopupTimeAttackOpen":
			case "StageAdminHelper":
            case "StageGuideQuest" :
			{
				return "d10_SubUIPopupCanvas";
			}
            case "StageBasicPopup":
            case "StageWebView":
            case "StageOutGameTutorial" :
            case "StageToast" :
            case "StageQuestGetReward" :
			{
                return "d11_SubUIPopupCanvas";
			}
            case "StagePlayerLevelUp" :
            case "StageImgNotice" :
            case "StageBM":
			{
				return "d20_PopupCanvas";
			}
            case "StagePopupBoast" :
			{
				// StagePopupBoast alone gets the highest canvas, order 300.
				return "d300_PopupCanvas";
			}
        }

        return string.Empty;
    }

    //기준값. 어떤 스테이지 팝업이라도 항상 Uibuilder 에 선언된 sotationLayer 보다 높습니다
    public static int GetCanvasSortOrderFromName(string _name)
	{
        // Keys must exactly match the canvas strings returned by GetCanvasNameOfStage; any other
        // name returns -1.
        switch (_name)
        {
            case "OutGameCanvas":
			{
                return 0;
			} 
			case "InGameCanvas":
			{
				return 1;
			} 
			case "d2_InGamePopupCanvas":
			{
				return 2;
			} 
            
            //SuperUI
			case "d5_PopupCanvas":
			{ 
				return 5;
			}
			
			//SuperUI + 1
			case "d7_PopupCanvas":
			{
				return 7;
			}
			//SuperUI + 2
			case "d8_PopupCanvas":
			{
				return 8;
			}
			//SuperUI + 3
			case "d9_PopupCanvas":
			{
				return 9;
			}
			//SuperUI + 4
			case "d10_SubUIPopupCanvas":
			{
				return 10;
			}
			//SuperUI + 5
			case "d11_SubUIPopupCanvas":
			{
				return 11;
			}
			//SuperUI + 6
			case "d20_PopupCanvas":
			{
				return 20;
			}
			//SuperUI + 7
			case "d300_PopupCanvas":
			{
				// Orders are not consecutive: values in between, such as 12 or 100, are never
				// returned.
				return 300;
			}	
		}

		// -1 is the only negative result, so it marks an unknown name.
		return -1;
	}
}
