// Stand-in for the IronSource ads plug-in: init is reported, an interstitial loads ready, shows and closes, a rewarded video is always available, shows, rewards and closes.
using System;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    IronSource() { }

    public void init(string appKey)
    {
        Console.WriteLine("[Ads] initialized");
        // Availability turns true at once, inside init; the real SDK reports it later, once a
        // rewarded video has loaded.
        IronSourceEvents.RaiseAvailability(true);
    }

    public void setUserId(string userId) { }

    public void validateIntegration() { }

    public void loadInterstitial()
    {
        Console.WriteLine("[Ads] loaded an interstitial");
        IronSourceEvents.RaiseInterstitialReady();
    }

    public void showInterstitial()
    {
        Console.WriteLine("[Ads] interstitial shown and closed");
        IronSourceEvents.RaiseInterstitial();
    }

    public bool isRewardedVideoAvailable()
    {
        // Always true here, whereas the real SDK answers true only while a rewarded video is
        // loaded.
        return true;
    }

    public void showRewardedVideo()
    {
        Console.WriteLine("[Ads] rewarded video shown, rewarded and closed");
        IronSourceEvents.RaiseRewardedVideo();
    }
}

public static class IronSourceEvents
{
    public static event Action onInterstitialAdReadyEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;

    internal static void RaiseAvailability(bool available)
    {
        onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    internal static void RaiseInterstitialReady()
    {
        onInterstitialAdReadyEvent?.Invoke();
    }

    internal static void RaiseInterstitial()
    {
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void RaiseRewardedVideo()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
    }

    internal static void Reset()
    {
        onInterstitialAdReadyEvent = null;
        onInterstitialAdShowSucceededEvent = null;
        onInterstitialAdLoadFailedEvent = null;
        onInterstitialAdShowFailedEvent = null;
        onInterstitialAdClosedEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
    }
}

public class IronSourceError { }

public class IronSourcePlacement { }
