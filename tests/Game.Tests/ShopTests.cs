/*
 * Spends diamonds in the shop on coins, hearts and a draw, then runs short of diamonds on a second
 * draw. It also tries a store purchase that is not paid, and restarts on the same directory to
 * check what was saved. A second test shows that the medal tab cannot be tapped offline while the
 * shop's other lists still work.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The shop from the lobby, its tabs and ListItemShop buy buttons; the store pays only when a test says so.</summary>
    public class ShopTests
    {
        [Fact]
        public void TheShopSellsGoldHeartsAndDrawsForDiamondsRefusesWhenShortAndTheStoreAnswersUnpaid()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, "wait 5;tap Button_CoinPlus;wait 1;show;tap sp_btn_Buy;wait 1;tap Button_OK;show;"
                + "tap Btn_HeartTab;wait 1;tap sp_btn_Buy;wait 1;tap Button_OK;wait 1;tap Btn_DrawTab;wait 1;tap sp_btn_Buy;wait 1;tap Button_OK;wait 1;show;"
                + "tap Button_GachaConfirm;wait 1;tap sp_btn_Buy;wait 1;show;tap Button_Cancel;tap sp_btn_CashBtn;wait 1;tap sp_btn_Buy;wait 1;show");
            Assert.Contains("sp_txt_Name: Chest of Coins", output);
            Assert.Contains("sp_txt_PurchaseTitle: Purchase complete.", output);
            Assert.Contains("popups: StageShop, StageGachaAndUnLockResult", output);
            Assert.Contains("sp_txt_text: Not enough Diamond. Go to the shop?", output);
            Assert.Contains("sp_txt_Name: Pile of Diamonds", output);
            Assert.Contains("sp_txt_text: The payment could not be completed. Please contact customer support.", output);
            // The restart reads only saved data: every diamond was spent and the coins stand at
            // 10,000, up from the 5,000 a lobby player starts with.
            string again = Start.Run(dir, "wait 5;show");
            Assert.Contains("sp_txt_cash: 0\n", again);
            Assert.Contains("sp_txt_coin: 10,000", again);
        }

        [Fact]
        public void OfflineTheMedalShopTabIsHiddenAndTheShopStaysUsable()
        {
            string output = Start.Run(Start.PlayerInLobby(), "wait 5;tap Button_Shop;wait 1;tap Btn_MedalTab;wait 1;show");
            // Start.Run logs nothing to tap when no object has that name, which is how the hidden
            // tab shows in the log.
            Assert.Contains("nothing to tap: Btn_MedalTab", output);
            Assert.Contains("sp_txt_Name: Hero Draw", output);
        }
    }
}
