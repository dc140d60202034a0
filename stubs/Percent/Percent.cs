// Stand-in for the Percent cross-promotion and tracking SDK's missing parts: no promotion data can be had; tracking reports a line.
using System;
using Boomlagoon.JSON;
using UnityEngine;

namespace Percent
{
    public class CrossPromotion
    {
        public static readonly CrossPromotion instance = new CrossPromotion();

        public event Action<bool> onLoadData;

        public static JSONObject ExtraData
        {
            get { return null; }
        }

        public static bool isInterstitialShowable()
        {
            return true;
        }

        public static void reportShowInterstitial()
        {
            Console.WriteLine("[Percent] interstitial show reported");
        }

        public static void showAds()
        {
            Console.WriteLine("[Percent] cross promotion: nothing to show");
        }

        internal static void Reset()
        {
            instance.onLoadData = null;
        }
    }

    public static class Config
    {
        public const int GAME_ID = 0;
    }

    public static class UUIDLoader
    {
        public static bool hasUUID()
        {
            return false;
        }

        public static string tryGetUUID()
        {
            return null;
        }
    }
}

namespace Percent.Event
{
    public class PercentTracker : MonoBehaviour
    {
        public void triggerInAppPurchase(string productId)
        {
            Console.WriteLine("[Percent] tracked in-app purchase " + productId);
        }

        public void triggerSeeAdsInterstitial()
        {
            Console.WriteLine("[Percent] tracked interstitial view");
        }

        public void triggerSeeAdsReward()
        {
            Console.WriteLine("[Percent] tracked rewarded video view");
        }
    }
}
