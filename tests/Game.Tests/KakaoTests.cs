using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Kakao build (GAME_BUILD_TYPE=Korea_Kakao) against the stand-in server: its log-in and terms, the rank brag, the friend invite, the message switch and the log-out.</summary>
    public class KakaoTests
    {
        const string Login = "wait 10;tap Button_AccessTerm;tap Button_InfomationAgreement;tap sp_btn_Kakao;wait 8;tap Button_Close;wait 1;tap Close;wait 1;";

        static string Kakao(string commands) { return OnlineTests.Online(commands, "Korea_Kakao"); }

        [Fact]
        public void TheFirstStartShowsTheTermsWhoseTogglesTickTheirAgreementAndWhoseButtonsOpenTheWebView()
        {
            // Splitting on the echoed "> show" makes shows[i] the output after the i-th show, so
            // indexes 1 to 5 match the five shows. AccessTerm tapped twice ends unticked, so the
            // terms remain at the fourth show. The last tap ticks it, and the Kakao button
            // replaces the terms.
            string[] shows = Kakao("wait 10;show;tap sp_btn_InfomationAgreement;wait 1;show;tap Button_Close;wait 1;tap sp_btn_AccessTerm;wait 1;show;tap Button_Close;wait 1;"
                + "tap Button_AccessTerm;tap Button_AccessTerm;tap Button_InfomationAgreement;show;tap Button_AccessTerm;show").Split("> show");
            Assert.Contains("sp_txt_GameClause: I agree to the terms of service.", shows[1]);
            Assert.DoesNotContain("sp_txt_Kakao:", shows[1]);
            Assert.Matches("UniWebView: load http://127.0.0.1:[0-9]+/kakao/informationagreement", shows[1]);
            Assert.Contains("popups: StageWebView", shows[2]);
            Assert.Contains("popups: StageWebView", shows[3]);
            Assert.Contains("sp_txt_GameClause", shows[4]);
            Assert.Contains("sp_txt_Kakao:", shows[5]);
            Assert.DoesNotContain("sp_txt_GameClause", shows[5]);
        }

        [Fact]
        public void TheSecondTermsButtonLoadsItsOwnPage()
        {
            string output = Kakao("wait 10;tap sp_btn_InfomationAgreement;wait 1;tap Button_Close;wait 1;tap sp_btn_AccessTerm;wait 1");
            Assert.Matches("UniWebView: load http://127.0.0.1:[0-9]+/kakao/accessterm", output);
        }

        [Fact]
        public void TheKakaoButtonLogsInToTheLobbyAndTheNextStartLogsInByItself()
        {
            // The start after '|' has no taps. Only one LoginKakao call appears, yet both starts
            // post LoginWithKakao and reach the level 5 lobby, so the saved log-in is reused.
            string output = Kakao(Login + "show|wait 10;show");
            Assert.Single(Regex.Matches(output, "called KakaoPlatformHelper::LoginKakao"));
            Assert.Equal(2, Regex.Matches(output, "sp_txt_playerlevel: Lv.5").Count);
            Assert.Equal(2, Regex.Matches(output, "POST /user/LoginWithKakao").Count);
            Assert.Contains("GET /kakao/v1/user/me", output);
        }

        [Fact]
        public void ARunThatRaisesTheRankOffersTheBragWhichSendsTheGameAndTheKakaoMessage()
        {
            // wait 52 lets the adventure run end before OK. The brag then sends one request to the
            // game server and one to Kakao's message API, and both appear in the request log.
            string output = Kakao(Login + "tap Button_Run;wait 2;tap Button_AdventureRun;wait 52;tap Button_OK;wait 5;show;"
                + "tap sp_btn_Select;wait 1;tap sp_btn_SendBtn;wait 1;show;tap sp_btn_Confirm;wait 2");
            Assert.Contains("popups: StageRankingBoast", output);
            Assert.Contains("sp_txt_Name: Nightowl", output);
            Assert.Contains("sp_txt_MainInfo: Main Info Boast Nightowl", output);
            Assert.Contains("POST /friend/SendKaKaoGameMessage", output);
            Assert.Contains("POST /kakao/v1/api/talk/message/send", output);
            Assert.Contains("StageToast popup is opened", output);
        }

        [Fact]
        public void TheInviteTabListsTheKakaoFriendsWhoDoNotPlayAndInvitesOne()
        {
            string output = Kakao(Login + "tap sp_obj_InviteBtn;wait 2;show;tap sp_btn_Invite#1;wait 2");
            Assert.Contains("sp_txt_NickName: Sunny", output);
            Assert.Contains("sp_txt_NickName: Marlow", output);
            Assert.DoesNotContain("sp_txt_NickName: Nightowl", output);
            // .* does not cross a line end, so the invite request must be on the line right after
            // the Kakao message request, which fixes their order.
            Assert.Matches("POST /kakao/v1/api/talk/message/send\r?\n.*POST /friend/InviteFriend", output);
        }

        [Fact]
        public void TheKakaoMessageSwitchIsSentWhenTheOptionsClose()
        {
            string output = Kakao(Login + "tap Button_Option;wait 1;show;tap sp_btn_KakaoBtn;tap Button_Close;wait 1;show");
            Assert.Contains("sp_txt_KakaoIDDigit: 880001", output);
            Assert.Contains("POST /game/SetReceiveKaKaoMsg", output);
            // "popups:" followed at once by a line end means no popup is open after the close.
            Assert.Matches("popups: \r?\n", output);
        }

        [Fact]
        public void KakaoLogoutQuitsAndTheNextStartAsksForTheLogInAgain()
        {
            // After the log-out is confirmed, the next start shows the terms again. LoginWithKakao
            // was posted only once, by the first start.
            string output = Kakao(Login + "tap Button_Option;wait 1;tap Button_KakaoLogOut;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 1|wait 10;show");
            Assert.Contains("logout Kakao succeeded", output);
            Assert.Contains("sp_txt_GameClause: I agree to the terms of service.", output);
            Assert.Single(Regex.Matches(output, "POST /user/LoginWithKakao"));
        }
    }
}
