using UnityEngine;
using SA.Common.Pattern;

public class M_ThirdPartyManager : MonoBehaviour {
	public M_InAppManager percentInAppManager;
	public Percent.Event.PercentTracker percentTracker;
	private static M_ThirdPartyManager instance = null;

	public const string SuperSonicIOS = "YOUR_IRONSOURCE_IOS_APP_KEY";
	public const string SuperSonicAndroid = "YOUR_IRONSOURCE_ANDROID_APP_KEY";

	private string facebookLink = "https://social.example/studio/";
	private string youtubeLink = "https://video.example/channel/studio";
	private string moreGamesLinkAOS = "https://apps.example/store/apps/dev?id=0000000000000000000";
	private string moreGamesLinkIOS = "https://apps.example/developer/id0000000000";
	private string rateLinkAOS = "market://details?id=com.example.iitan";
	private string rateLinkIOS = "itms-apps://apps.example/app/id0000000000";
	private string policyLink = "http://www.studio.example/privacyPolicy";
	private string uniqueUserId = "iitan";

	private string extraHiddenLink = "https://video.example/channel/studio";
	private string extraFacebookLink = "https://social.example/studio/";
	private string extraYoutubeLink = "https://video.example/channel/studio";
	private string extraFacebookLinkAfterGameOver = "https://social.example/studio/";
	private string extraYoutubeLinkAfterGameOver = "https://video.example/channel/studio";

	public static M_ThirdPartyManager Instance {
		get {
			return instance;
		}
		set {

		}
	}

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			DestroyImmediate (gameObject);
			DestroyImmediate (this);
		}
	}

	void Start () {
		ADInit ();
		GameServiceInit ();
		InAppInit ();
		percentTracker = GetComponent<Percent.Event.PercentTracker> ();
	}

	private void GameServiceInit () {
		Singleton<UM_GameServiceManager>.Instance.Connect ();
	}

	public void UpdateLeaderBoard (string leaderboardID, long score) {
		Singleton<UM_GameServiceManager>.Instance.SubmitScore (leaderboardID, score);
	}

	public void UpdateAchievement (string achievementID) {
		Singleton<UM_GameServiceManager>.Instance.UnlockAchievement (achievementID);
	}

	public void ShowLeaderBoard () {
		// 리더보드 UI 보여주기
		Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI ();
	}

	public void ShowAchievement () {
		// 업적 UI 보여주기
		Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI ();
	}

	private void InAppInit () {

	}

	public void PurchaseItem (string itemID) {
		percentInAppManager.BuyProduct (itemID);
	}

	public void RestoreItem () {
		percentInAppManager.Restore ();
	}

	private void ADInit () {
		Percent.CrossPromotion.instance.onLoadData += LoadExtraData;

		IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialShowSuccess;
		IronSourceEvents.onInterstitialAdReadyEvent += InterstitialSuccess;
		IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialLoadFail;
		IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialShowFail;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialClosed;

		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;

		#if UNITY_IOS
		IronSource.Agent.init (SuperSonicIOS);
		#else
		IronSource.Agent.init (SuperSonicAndroid);
		#endif

		IronSource.Agent.setUserId (uniqueUserId);
		IronSource.Agent.validateIntegration ();
		IronSource.Agent.loadInterstitial ();
	}

    #region Mediation

    public void InterstitialShowSuccess() {
		Debug.Log("AdLogInterstitialShowSuccess");
	}

	public void InterstitialSuccess() {
		Debug.Log("AdLogInterstitialSuccess");
	}

	public void InterstitialLoadFail(IronSourceError error) {
		Debug.Log("AdLogInterstitialSuccess" + error);
	}

	public void InterstitialShowFail(IronSourceError error) {
		Debug.Log("AdLogInterstitialSuccess" + error);
	}


    #endregion

    #region CrossPromotion

	public void LoadExtraData(bool isSuccess) {
		if (Percent.CrossPromotion.ExtraData != null) {
			extraHiddenLink = Percent.CrossPromotion.ExtraData.GetString("extraHiddenLink");
			extraFacebookLink = Percent.CrossPromotion.ExtraData.GetString("extraFacebookLink");
			extraYoutubeLink = Percent.CrossPromotion.ExtraData.GetString("extraYoutubeLink");
			extraFacebookLinkAfterGameOver = Percent.CrossPromotion.ExtraData.GetString("extraFacebookLinkAfterGameOver");
			extraYoutubeLinkAfterGameOver = Percent.CrossPromotion.ExtraData.GetString("extraYoutubeLinkAfterGameOver");
		}
	}

	public void ShowInterstitialAd() {
		if (Percent.CrossPromotion.isInterstitialShowable () && (M_DataManager.Instance.dbUser.isBuyNoAds == false)) {
			IronSource.Agent.showInterstitial ();
			Percent.CrossPromotion.reportShowInterstitial ();
		}
	}

	void InterstitialClosed () {
		M_EventManager.Instance.PostNotification (ZennoVia.EnumList.EVENT_TYPE.END_INTERSTITIAL, this);
		percentTracker.triggerSeeAdsInterstitial();
		IronSource.Agent.loadInterstitial ();
	}

	public void ShowRewardAd () {
		if (IronSource.Agent.isRewardedVideoAvailable ()) {
			IronSource.Agent.showRewardedVideo ();
		} else {
			IronSource.Agent.init (SuperSonicAndroid);

			IronSource.Agent.showRewardedVideo ();
		}
	}

	void VideoAvailabilityChangedEvent (bool available) {
	}

	void RewardedVideoAdRewardedEvent (IronSourcePlacement placement) {
		percentTracker.triggerSeeAdsReward();
		M_EventManager.Instance.PostNotification (ZennoVia.EnumList.EVENT_TYPE.VIDEO_REWARD, this);
	}

	void RewardedVideoAdOpenedEvent () {
		Debug.Log("RewardedVideoAdOpenedEvent");
	}

	#endregion

	public void ClickExtraFacebook () {
		Application.OpenURL (extraFacebookLink);
	}

	public void ClickExtraYoutube () {
		Application.OpenURL (extraYoutubeLink);
	}

	public void ClickExtraHidden () {
		Application.OpenURL (extraHiddenLink);
	}

	public void ClickPolicy () {
		Application.OpenURL (policyLink);
	}

	public void ClickFacebookAfterGameOver () {
		Application.OpenURL (extraFacebookLinkAfterGameOver);
	}

	public void ClickYoutubeAfterGameOver () {
		Application.OpenURL (extraYoutubeLinkAfterGameOver);

	}

	public void ClickRate () {
		#if UNITY_IOS || UNITY_IPHONE
		Application.OpenURL (rateLinkIOS);
		#else
		Application.OpenURL (rateLinkAOS);
		#endif
	}

	public void ClickMoreGame () {
		#if UNITY_IOS || UNITY_IPHONE
		Application.OpenURL (moreGamesLinkIOS);
		#else
		Application.OpenURL (moreGamesLinkAOS);
		#endif
	}

	public void ShowCrossMarketing () {
		if (M_DataManager.Instance.dbUser.isBuyNoAds == false) {
		Percent.CrossPromotion.showAds ();
		}
	}
}
