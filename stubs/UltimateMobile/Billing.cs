// Stand-in for Ultimate Mobile's in-app billing client: connects, and answers unpaid unless a test marked the product paid.
using System;
using System.Collections.Generic;

public static class UM_InAppPurchaseManager
{
    public static class Client
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        public static event Action<UM_BillingConnectionResult> OnServiceConnected;
        public static event Action<UM_PurchaseResult> OnPurchaseFinished;

        public static bool IsConnected { get; private set; }

        public static void Connect()
        {
            IsConnected = true;
            OnServiceConnected?.Invoke(new UM_BillingConnectionResult { isSuccess = true });
        }

        public static void Purchase(string productId)
        {
            bool ok = paid.Contains(productId);
            Console.WriteLine("[Billing] purchase " + productId + ": " + (ok ? "paid" : "not paid"));
            UM_PurchaseResult result = new UM_PurchaseResult { isSuccess = ok };
            result.product.id = productId;
            result.Google_PurchaseInfo.SKU = productId;
            OnPurchaseFinished?.Invoke(result);
        }

        public static bool IsProductPurchased(string productId)
        {
            return paid.Contains(productId);
        }

        public static void MarkPaidForTest(string productId)
        {
            paid.Add(productId);
        }

        internal static void Reset()
        {
            paid.Clear();
            IsConnected = false;
            OnServiceConnected = null;
            OnPurchaseFinished = null;
        }
    }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_PurchasedProduct product = new UM_PurchasedProduct();
    public UM_GooglePurchaseInfo Google_PurchaseInfo = new UM_GooglePurchaseInfo();
}

public class UM_PurchasedProduct
{
    public string id = "";
}

public class UM_GooglePurchaseInfo
{
    public string PackageName = "";
    public string SKU = "";
    public string Token = "";
}
