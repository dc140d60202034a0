/*
 * Drives the in-app purchase flow through the host's text commands. Each test launches a record
 * that has finished the tutorial, opens the shop from the deck scene, and buys products whose
 * payment state is set on the billing client beforehand. Assertions read the printed log for
 * loader, billing, tracking and popup lines. They also read the saved record, shop buttons and
 * sound play counts to check what a purchase grants. Restore is checked both with nothing paid and
 * with one paid item.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PurchaseTests : HostTest
{
    /// <summary>
    /// Looked up by name on each access, so it resolves to the in-game UI of whichever scene is
    /// current.
    /// </summary>
    M_InGameUIManager Shop { get { return Get<M_InGameUIManager>("InGameUI"); } }


    /// <summary>A player past the tutorial with the given coins, launched to the title.</summary>
    void Launch(int coins = 3000)
    {
        // The first start creates a record so the posted update events have one to change; the
        // second start boots the title from the stored result.
        Start();
        Post(EnumList.EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN, coins);
        Start();
        // Lets the title intro finish before any click is sent.
        Run("wait 3");
    }

    void OpenShop()
    {
        // Start leads to the deck scene after its transition; the shop panel is then opened and
        // given a second to show.
        Run("click TitleUI StartGame", "wait 3", "click InGameUI ClickInAppPanel", "wait 1");
    }

    void Buy(string id, bool paid = true, string screen = "InGameUI")
    {
        // Marks the product as paid first; without this the purchase ends as not paid, as the
        // unpaid case below shows.
        if (paid) UM_InAppPurchaseManager.Client.MarkPaidForTest(id);
        // The half-second wait lets the purchase result reach the game before the caller checks
        // the record.
        Run("click " + screen + " ClickBuyInApp " + id, "wait 0.5");
    }

    [Fact]
    public void AnUnpaidBuyEndsFailedWithThePreloaderHiddenAndNothingGranted()
    {
        Launch();
        OpenShop();
        // The saved record text is compared after the failed buy to show nothing was written.
        string before = PlayerPrefs.GetString("dbUser");
        // Clearing the log keeps launch output from matching the assertions below.
        output.GetStringBuilder().Clear();
        Buy("IITAN_COIN_5", false);
        string said = output.ToString();
        Assert.Contains("[Preloader] SYSTEM: LOADING", said);
        Assert.Contains("[Billing] purchase IITAN_COIN_5: not paid", said);
        Assert.Contains("IITAN_COIN_5구매 실패 또는 취소", said);
        // The loader shown when the buy begins must be hidden again after the failure.
        Assert.False(MNP.PreloaderShown);
        Assert.DoesNotContain("Purchase Success", said);
        Assert.Equal(before, PlayerPrefs.GetString("dbUser"));
    }

    [Fact]
    public void APaidCoinPackPostsTheReceiptThenGrantsTracksAndSaysSo()
    {
        Launch(100);
        OpenShop();
        // The shop's go-to-gacha button starts hidden and should appear after a successful coin
        // purchase.
        Assert.False(Shop.inAppGoGacha.activeSelf);
        Buy("IITAN_COIN_1");
        string said = output.ToString();
        Assert.Contains("영수증 검증 시작", said);
        Assert.Contains("[Percent] tracked in-app purchase IITAN_COIN_1", said);
        Assert.Contains("[AppsFlyer] af_purchase af_content_id=IITAN_COIN_1, af_revenue=0.99, af_content_type=COIN", said);
        Assert.Contains("[Popup] SYSTEM: Purchase Success [Ok]", said);
        Assert.Equal(1, M_SoundManager.Instance.buy.playCount);
        Assert.True(Shop.inAppGoGacha.activeSelf);
        Assert.Equal(100 + VarList.inAppCoin1Amount, Record.nowCoin);
        // Restarting reloads the record from the saved folder, so the same total shows the grant
        // was stored and not just held in memory.
        Start();
        Assert.Equal(100 + VarList.inAppCoin1Amount, Record.nowCoin);
    }

    [Fact]
    public void EachProductGrantsWhatItNames()
    {
        Launch(0);
        // With no-ads unbought, the title's offer button is at full scale; buying from the title
        // shrinks it to zero.
        Assert.Equal(1, Get<M_TitleUIManager>("TitleUI").noAdsButton.localScale.x, 3);
        Buy("IITAN_NO_ADS", true, "TitleUI");
        Assert.True(Record.isBuyNoAds);
        Assert.Equal(0, Get<M_TitleUIManager>("TitleUI").noAdsButton.localScale.x, 3);
        // Clearing the flag through its update event lets the same product be bought again, this
        // time from the shop.
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, false);
        OpenShop();
        Assert.True(Shop.noAdsBuyButton.activeSelf);
        Buy("IITAN_NO_ADS");
        Assert.True(Record.isBuyNoAds && !Shop.noAdsBuyButton.activeSelf && Shop.noAdsGotButton.activeSelf);
        output.GetStringBuilder().Clear();
        // With no-ads owned, asking for an interstitial must print no ad line.
        M_ThirdPartyManager.Instance.ShowInterstitialAd();
        Assert.DoesNotContain("[Ads]", output.ToString());

        // Expected reported revenue for coin packs one to five, matched by index with the granted
        // amounts below.
        string[] coinPrices = { "0.99", "2.99", "6.99", "14.99", "29.99" };
        int[] coinAmounts = { VarList.inAppCoin1Amount, VarList.inAppCoin2Amount, VarList.inAppCoin3Amount, VarList.inAppCoin4Amount, VarList.inAppCoin5Amount };
        int coins = 0;
        // Starting from zero coins, the record must equal the running sum after each pack, e.g.
        // coin1 plus coin2 amounts after the second.
        for (int i = 0; i < 5; i++)
        {
            Buy("IITAN_COIN_" + (i + 1));
            coins += coinAmounts[i];
            Assert.Equal(coins, Record.nowCoin);
            Assert.Contains("af_content_id=IITAN_COIN_" + (i + 1) + ", af_revenue=" + coinPrices[i] + ",", output.ToString());
        }

        // Ball indexes 18 to 23 map to legendary ball products 1 to 6, so index minus 17 gives the
        // product number. Each buy sets that ball to level 1, makes its list element fully opaque
        // and shows "lv. 1".
        for (int ball = 18; ball <= 23; ball++)
        {
            Buy("IITAN_LEGENDARY_BALL_" + (ball - 17));
            Assert.Equal(1, Record.ballLevel[ball]);
            var element = Find("BallScroll" + ball).transform;
            Assert.Equal(1, element.GetChild(0).GetComponent<Image>().color.a, 3);
            Assert.Equal("lv. 1", element.GetChild(2).GetComponent<Text>().text);
            Assert.Contains("af_content_id=IITAN_LEGENDARY_BALL_" + (ball - 17) + ", af_revenue=1.99,", output.ToString());
        }

        Buy("IITAN_DOUBLE_COIN");
        Assert.True(Record.isBuyDoubleCoin && !Shop.doubleCoinBuyButton.activeSelf);
        Assert.Contains("af_content_id=IITAN_DOUBLE_COIN, af_revenue=2.99,", output.ToString());

        // The unique pack also grants no-ads, so the flag is cleared first to see it set again.
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, false);
        Buy("IITAN_UNIQUE_PAKAGE");
        Assert.True(Record.isBuyNoAds);
        // The pack also puts balls 10 to 17 at level 3.
        for (int ball = 10; ball <= 17; ball++) Assert.Equal(3, Record.ballLevel[ball]);
        Assert.Contains("af_content_id=IITAN_UNIQUE_PAKAGE, af_revenue=14.99,", output.ToString());

        // The legendary pack also grants double coin, so that flag is cleared first.
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, false);
        Buy("IITAN_LEGENDARY_PAKAGE");
        Assert.True(Record.isBuyDoubleCoin);
        for (int ball = 18; ball <= 23; ball++) Assert.Equal(4, Record.ballLevel[ball]);
        Assert.Contains("af_content_id=IITAN_LEGENDARY_PAKAGE, af_revenue=19.99,", output.ToString());
        // One buy sound per successful purchase: two no-ads, five coin packs, six legendary balls,
        // double coin and the two packs.
        Assert.Equal(1 + 1 + 5 + 6 + 1 + 1 + 1, M_SoundManager.Instance.buy.playCount);
    }

    [Fact]
    public void RestoreWithNothingBoughtSaysSoAndGrantsNothing()
    {
        Launch();
        OpenShop();
        // With nothing marked paid, restore reports there is nothing to restore.
        Run("click InGameUI ClickRestore");
        Assert.Contains("[Popup] SYSTEM: You don't have Restore Items [Ok]", output.ToString());
        Run("popup Ok", "wait 1");
        Assert.False(Record.isBuyNoAds || Record.isBuyDoubleCoin);
        // Dismissing that popup leaves the player in the deck scene.
        Assert.Equal(2, SceneManager.activeSceneIndex);
    }

    [Fact]
    public void RestoreOfAPaidItemStoresItOnOkAndReturnsToTheTitle()
    {
        Launch();
        OpenShop();
        // Only double coin is marked paid, so only it may be restored.
        UM_InAppPurchaseManager.Client.MarkPaidForTest("IITAN_DOUBLE_COIN");
        Run("click InGameUI ClickRestore");
        Assert.Contains("[Popup] SYSTEM: Restore Complete [Ok]", output.ToString());
        // The restored item is not stored until the popup's Ok is pressed. Pressing it stores the
        // item and returns to the title scene, index 1.
        Assert.False(Record.isBuyDoubleCoin);
        Run("popup Ok", "wait 1");
        Assert.True(Record.isBuyDoubleCoin);
        Assert.False(Record.isBuyNoAds);
        Assert.Equal(1, SceneManager.activeSceneIndex);
    }
}
