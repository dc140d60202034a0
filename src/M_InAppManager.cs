/*
 * Runs the store's purchase flow. Awake connects the billing client, and BuyProduct starts a
 * purchase and subscribes OnPurchaseFlowFinishedAction. On success, that handler runs PostReceipt
 * to send the purchase token to a validation server, and the server's answer decides whether
 * inappResult hands out the item. Rewards are not applied here directly: inappResult and Restore
 * post notifications through M_EventManager for other managers to update stored data, coins and
 * balls. The uuid field is set in BuyProduct and read later in PostReceipt, so a receipt post uses
 * the id captured when the most recent purchase started. Each step shows or hides the MNP
 * preloader and reports its outcome in an MNPopup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZennoVia;

public class M_InAppManager : MonoBehaviour
{
    /// <summary>
    /// PostReceipt uses Url in release builds and DevUrl when Debug.isDebugBuild is true.
    /// </summary>
    private string Url = "https://api.receipt.example/v3/receipt/validation";
    private string DevUrl = "https://dev.receipt.example/v3/receipt/validation";
    /// <summary>
    /// Filled by BuyProduct before each purchase and sent with the receipt in PostReceipt.
    /// </summary>
    private string uuid = string.Empty;

    void Awake()
    {
        // The handler is attached before Connect so that it receives the result of this connection
        // attempt; OnBillingConnectFinishedAction detaches itself after that first result.
        UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
        UM_InAppPurchaseManager.Client.Connect();
    }

    public void Restore()
    {
        MNP.ShowPreloader("SYSTEM", "LOADING");

        // Restore checks only these two product ids, so coin packs, single balls and the packages
        // are not restored by this method.
        bool isPurchaseAd = UM_InAppPurchaseManager.Client.IsProductPurchased("IITAN_NO_ADS");
        bool isPurchaseDC = UM_InAppPurchaseManager.Client.IsProductPurchased("IITAN_DOUBLE_COIN");

        if (isPurchaseAd || isPurchaseDC)
        {
            MNP.HidePreloader();
            MNPopup popup = new MNPopup("SYSTEM", "Restore Complete");
			
            // Rewards are posted only when the player taps Ok, and dismissing the popup grants
            // nothing. After posting, a CHANGE_SCENE to scene 1 is requested; M_GameManager
            // handles it by clearing listeners and loading that scene asynchronously.
            popup.AddAction("Ok", () =>
				{
                    if (isPurchaseAd)
                    {
                        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, this, true);
                    }
                    if (isPurchaseDC)
                    {
                        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, this, true);
                    }    

                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 1);

                    Debug.Log("Get Item");
               }
			);
			
			popup.AddDismissListener( () => 
				{ 
					Debug.Log("dismiss listener");
				}
			);
			popup.Show();
        }

        else
        {
            MNP.HidePreloader();
            MNPopup popup = new MNPopup("SYSTEM", "You don't have Restore Items");
            popup.AddAction("Ok", () =>
				{
					Debug.Log("Ok action callback");
				}
			);
			
			popup.AddDismissListener( () => 
				{ 
					Debug.Log("dismiss listener");
				}
			);
			popup.Show();
        }
    }

    public void BuyProduct(string product)
    {
        // Removing before adding leaves a single subscription of this handler even if BuyProduct
        // is called repeatedly, so one purchase result cannot run the reward path twice.
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
        // uuid starts with a placeholder and is replaced only when UUIDLoader reports that a
        // stored id exists.
        uuid = "0000";
        if (Percent.UUIDLoader.hasUUID())
        {
            uuid = Percent.UUIDLoader.tryGetUUID();
        }

        // The preloader is hidden again at the end of this method, right after Purchase is called,
        // not when the purchase completes.
        MNP.ShowPreloader("SYSTEM", "LOADING");
        if (UM_InAppPurchaseManager.Client.IsConnected)
        {
            UM_InAppPurchaseManager.Client.Purchase(product);
            Debug.Log("구매 시작 : " + product);
        }
        else
        {
            // When the client is not connected, nothing is bought, and the handler subscribed
            // above stays attached until a later purchase finishes.
            Debug.Log("Not Connected");
        }
        MNP.HidePreloader();
    }

    /// <summary>
    /// Grants the purchased item. It tracks the purchase, plays the buy sound, posts the
    /// notifications for the product, and then shows a success popup. A product id that matches no
    /// case still gets the tracking, sound and popup, but no reward.
    /// </summary>
    private void inappResult(string product)
    {
        Debug.Log("보상 지급");
        string userCondition;
        if ( M_DataManager.Instance.dbUser.isNewUser ) {
            userCondition = "NEW";
        } else {
            userCondition = "UPDATE";
        }
        
        M_ThirdPartyManager.Instance.percentTracker.triggerInAppPurchase (product); 
        M_SoundManager.Instance.buy.Play ();

        // Coin packs post GAIN_COIN with their amount from VarList and then BUY_COIN. Each
        // legendary ball posts its ball level, 18 through 23 for balls 1 to 6, and then activates
        // that same level.
        switch (product)
        {
            case "IITAN_COIN_1":
                M_AppsFlyer.Instance.TrackRichEvent(product, "0.99", "COIN");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, VarList.inAppCoin1Amount);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_COIN, this);
                break;
            case "IITAN_COIN_2":
                M_AppsFlyer.Instance.TrackRichEvent(product, "2.99", "COIN");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, VarList.inAppCoin2Amount);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_COIN, this);
                break;
            case "IITAN_COIN_3":
                M_AppsFlyer.Instance.TrackRichEvent(product, "6.99", "COIN");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, VarList.inAppCoin3Amount);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_COIN, this);
                break;
            case "IITAN_COIN_4":
                M_AppsFlyer.Instance.TrackRichEvent(product, "14.99", "COIN");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, VarList.inAppCoin4Amount);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_COIN, this);
                break;
            case "IITAN_COIN_5":
                M_AppsFlyer.Instance.TrackRichEvent(product, "29.99", "COIN");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, VarList.inAppCoin5Amount);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_COIN, this);
                break;
            // 레전더리 볼 : 볼 레벨 갱신 후 활성화
            case "IITAN_LEGENDARY_BALL_1":
                M_AppsFlyer.Instance.TrackRichEvent(product, "1.99", "BALL");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, 18);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, this, 18);
                break;
            case "IITAN_LEGENDARY_BALL_2":
                M_AppsFlyer.Instance.TrackRichEvent(product, "1.99", "BALL");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, 19);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, this, 19);
                break;
            case "IITAN_LEGENDARY_BALL_3":
                M_AppsFlyer.Instance.TrackRichEvent(product, "1.99", "BALL");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, 20);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, this, 20);
                break;
            case "IITAN_LEGENDARY_BALL_4":
                M_AppsFlyer.Instance.TrackRichEvent(product, "1.99", "BALL");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, 21);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, this, 21);
                break;
            case "IITAN_LEGENDARY_BALL_5":
                M_AppsFlyer.Instance.TrackRichEvent(product, "1.99", "BALL");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, 22);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, this, 22);
                break;
            case "IITAN_LEGENDARY_BALL_6":
                M_AppsFlyer.Instance.TrackRichEvent(product, "1.99", "BALL");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, 23);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, this, 23);
                break;
            case "IITAN_NO_ADS":
                M_AppsFlyer.Instance.TrackRichEvent(product, "2.99", "ETC");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, this, true);
                break;
            case "IITAN_DOUBLE_COIN":
                M_AppsFlyer.Instance.TrackRichEvent(product, "2.99", "ETC");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, this, true);
				break;
            // 유니크팩 : 광고 제거 + 유니크 볼 (10 ~ 17)
            case "IITAN_UNIQUE_PAKAGE":
                M_AppsFlyer.Instance.TrackRichEvent(product, "14.99", "PAKAGE");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, this, true);
                // Each level from 10 to 17 gets three UPDATE_DB_BALL_LEVEL posts, 3 × 8 = 24 in
                // all, before the eight activation posts below. The legendary pack repeats this
                // pattern for levels 18 to 23, giving 3 × 6 = 18 posts.
                for (int repeat = 0; repeat < 3; repeat++)
                {
                    for (int level = 10; level <= 17; level++)
                    {
                        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, level);
                    }
                }
                for (int level = 10; level <= 17; level++)
                {
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, this, level);
                }
                break;
            // 레전더리팩 : 코인 두배 + 레전더리 볼 (18 ~ 23)
            case "IITAN_LEGENDARY_PAKAGE":
                M_AppsFlyer.Instance.TrackRichEvent(product, "19.99", "PAKAGE");
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, this, true);
                for (int repeat = 0; repeat < 3; repeat++)
                {
                    for (int level = 18; level <= 23; level++)
                    {
                        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, level);
                    }
                }
                for (int level = 18; level <= 23; level++)
                {
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, this, level);
                }
                break;
        }

        MNP.HidePreloader();
        MNPopup popup = new MNPopup("SYSTEM", "Purchase Success");
        popup.AddAction("Ok", () =>
        {
            Debug.Log("Ok action callback");
        }
        );

        popup.AddDismissListener(() =>
        {
            Debug.Log("dismiss listener");
        }
        );
        popup.Show();
    }

    /// <summary>
    /// Runs once per purchase because it unsubscribes itself first. On success, the grant waits for
    /// receipt validation; on failure or cancel, nothing is granted.
    /// </summary>
    private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
        Debug.Log("구매 종료");
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
        if (result.isSuccess)
        {
            StartCoroutine(PostReceipt(result));
        }
        else
        {
            MNP.HidePreloader();
            Debug.Log("제품 : " + result.product.id + "구매 실패 또는 취소");
        }
    }

    // 영수증 검증
    private IEnumerator PostReceipt(UM_PurchaseResult result)
    {
        // Posts a form with os, gameId, uuid and a JSON payload built from the Google purchase
        // info, shaped like {"packageName":"…","productId":"…","token":"…"}. The os field is fixed
        // to android, and the values are appended as they are, without escaping.
        Debug.Log("영수증 검증 시작");

        string gameID = Percent.Config.GAME_ID.ToString();
        string os = "android";
        var sb = new System.Text.StringBuilder();
        sb.Append("{\"packageName\":\"");
        sb.Append(result.Google_PurchaseInfo.PackageName);
        sb.Append("\",\"productId\":\"");
        sb.Append(result.Google_PurchaseInfo.SKU);
        sb.Append("\",\"token\":\"");
        sb.Append(result.Google_PurchaseInfo.Token);
        sb.Append("\"}");
        string payload = sb.ToString();

        WWWForm data = new WWWForm();

        data.AddField("os", os);
        data.AddField("gameId", gameID);
        data.AddField("uuid", uuid);
        data.AddField("payload", payload);

        string url = Url;
        // Debug builds send the receipt to DevUrl instead of Url.
        if (Debug.isDebugBuild)
        {
            url = DevUrl;
        }

        WWW www = new WWW(url, data);

        var timer = 0.0f;

        // Polls once per frame, adding Time.deltaTime each time. After more than 10 seconds, about
        // 600 frames at the 60 fps target set in M_GameManager, the item is granted without
        // waiting for a verdict and the request is disposed.
        while (!www.isDone)
        {
            if (timer > 10.0f)
            {
                MNP.HidePreloader();
                Debug.Log("시간 초과");
                //영수증 검증 실패하더라도 받을거 주기
                inappResult(result.product.id);
                www.Dispose();
                
                break;
            }
            timer += Time.deltaTime;
            yield return null;
        }

        yield return www;

        // Only the exact body false blocks the grant and shows Unverified Order. Both true and any
        // other body fall through to inappResult, so the item is granted.
        if (www.text.Equals("false"))
        {
            Debug.Log("영수증 비일치");
            www.Dispose();

            //몇몇 유저가 이 패치에 들어온다고 판단하여 fake 영수증 사용을 막는것으로 정책을 세운다.
            MNP.HidePreloader();
            MNPopup popup = new MNPopup("SYSTEM", "Unverified Order");
            popup.AddAction("Ok", () =>
                {
                    Debug.Log("Ok action callback");
                }
              );
            
            popup.AddDismissListener(() =>
                {
                    Debug.Log("dismiss listener");
                }
              );
            popup.Show();
            yield break;
        }
        else if (www.text.Equals("true"))
        {
            Debug.Log("영수증 일치");
        }

        inappResult(result.product.id);
        www.Dispose();
    }

    /// <summary>
    /// Detaches itself so it handles only the first connection result. Success or failure is only
    /// logged, and BuyProduct checks IsConnected on its own before purchasing.
    /// </summary>
    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
        if (result.isSuccess)
        {
            Debug.Log("Connected");
        }
        else
        {
            Debug.Log("연결 안됨");
        }
    }
}
