using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAP_Helper : MonoBehaviour, IStoreListener
{
    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;
    private UnityEngine.Purchasing.Security.CrossPlatformValidator validator;

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_Controller = controller;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);


        System.Collections.Generic.List<InAppPurchaseInfo> productInfoList = RennoTro.MonoSingleton<InAppPurchaseTableMgr>.instance.GetAllInAppPurchaseList();
        foreach (var item in m_Controller.products.all)
        {
            if (!item.availableToPurchase)
            {
                continue;
            }
            InAppPurchaseInfo productInfo = productInfoList.Find(x => x.Id.ToString().Equals(item.definition.id));

            if (item.metadata.isoCurrencyCode == "USD")
            {
                productInfo.PriceUs = float.Parse(item.metadata.localizedPrice.ToString());
            }
            else
            {
                productInfo.PriceKr = int.Parse(item.metadata.localizedPrice.ToString());
                productInfo.PriceKr += (int)(productInfo.PriceKr * 0.1f); // 교환비 수수료 10% 추가
                productInfo.currencyCode = "KRW";
            }
            RennoTro.MonoSingleton<InAppPurchaseTableMgr>.instance.SetInAppPurchaseList(productInfo.Id, productInfo);
        }
        CLog.Log("success init");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        CLog.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        CLog.Log("localizedPrice: " + e.purchasedProduct.metadata.localizedPrice);
        CLog.Log("transactionID: " + e.purchasedProduct.transactionID);

        //구매되었을 때
        if (e.purchasedProduct.receipt != null)
        {
            InAppPurchaseTableMgr.IAPReceipt inAppPurchaseReceipt = JsonUtility.FromJson<InAppPurchaseTableMgr.IAPReceipt>(e.purchasedProduct.receipt);
            InAppPurchaseTableMgr.IAPReceiptJsonData jsonData = new InAppPurchaseTableMgr.IAPReceiptJsonData();
            InAppPurchaseTableMgr.IAPPayLoad payLoad = new InAppPurchaseTableMgr.IAPPayLoad();

            string transactionId = inAppPurchaseReceipt.TransactionID;
            string signature = string.Empty;
            string receiptdata = string.Empty;

            jsonData = JsonUtility.FromJson<InAppPurchaseTableMgr.IAPReceiptJsonData>(inAppPurchaseReceipt.Payload);
            payLoad = JsonUtility.FromJson<InAppPurchaseTableMgr.IAPPayLoad>(jsonData.json);
            signature = jsonData.signature;
            receiptdata = jsonData.json;

            if (payLoad != null)
            {
                CLog.Log("payload : " + payLoad.developerPayload);
                CLog.Log("oderid : " + payLoad.orderId);
                CLog.Log("packagename : " + payLoad.packageName);
                CLog.Log("purchasestate : " + payLoad.purchaseState);
                CLog.Log("productid : " + payLoad.productId);
                CLog.Log("purchasetime : " + payLoad.purchaseTime);
            }
            int passBuy = 0;

            //if execute, directly server-side polling (validate)
            if (string.IsNullOrEmpty(payLoad.orderId))
            {
                passBuy = 1;
                SendBuyPurchaseItem(payLoad, transactionId, signature, receiptdata, e.purchasedProduct.transactionID, passBuy);
            }
            else
            {
                try
                {
                    var result = validator.Validate(e.purchasedProduct.receipt);
                    CLog.Log("Receipt is valid. Contents:");

                    foreach (IPurchaseReceipt productReceipt in result)
                    {
                        CLog.Log(productReceipt.productID);
                        CLog.Log(productReceipt.purchaseDate);
                        CLog.Log(productReceipt.transactionID);

                        GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                        if (null != google)
                        {
                            CLog.Log(google.purchaseState);
                        }

                        UnityEngine.Purchasing.Security.AppleInAppPurchaseReceipt apple = productReceipt as UnityEngine.Purchasing.Security.AppleInAppPurchaseReceipt;
                        if (null != apple)
                        {
                            CLog.Log(apple.originalTransactionIdentifier);
                            CLog.Log(apple.cancellationDate);
                            CLog.Log(apple.quantity);
                        }
                    }

                    SendBuyPurchaseItem(payLoad, transactionId, signature, receiptdata, e.purchasedProduct.transactionID, passBuy);

                }
                catch (IAPSecurityException)
                {
                    CLog.Log("Invalid receipt, not unlocking content");
                }
            }
        }

        return PurchaseProcessingResult.Complete;
    }

    public void SendBuyPurchaseItem(InAppPurchaseTableMgr.IAPPayLoad payload, string transactionID, string signature, string receiptdata, string productTransactionId, int passBuy)
    {
        int market = (int)InAppPurchaseMgr.Market.Google;
#if UNITY_IOS
        market = (int)InAppPurchaseMgr.Market.Apple;
#else
        market = (int)InAppPurchaseMgr.Market.Google;
#endif

        RennoTro.MonoSingleton<PlayerDataMgr>.instance.BuyPurchaseItem(payload, transactionID, signature, receiptdata, market, passBuy,
            (p, success) =>
        {
            if (success)
            {
                CLog.Log("Purchase Success");
                CustomNetwork.IAPInfo inAppPurchase = p as CustomNetwork.IAPInfo;
                int[] iItems = TangentFramework.Utils.ConvertToIntList(inAppPurchase.getitems.ItemId);
                int[] iCounts = TangentFramework.Utils.ConvertToIntList(inAppPurchase.getitems.Count); //이미 다 더해줌 서버에서.
                for (int i = 0; i < iItems.Length; i++)
                {
                    RennoTro.MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BuyCount_SpecificItem, iCounts[i], iItems[i]);
                }
                if (StageShop.m_UserInfoRefresh != null)
                {
                    StageShop.m_UserInfoRefresh(true);
                }
                if (StageBM.m_SuccessPucharse_Handler != null)
                    StageBM.m_SuccessPucharse_Handler();
                RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.SetLoadingIndicator(false);

                
                InAppPurchaseInfo inAppInfo = RennoTro.MonoSingleton<InAppPurchaseTableMgr>.instance.GetInAppPurchaseInfobyProductId(payload.productId, market);
                GAHelper.GABusinessEvent(productTransactionId, payload.productId, inAppInfo.currencyCode,
                    inAppInfo.currencyCode == "USD" ? inAppInfo.PriceUs : inAppInfo.PriceKr);
            }
            else
            {
                RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.SetLoadingIndicator(false);
            }
        });
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        CLog.Log("Purchase failed Reason : " + r);
        CLog.Log("Purchase failed:: " + item.definition.id);
        CLog.Log("localizedPrice failed:: " + item.metadata.localizedPrice);
        CLog.Log("transactionID failed:: " + item.transactionID);

        if (r != PurchaseFailureReason.UserCancelled)
        {
            RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageBasicPopup"
                , RennoTro.UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(-303)), (str) => { }, false); //오류로 결제가 완료되지 않았습니다. 문의 부탁드립니다.
        }
        RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.SetLoadingIndicator(false);
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        CLog.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                CLog.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                CLog.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                CLog.Log("No products available for purchase!");
                break;
        }
    }

    void OnDeferred(Product item)
    {
        CLog.Log("Purchase deferred: " + item.definition.id);
    }

    public void StartIAPHelper()
    {
        CLog.Log("StartIAPHelper");
        var module = StandardPurchasingModule.Instance();
        module.useFakeStoreUIMode = FakeStoreUIMode.DeveloperUser;
        var builder = ConfigurationBuilder.Instance(module);
        System.Collections.Generic.List<InAppPurchaseInfo> productInfoList = RennoTro.MonoSingleton<InAppPurchaseTableMgr>.instance.GetAllInAppPurchaseList();

        CLog.Log("ProductItemCount : " + productInfoList.Count);

        string prevGoodsId = string.Empty;
        foreach (InAppPurchaseInfo info in productInfoList)
        {
            CLog.Log("Add ProcductItem Id : " + info.Id);
            if (prevGoodsId.Equals(info.AOSProductId))
            {
                continue;
            }
            builder.AddProduct(info.Id.ToString(), ProductType.Consumable,
                new IDs {
                    { info.AOSProductId, GooglePlay.Name },
                    { info.IOSProductId, AppleAppStore.Name }
                }
            );
            prevGoodsId = info.AOSProductId;
        }

        validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(),
            UnityEngine.Purchasing.Security.AppleTangle.Data(), Application.bundleIdentifier);

        UnityPurchasing.Initialize(this, builder);
    }

    public void PurchaseProduct(string productId)
    {
        m_Controller.InitiatePurchase(productId, RennoTro.MonoSingleton<PlayerData>.instance.m_IAP_PayLoad);
    }
}
