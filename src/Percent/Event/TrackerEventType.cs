/*
 * Tracked event kinds: an in-app purchase, or an interstitial or rewarded ad view.
 */
namespace Percent.Event
{
    public enum TrackerEventType
    {
        IN_APP_PURCHASE,
        SEE_ADS_INTERSTITIAL,
        SEE_ADS_REWARD
    }
}
