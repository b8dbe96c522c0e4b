/*
 * Tests that drive the built game through Start.Run on a data folder from Start.PlayerInLobby,
 * covering the treasure screen, treasure enhancing and evolving, the treasure book and the item
 * inventory. Most tests start the game twice on the same folder. The first run performs the taps
 * and checks what its show commands print. The second run is a new process on that folder, so
 * anything it still shows must have been kept in the saved player data.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Treasures and the item inventory, on the treasure, pieces and shards the first run's tutorial quest gives.</summary>
    public class TreasureTests
    {
        /// <summary>
        /// Prefix shared by the treasure-screen tests. Its trailing semicolon lets each test append
        /// its own commands directly.
        /// </summary>
        const string Treasures = "wait 5;tap Button_Treasure;wait 2;";

        [Fact]
        public void EquipUnequipOpenASlotAndExpandTheInventoryUntilTheDiamondsRunOut()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, Treasures + "tap sp_obj_ActiveInven#1;wait 1;tap sp_btn_Eqip;tap sp_obj_SelectArrow1;wait 1;show;"
                + "tap Button_TreasurePutOff1;wait 1;show;tap Image_Empty1;tap sp_obj_ActiveInven#1;wait 1;tap Button_Cash1;tap Button_OK;wait 1;"
                + "tap sp_btn_InvenExpand;tap Button_Buy;tap Button_Buy;tap Button_Buy;tap Button_Buy;wait 1;show");
            Assert.Contains("sp_txt_SlotTeasureName1: Hero Sword", output);
            // The search starts at the unequip tap, so the empty title must come from the show
            // after unequipping and not from the one before it.
            Assert.Contains("sp_txt_EmptyTitle1:", output.Substring(output.IndexOf("tap Button_TreasurePutOff1")));
            Assert.Contains("sp_txt_text: Not enough Diamond. Go to the shop?", output);
            // The second number of the owned count is 50 here, against 20 in the tests that do not
            // buy inventory expansions.
            string again = Start.Run(dir, Treasures + "show");
            Assert.Contains("sp_txt_cash: 20\n", again);
            Assert.Contains("sp_txt_SlotTeasureName1: Hero Sword", again);
            Assert.Contains("sp_txt_EmptyTitle2:", again);
            Assert.Contains("sp_txt_OwndesCount: Owned Count 1 50", again);
        }

        [Fact]
        public void ExtractATreasureIntoMysticDust()
        {
            string dir = Start.PlayerInLobby();
            // Extract is tapped twice, with a show after each tap. The output must list the
            // three-popup chain and an owned count of 0.
            string output = Start.Run(dir, Treasures + "tap sp_obj_ActiveInven#1;wait 1;tap Button_Extract;wait 1;show;tap Button_Extract;wait 1;show");
            Assert.Contains("popups: StageSetTreasure, StageTreasureDetail, StageTreasureExtract", output);
            Assert.Contains("sp_txt_OwndesCount: Owned Count 0 20", output);
            // The treasure screen is closed and the item inventory opened, so the dust can be
            // found in its third cell.
            string again = Start.Run(dir, Treasures + "show;tap sp_btn_Close;wait 1;tap Button_Item;wait 2;tap ListItemItemInvenCell(Clone)#3;wait 1;show");
            Assert.Contains("sp_txt_OwndesCount: Owned Count 0 20", again);
            Assert.Contains("sp_txt_ItemDesc_ItemName: Mystic Dust", again);
        }

        [Fact]
        public void SellATreasureForCoins()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, Treasures + "tap sp_obj_ActiveInven#1;wait 1;tap Button_Sell;wait 1;show;tap Button_Sell;wait 1;show");
            // The printed sale price of 100 accounts for the coin total the next run expects.
            Assert.Contains("sp_txt_Cost: 100", output);
            Assert.Contains("sp_txt_text: The treasure was sold.", output);
            string again = Start.Run(dir, Treasures + "show");
            // 5,000 starting coins plus the 100 from the sale gives 5,100.
            Assert.Contains("sp_txt_coin: 5,100", again);
            Assert.Contains("sp_txt_OwndesCount: Owned Count 0 20", again);
        }

        [Fact]
        public void EnhanceATreasureWithCoinsThenWithDiamonds()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, Treasures + "tap Button_Upgrade;wait 1;tap Button_EmptySlot;wait 1;tap sp_obj_ActiveInven;tap sp_btn_SelectBtn;wait 1;"
                + "tap sp_btn_CoinBtn;wait 5;show;tap Button_Close;wait 1;tap sp_btn_CashBtn;wait 5;show");
            Assert.Contains("popups: StageSetTreasure, StageEnhanceTreasure, StageEnhanceTreasureResult", output);
            Assert.Contains("sp_txt_CommonUpGrageCoinDigit: 200", output);
            string again = Start.Run(dir, Treasures + "show");
            // 5,000 coins minus the 200 shown as the coin cost of the enhance leaves 4,800. The
            // count pattern accepts 2, 3 or 4.
            Assert.Contains("sp_txt_coin: 4,800", again);
            Assert.Matches("sp_txt_TreasureCount: Treasure Count[234]\n", again);
        }

        [Fact]
        public void EnhancingToTheMaxStepEmptiesThePopup()
        {
            string next = "wait 5;tap StageEnhanceTreasureResult/Button_Close;wait 1;";
            // Six coin enhances, then three diamond enhances, each followed by closing its result
            // popup.
            string output = Start.Run(Start.PlayerInLobby(), Treasures + "tap Button_Upgrade;wait 1;tap Button_EmptySlot;wait 1;tap sp_obj_ActiveInven;tap sp_btn_SelectBtn;wait 1;"
                + string.Concat(Enumerable.Repeat("tap sp_btn_CoinBtn;" + next, 6)) + string.Concat(Enumerable.Repeat("tap sp_btn_CashBtn;" + next, 3)) + "show");
            // Once the last step is reached, the treasure name field holds its placeholder text.
            // It is the last line printed before the final level line.
            Assert.EndsWith("sp_txt_TreasureName: Treasure Name", output.Substring(0, output.LastIndexOf("\nsp_txt_Level")));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void BuyTheMissingMaterialThenEvolveATreasureWithDiamonds()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, Treasures + "tap Button_Evolve;wait 1;tap Button_EmptyTreasure;wait 1;tap sp_obj_ActiveInven;tap sp_btn_SelectBtn;wait 1;"
                + "tap Button_PlusSlot2;wait 1;show;tap Button_Dia;wait 1;tap sp_btn_CashBtn;wait 6;show");
            Assert.Contains("sp_txt_Name: Golden Gear", output);
            Assert.Contains("sp_txt_CashBtnDigit: 30", output);
            Assert.Contains("popups: StageSetTreasure, StageEvolveTreasure, StagePopupEvolveSuccess", output);
            string again = Start.Run(dir, Treasures + "tap sp_obj_ActiveInven#1;wait 1;show");
            // The second run reopens the first inventory cell to find the evolved treasure and the
            // diamonds left.
            Assert.Contains("sp_txt_cash: 60\n", again);
            Assert.Contains("sp_txt_Name: Hero Sword+", again);
        }

        [Fact]
        public void ShortOfDiamondsTheEvolveIsRefusedAndForCoinsItTakesOnlyTheMaterials()
        {
            string dir = Start.PlayerInLobby();
            // Diamonds are spent on the slot and three expansions first, so the evolve's diamond
            // price is out of reach. After Cancel, the coin evolve is expected at a printed cost
            // of 0.
            string output = Start.Run(dir, Treasures + "tap Button_Cash1;tap Button_OK;tap sp_btn_InvenExpand;tap Button_Buy;tap Button_Buy;tap Button_Buy;tap Button_Close;wait 1;"
                + "tap Button_Evolve;wait 1;tap Button_EmptyTreasure;wait 1;tap sp_obj_ActiveInven;tap sp_btn_SelectBtn;wait 1;tap Button_PlusSlot2;wait 1;tap Button_Dia;wait 1;"
                + "tap sp_btn_CashBtn;wait 1;show;tap Button_Cancel;tap sp_btn_CoinBtn;wait 6;show");
            Assert.Contains("sp_txt_text: Not enough Diamond. Go to the shop?", output);
            Assert.Contains("sp_txt_CoinBtnDigit: 0", output);
            Assert.Contains("popups: StageSetTreasure, StageEvolveTreasure, StagePopupEvolveSuccess", output);
            string again = Start.Run(dir, "wait 5;tap Button_Item;wait 2;show");
            // Coins stay at their starting 5,000, which matches the cost of 0 checked above.
            Assert.Contains("sp_txt_cash: 10\nsp_txt_coin: 5,000\n", again);
            Assert.Contains("sp_txt_ItemNumber: 10\nsp_txt_ItemNumber: 1\nsp_txt_ExtractBtnTitle", again);
        }

        [Fact]
        public void TheTreasureBookShowsTheOwnedTreasure()
        {
            // The path names the button inside the book's list item held by sp_obj_Holder.
            string output = Start.Run(Start.PlayerInLobby(), Treasures + "tap sp_btn_Book;wait 1;tap sp_obj_Holder/ListItemTreasure(Clone)/sp_obj_ActiveInven;wait 1;show");
            Assert.Contains("sp_txt_MyTreasureDigit: My Treasure Digit 1 6", output);
            Assert.Contains("popups: StageSetTreasure, StageSetTreasureBook, StagePopupTreasureBookDetail", output);
            Assert.Contains("sp_txt_Name: Hero Sword", output);
        }

        [Fact]
        public void ItemInventoryExtractsAShardAndItsUseButtonOpensTheTreasures()
        {
            string dir = Start.PlayerInLobby();
            // The second cell holds the shard. After extracting it and pressing OK, the cell's use
            // button must leave the treasure screen as the only popup.
            string output = Start.Run(dir, "wait 5;tap Button_Item;wait 2;tap ListItemItemInvenCell(Clone)#2;wait 1;show;tap Button_Extract;wait 1;tap Button_Extract;wait 1;show;"
                + "tap Button_OK;wait 1;tap ListItemItemInvenCell(Clone)#2;tap sp_btn_UseBtn;wait 1;show");
            Assert.Contains("sp_txt_ItemDesc_ItemName: Crystal Shard", output);
            Assert.Contains("Mystic Dust.", output);
            Assert.Contains("popups: StageSetTreasure\n", output);
            string again = Start.Run(dir, "wait 5;tap Button_Item;wait 2;show;hold ListItemItemInvenCell(Clone)#2 1;show");
            // The last count may read 1 or 2.
            Assert.Matches("sp_txt_ItemNumber: 10\nsp_txt_ItemNumber: 2\nsp_txt_ItemNumber: [12]\n", again);
            // A press held past 0.5 s opens the item's tooltip; the release closes it.
            string held = again.Substring(again.IndexOf("> hold"));
            Assert.Contains("StageToolTip popup is opened", held);
            Assert.Contains("popups: StageItemInven\n", held);
        }
    }
}
