// Stand-in for Unity IAP's CrossPlatformValidator and IAPSecurityException, written from this project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Thrown by CrossPlatformValidator for a receipt it does not accept.</summary>
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Checks a Unity IAP receipt locally. It accepts only a receipt that the stand-in billing
    /// service issued for a paid purchase, unchanged, whose signature matches the Google Play key
    /// given here; anything else throws IAPSecurityException. The bundle id is kept but not
    /// compared: the stand-in's receipts carry no package name.
    /// </summary>
    public class CrossPlatformValidator
    {
        private readonly byte[] googlePublicKey;
        private readonly byte[] appleRootCert;
        private readonly string appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.googlePublicKey = googlePublicKey;
            this.appleRootCert = appleRootCert;
            this.appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string receipt)
        {
            if (string.IsNullOrEmpty(receipt))
            {
                throw new IAPSecurityException("The receipt is empty.");
            }
            Dictionary<string, object> envelope = MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
            if (envelope == null)
            {
                throw new IAPSecurityException("The receipt is not a Unity IAP receipt.");
            }
            string store = Read(envelope, "Store");
            if (store != "GooglePlay")
            {
                throw new IAPSecurityException("The receipt's store '" + store + "' is not one this validator knows.");
            }
            Dictionary<string, object> payload = MiniJson.JsonDecode(Read(envelope, "Payload")) as Dictionary<string, object>;
            if (payload == null)
            {
                throw new IAPSecurityException("The receipt has no Google Play payload.");
            }
            string json = Read(payload, "json");
            string signature = Read(payload, "signature");
            if (json == null || signature == null)
            {
                throw new IAPSecurityException("The Google Play payload lacks its json or signature.");
            }
            if (googlePublicKey == null || BillingService.Sign(googlePublicKey, json) != signature)
            {
                throw new IAPSecurityException("The receipt's signature does not match the Google Play key.");
            }
            BillingService.IssuedReceipt issued = BillingService.FindIssued(receipt);
            if (issued == null)
            {
                throw new IAPSecurityException("The receipt is not one of a paid purchase.");
            }
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt(issued.ProductId, issued.TransactionId, issued.PurchaseDate)
            };
        }

        private static string Read(Dictionary<string, object> dictionary, string key)
        {
            object value;
            return dictionary.TryGetValue(key, out value) ? value as string : null;
        }
    }
}
