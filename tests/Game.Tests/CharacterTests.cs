/*
 * Drives the game through Start.Run command strings made of taps, waits and show dumps of the open
 * popups and sp_txt_ texts, then checks the output by substring. Each test keeps one data folder.
 * A later Run on that folder starts the game again, so its output shows what the earlier run
 * saved, such as the diamonds left after a purchase. The shared constants are joined with ';' to
 * put a purchase or the guide's quests ahead of a scenario.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player's characters, from the lobby of a player who has been through the first start.</summary>
    public class CharacterTests
    {
        // Bubblegum is the third character of StageSetCharacter's list, bought for 80 of the 100 diamonds.
        const string BuyBubblegum = "wait 4;tap Button_Character;wait 2;tap sp_img_CharIcon#3;wait 1;tap sp_obj_BuyNowBtn;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 2";

        // The guide quests "Visit the shop" and "Gear up" claimed; the next one, "Potion power", moves to StageCharacterLevelUp.
        const string ToPotionGuide = "wait 6;tap sp_img_GuideIcon;wait 1;tap sp_obj_MovedBtn;wait 2;tap Button_Close;wait 1;tap sp_img_GuideIcon;wait 1;tap sp_obj_RewardBtn;wait 2;tap Button_Transparent;wait 1;"
            + "tap sp_obj_MovedBtn;wait 2;tap sp_obj_ActiveInven#1;wait 1;tap sp_btn_Eqip;tap sp_obj_SelectArrow1;wait 1;tap sp_btn_Close;wait 1;tap sp_img_GuideIcon;wait 1;tap sp_obj_RewardBtn;wait 2;tap Button_Transparent;wait 1";

        [Fact]
        public void BuyingACharacterSpendsItsPriceAndAddsItToTheList()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, BuyBubblegum + ";show");
            Assert.Contains("popups: StageSetCharacter, StageGachaAndUnLockResult", output);
            Assert.Contains("sp_txt_CharName: Bubblegum", output);
            // This restart reads the saved balance: 20 is 100 − 80 for Bubblegum. The relay button
            // no longer warns, because a second character is now owned.
            string again = Start.Run(dir, "wait 4;tap Button_1ndPlus;wait 1;show");
            Assert.Contains("sp_txt_cash: 20", again);
            Assert.DoesNotContain("A relay team needs two characters", again);
        }

        [Fact]
        public void TooFewDiamondsShowTheRefusalAndBuyNothing()
        {
            string dir = Start.PlayerInLobby();
            // Spends diamonds first. The balance later reads 55, so this buy took 45 of the 100
            // and left fewer than Bubblegum's 80, which is why the buy below is refused.
            Start.Run(dir, "wait 4;tap Button_CoinPlus;wait 2;tap sp_btn_Buy;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 1");
            // Cancelling the refusal and closing the character screen lets the relay button show
            // its two-character warning, since nothing was bought.
            string output = Start.Run(dir, "wait 4;tap Button_Character;wait 2;tap sp_img_CharIcon#3;wait 1;tap sp_obj_BuyNowBtn;wait 1;show;"
                + "tap sp_obj_twobuttonpopup/Button_Cancel;wait 1;tap Button_Close;wait 1;tap Button_1ndPlus;wait 1;show");
            Assert.Contains("sp_txt_text: Not enough Diamond. Go to the shop?", output);
            Assert.Contains("A relay team needs two characters", output);
            Assert.DoesNotContain("StageGachaAndUnLockResult", output);
            Assert.Contains("sp_txt_cash: 55", output);
        }

        [Fact]
        public void TheRelayTeamAndTheMainRunnerAreKept()
        {
            string dir = Start.PlayerInLobby();
            // Bubblegum is made the second runner right after the purchase. The restart below
            // expects Bubblegum named and Morning kept as the run number, which shows the choice
            // was saved.
            string output = Start.Run(dir, BuyBubblegum + ";tap Button_CharConfirm;wait 1;tap sp_obj_SeletBtnSecond;wait 1;show;tap Button_1st;wait 1");
            Assert.Contains("sp_txt_PurchaseTitle: Set as the second runner.", output);
            Assert.Contains("sp_txt_SelectedText: Morning\nsp_txt_Level: \nsp_txt_SelectedText: \nsp_txt_Level: \nsp_txt_SelectedText: Afternoon", output);
            string again = Start.Run(dir, "wait 4;tap Button_Character;wait 2;show");
            Assert.Contains("sp_txt_charname: Bubblegum", again);
            Assert.Contains("sp_txt_RunNumber: Morning", again);
        }

        [Fact]
        public void ASkillLevelUpSpendsPiecesAndRaisesTheNextCost()
        {
            string dir = Start.PlayerInLobby();
            // The piece buy must log the skill level-up. The restart then reads the saved piece
            // count and the new price, both 6.
            string output = Start.Run(dir, "wait 4;tap Button_Character;wait 2;tap sp_obj_CharPieceBuy;wait 2;show");
            Assert.Contains("Character SkillLevelUp", output);
            string again = Start.Run(dir, "wait 4;tap Button_Character;wait 2;show");
            Assert.Contains("sp_txt_CharPieceText: 6\nsp_txt_PiecePrice: / 6", again);
        }

        // The guide's "Potion power" opens StageCharacterLevelUp again while no potion is used; each buy in the shop is 5 potions.
        const string ToLevelUp = "wait 6;tap sp_img_GuideIcon;wait 1;tap sp_obj_MovedBtn;wait 2;";
        const string BuyPotions = "tap sp_btn_Buy;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 2;";

        [Fact]
        public void PotionsReachTheCapWhereTheLimitBreaksAndTheRefusalOpensThePotionShop()
        {
            string dir = Start.PlayerInLobby();
            // Taps the first potion slot with none owned, so the refusal appears. Its OK opens the
            // potion shop, where BuyPotions runs twice before the shop's diamonds and coins are
            // shown.
            string output = Start.Run(dir, ToPotionGuide + ";tap sp_obj_MovedBtn;wait 2;tap sp_btn_LevelupBtn;wait 1;tap sp_img_ItemIcon01;wait 1;show;"
                + "tap sp_obj_twobuttonpopup/Button_OK;wait 2;" + BuyPotions + BuyPotions + "show");
            Assert.DoesNotContain("StageCharacterBreakLimit", output);
            Assert.Contains("sp_txt_text: Not enough Tiny EXP Potion. Go to the shop?", output);
            Assert.Contains("popups: StageShop\nsp_txt_cash: 100\nsp_txt_coin: 3,700", output);
            Assert.Contains("sp_txt_Name: EXP Potion x5", output);

            // 17 potions: 15 raise Finn to the cap, level 5; one more is refused there and kept.
            string cap = Start.Run(dir, ToLevelUp + string.Concat(Enumerable.Repeat("tap sp_img_ItemIcon04;wait 1;", 15))
                + "tap Button_OK;wait 1;tap sp_img_ItemIcon04;wait 1;show;tap Button_OK;wait 1;tap sp_btn_LevelupBtn;wait 2;tap sp_btn_break;wait 3;show");
            Assert.Contains("popups: StageSetCharacter, StageCharacterLevelUp, StageBasicPopup", cap);
            Assert.Contains("sp_txt_charlevel: 5\n", cap);
            Assert.Contains("sp_txt_ItemCount04: 2\n", cap);
            Assert.Contains("sp_txt_text: The level limit is reached. Break the limit to go higher.", cap);
            // Coins read 1,700 here, against 3,700 in the shop during the first run.
            Assert.Contains("popups: StageSetCharacter, StageCharacterBreakLimit, StagePopupUnlockSkill\nsp_txt_cash: 100\nsp_txt_coin: 1,700", cap);
            Assert.Contains("sp_txt_Level: 10\nsp_txt_BreakUpLevel: 10\nsp_txt_ChLevel: 6", cap);

            // A third run claims the Potion power reward and follows the next quest. With no
            // pieces, the common evolution is refused for want of coins.
            string evolve = Start.Run(dir, "wait 6;tap sp_img_GuideIcon;wait 1;tap sp_obj_RewardBtn;wait 2;tap Button_Transparent;wait 1;tap sp_obj_MovedBtn;wait 2;tap sp_btn_Common;wait 1;show");
            Assert.Contains("sp_txt_CharPieceText: 0", evolve);
            Assert.Contains("sp_txt_text: Not enough Coin. Go to the shop?", evolve);
        }

        // One potion, back to the lobby, the "Potion power" reward; "New form" opens StageCharacterEvolution.
        const string ToEvolution = ";tap sp_obj_MovedBtn;wait 2;tap sp_img_ItemIcon04;wait 1;tap Button_Close;wait 1;tap Button_Close;wait 1;"
            + "tap sp_img_GuideIcon;wait 1;tap sp_obj_RewardBtn;wait 2;tap Button_Transparent;wait 1;tap sp_obj_MovedBtn;wait 2;show;";
        /// <summary>
        /// Start of the show after a successful evolution; each test appends its own diamond count.
        /// </summary>
        const string Evolved = "popups: StageSetCharacter, StageCharacterEvolution, StageCharacterEvolutionResult\nsp_txt_cash: ";

        [Fact]
        public void TheCommonEvolutionTakesTheShardsAndCoinsShownAndTooFewDiamondsRefuseTheSpecial()
        {
            string dir = Start.PlayerInLobby();
            // Buying Bubblegum first leaves 20 diamonds, fewer than the 100 the special evolution
            // costs, so the special is refused. The same 20 follows Evolved after the common
            // evolution.
            Start.Run(dir, BuyBubblegum);
            string output = Start.Run(dir, ToPotionGuide + ToEvolution + "tap sp_btn_Special;wait 1;show;tap sp_obj_twobuttonpopup/Button_Cancel;wait 1;"
                + "tap sp_btn_Common;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 2;show");
            Assert.Contains("sp_txt_itemCountDigit: 3 / 3", output);
            Assert.Contains("sp_txt_CoinCost: 5000", output);
            Assert.Contains("sp_txt_text: Not enough Diamond. Go to the shop?", output);
            // 5,500 coins minus the 5000 shown as the cost leaves 500. The log line records the
            // three shards taken.
            Assert.Contains(Evolved + "20\nsp_txt_coin: 500\n", output);
            Assert.Contains("ItemId : 800001, Number : 3 ", output);
        }

        [Fact]
        public void TheSpecialEvolutionTakesOnlyTheDiamondsShownAndTooFewShardsRefuseTheCommon()
        {
            string dir = Start.PlayerInLobby();
            // Instead of buying a character, this first run taps Button_Extract twice on the
            // second inventory cell. The special evolution's cost of 100 then brings the diamonds
            // to 0, while the coins stay at 5,500.
            Start.Run(dir, "wait 5;tap Button_Item;wait 2;tap ListItemItemInvenCell(Clone)#2;wait 1;tap Button_Extract;wait 1;tap Button_Extract;wait 1");
            string output = Start.Run(dir, ToPotionGuide + ToEvolution + "tap sp_btn_Common;wait 1;show;tap Button_OK;wait 1;"
                + "tap sp_btn_Special;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 2;show");
            Assert.Contains("sp_txt_CashCost: 100", output);
            Assert.Contains("sp_txt_text: Not enough Crystal Shard.", output);
            Assert.Contains(Evolved + "0\nsp_txt_coin: 5,500\n", output);
            Assert.DoesNotContain("ItemId : 800001", output);
        }
    }
}
