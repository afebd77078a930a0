// Stand-in for Prime31's in-app billing plug-ins (the combo IAP and Google IAB): no store here, so
// product data is answered from the ids asked for and purchases come back unpaid unless a test says
// otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
    }

    public class GooglePurchase
    {
        public string orderId;
    }

    public static class IAP
    {
        /// <summary>Stand-in only, set by tests: purchases succeed with this order id; null (the default) answers them cancelled.</summary>
        public static string PaidOrderId;

        public static void requestProductData(string[] iosProductIds, string[] androidProductIds, Action<List<IAPProduct>> completionHandler)
        {
            completionHandler(androidProductIds.Select(id => new IAPProduct { productId = id }).ToList());
        }

        public static void purchaseConsumableProduct(string productId, Action<bool, string, GooglePurchase> completionHandler)
        {
            if (PaidOrderId == null)
                completionHandler(false, "Purchase cancelled", null);
            else
                completionHandler(true, null, new GooglePurchase { orderId = PaidOrderId });
        }
    }

    public static class GoogleIAB
    {
        /// <summary>The key would check the store's signatures; there is no store here.</summary>
        public static void init(string publicKey) { }

        public static void setAutoVerifySignatures(bool shouldVerify) { }

        public static void consumeProduct(string productId) { Debug.Log("GoogleIAB.consumeProduct " + productId); }
    }
}
