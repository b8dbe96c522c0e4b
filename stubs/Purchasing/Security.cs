// Stands in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): plain stand-in. The validator accepts
// only a receipt that the stand-in store itself made (a test-paid purchase); any other receipt throws IAPSecurityException.
using System;

namespace UnityEngine.Purchasing.Security
{
    public enum GooglePurchaseState
    {
        Purchased
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, DateTime purchaseDate)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseDate = purchaseDate;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public GooglePurchaseState purchaseState { get { return GooglePurchaseState.Purchased; } }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public string originalTransactionIdentifier { get; private set; }
        public DateTime cancellationDate { get; private set; }
        public int quantity { get; private set; }
    }

    public class IAPSecurityException : Exception
    {
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>
        /// Nothing cryptographic is checked: a receipt passes only if it is the exact string the
        /// store here issued, whereas Unity's validator checks the store signature against the keys
        /// given to the constructor.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            GooglePlayReceipt receipt;
            if (unityIAPReceipt == null || !StandInStore.IssuedReceipts.TryGetValue(unityIAPReceipt, out receipt))
                throw new IAPSecurityException();
            return new IPurchaseReceipt[] { receipt };
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
