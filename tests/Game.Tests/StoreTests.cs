/*
 * Runs the game in process instead of through Start.Run, so the tests can call the purchase helper
 * and read player data directly. Diamonds sets up an offline, logged-in game with the store
 * running and picks the first cash product. Each test buys that product and then advances the
 * engine loop so the store's answer is handled. Without a paid call the store grants nothing and a
 * popup shows; with one, the diamonds reach both PlayerData and the offline save.
 */
using System.Linq;
using RennoTro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel, so two tests never touch these
    /// engine-wide singletons at once.
    /// </summary>
    [Collection("engine")]
    public class StoreTests
    {
        /// <summary>Logged in offline with the helpers of UIBuilderInit and the store started as UIBuilderOutGame starts it; a stage is current, as a shop would be.</summary>
        static InAppPurchaseInfo Diamonds()
        {
            InProcess.Fresh();
            InProcess.Scene();
            InProcess.LoadUI();
            InProcess.Offline();
            InProcess.LoadTables();
            InProcess.Login();
            NativeHelperContainer.Init();
            NativeHelperContainer.iapHelper.StartIAPHelper();
            MonoSingleton<StageMgr>.instance.SetCurStage("StageInGamePause");
            // A short engine loop lets the store's start-up finish before the product list is
            // read.
            EngineLoop.Run(0.2f);
            // First throws when no product has the cash type, which fails the test during setup.
            return InAppPurchaseTableMgr.instance.GetAllInAppPurchaseList().First(i => i.Type == InAppPurchaseTableMgr.InAppPurchase_Type.Cash);
        }

        static long SavedCash()
        {
            // Reads the cash the game saved offline, with 0 when nothing is stored, so a grant
            // must show up in the save and not only in memory.
            return (long)Local_PlayerDataStream.LoadLocalData(Local_PlayerDataStream.LocalDataSteamType.Offline_Cash, 0L);
        }

        [Fact]
        public void APurchaseOnTheStandInStoreGrantsNothingAndShowsTheFailure()
        {
            InAppPurchaseInfo diamonds = Diamonds();
            long cash = PlayerData.instance.Cash;

            NativeHelperContainer.iapHelper.PurchaseProduct(diamonds.Id.ToString());
            EngineLoop.Run(0.5f);

            Assert.Equal(cash, PlayerData.instance.Cash);
            Assert.Equal(cash, SavedCash());
            Assert.Equal("StageBasicPopup", MonoSingleton<StageMgr>.instance.CurPopupName);
            Assert.Equal(LocalizationMgr.GetMessage(-303), GameObject.Find("StageBasicPopup/sp_txt_text").GetComponent<Text>().text);
        }

        /// <summary>The paid case: the one place that tells the stand-in store to pay.</summary>
        [Fact]
        public void ATestPaidPurchaseIsGrantedThroughTheReceiptCheckAndTheOfflineStream()
        {
            InAppPurchaseInfo diamonds = Diamonds();
            long cash = PlayerData.instance.Cash;

            UnityEngine.Purchasing.StandardPurchasingModule.TestPayNextPurchase();
            NativeHelperContainer.iapHelper.PurchaseProduct(diamonds.Id.ToString());
            EngineLoop.Run(0.5f);

            long granted = 2 * diamonds.ProductItems.Where(p => p.ItemId == ITEMINFO_DB.IID_CASH).Sum(p => p.Number); // the first purchase of a product counts twice
            // Guards against a product with no cash items, where the equality checks below would
            // pass without any grant.
            Assert.True(granted > 0);
            Assert.Equal(cash + granted, PlayerData.instance.Cash);
            Assert.Equal(cash + granted, SavedCash());
            Assert.Equal(string.Empty, MonoSingleton<StageMgr>.instance.CurPopupName);

            // This second purchase comes without another TestPayNextPurchase call and grants
            // nothing, so the paid flag covers a single purchase.
            NativeHelperContainer.iapHelper.PurchaseProduct(diamonds.Id.ToString());
            EngineLoop.Run(0.5f);
            Assert.Equal(cash + granted, PlayerData.instance.Cash);
        }
    }
}
