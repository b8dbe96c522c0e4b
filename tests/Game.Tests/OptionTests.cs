/*
 * Exercises the option popup offline, for a player already in the lobby. Most tests run twice on
 * one data folder, so the second start proves a setting was saved. Prefs reads the saved
 * PlayerPrefs.json for the sound and language keys. A run that ends in a restart or quit is
 * recognised by its last command never being echoed.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>The option popup from the lobby, driven through the start.</summary>
    public class OptionTests
    {
        const string Option = "wait 5;tap Button_Option;wait 1;";

        /// <summary>
        /// Spaces are removed so assertions can match "Key":value however the file is spaced.
        /// </summary>
        static string Prefs(string dir) => File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")).Replace(" ", "");

        [Fact]
        public void NicknameIsKeptAndCouponRedeemed()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, Option + "tap Button_Change;wait 1;type InputField_NickName Runner7;tap Button_Confirm;wait 1;"
                + "tap sp_obj_Button_Coupon;wait 1;type InputField_Coupon ABC123;tap Button_Confirm;wait 1;show");
            Assert.Contains("sp_txt_text: Reward received.", output);
            // A fresh start on the same folder must show the new nickname, so it was saved.
            Assert.Contains("sp_txt_NickName: Runner7", Start.Run(dir, Option + "show"));
        }

        [Fact]
        public void NicknameRefusals()
        {
            // Three attempts, each followed by a show and the refusal's OK: an empty name,
            // Runner1234567 of 13 characters, and admin7.
            string output = Start.Run(Start.PlayerInLobby(), Option + "tap Button_Change;wait 1;type InputField_NickName;tap Button_Confirm;wait 1;show;tap Button_OK;"
                + "type InputField_NickName Runner1234567;tap Button_Confirm;wait 1;show;tap Button_OK;"
                + "type InputField_NickName admin7;tap Button_Confirm;wait 1;show");
            // The new offline player has no nickname yet, so an empty one is refused as the same name.
            Assert.Contains("sp_txt_text: That is already your nickname.", output);
            Assert.Contains("sp_txt_text: The nickname is too short or too long.", output);
            Assert.Contains("sp_txt_text: This nickname contains a word that is not allowed.", output);
            // Each show has a refusal on top of the option popup, so StageOption is never the only
            // one open.
            Assert.DoesNotContain("popups: StageOption\n", output);
        }

        [Fact]
        public void LanguageIsSavedAndShownAfterRestart()
        {
            string dir = Start.PlayerInLobby();
            // Confirming the language restarts the game, so wait 9 is never echoed.
            string output = Start.Run(dir, Option + "tap sp_obj_LanguageBtn;wait 1;tap Image_Bg;wait 1;show;tap Button_OK;wait 9");
            Assert.Contains("sp_txt_text: Change the language? The game will restart.", output);
            Assert.DoesNotContain("> wait 9", output);
            Assert.Contains("\"SelectedLanguage\":22", Prefs(dir));
            // The show before the second choice prints the first choice's language, Japanese.
            // Image_Bg#1 is then picked, and the third start checks it shows in Korean.
            output = Start.Run(dir, Option + "show;tap sp_obj_LanguageBtn;wait 1;tap Image_Bg#1;wait 1;tap Button_OK;wait 9");
            Assert.Contains("sp_txt_Title: オプション", output);
            Assert.Contains("sp_txt_Language: 言語", output);
            // A text the chosen language lacks shows in the default language; only the new player's nickname is blank.
            Assert.Contains("sp_txt_Change: Change", output);
            // The lookahead skips sp_txt_NickName:, so any other sp_txt_ text left empty fails the
            // test.
            Assert.DoesNotMatch(@"sp_txt_(?!NickName:)\w+: \r?\n", output);
            Assert.Contains("sp_txt_Title: 옵션", Start.Run(dir, Option + "show"));
        }

        [Fact]
        public void SoundAndNotificationSwitchesAreKept()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, Option + "tap Button_SoundBGM;tap Button_SoundSFX;tap Button_NotificationStamina;tap Button_NotificationFreeDraw;tap Button_Close;wait 1;show");
            Assert.Contains("UTNotifications: cancelled 3", output);
            Assert.Contains("UTNotifications: cancelled 1", output);
            Assert.Contains("popups: \n", output);
            Assert.Contains("\"BGM_Mute\":1", Prefs(dir));
            Assert.Contains("\"Sound_Mute\":1", Prefs(dir));
            // A fresh start that only closes the popup logs the same cancellation again, so the
            // notification switch was kept.
            Assert.Contains("UTNotifications: cancelled 3", Start.Run(dir, Option + "tap Button_Close"));
        }

        [Fact]
        public void FacebookCancelledCustomerCentreAndWithdrawal()
        {
            string output = Start.Run(Start.PlayerInLobby(), Option + "tap sp_obj_FaceBookFirst;wait 1;show;tap Button_CustomerCenter;"
                + "tap Button_Withdrawal;wait 1;tap Button_OK;wait 1;show;tap Button_OK;wait 9");
            // The Facebook button still reads Facebook Login, so no log-in took place. The
            // withdrawal's OK then ends the start, and wait 9 never runs.
            Assert.Contains("sp_txt_FaceBookLogin: Facebook Login\n", output);
            Assert.Contains("OpenURL: /kakao/customercenter?userid=1", output);
            Assert.Contains("sp_txt_text: Your account has been withdrawn.", output);
            Assert.DoesNotContain("> wait 9", output);
        }

        [Fact]
        public void AdminPanelDoesNotOpenForOfflineUserCode()
        {
            // Ten SFX presses, which open the panel in the online test, leave it closed for this
            // offline player.
            string output = Start.Run(Start.PlayerInLobby(), Option + string.Concat(System.Linq.Enumerable.Repeat("tap Button_SoundSFX;", 10)) + "wait 1;tap Open Admin Helper;show");
            Assert.Contains("nothing to tap: Open Admin Helper", output);
            Assert.Contains("popups: StageOption\n", output);
            Assert.DoesNotContain("StageAdminHelper", output);
        }
    }
}
