/*
 * Drives the ball deck screen and the shop panel of scene 2 with scripted clicks, drags and
 * pointer events, then reads the shown texts, alphas and active flags, the Record and the log.
 * Open writes coins, best stage, level-ups and deck through events and then relaunches into the
 * deck screen. Tests that end with Start read back what was saved. Drop picks a ball up with the
 * given command, enters a slot, drops on it and lets the pointer go.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static ZennoVia.EnumList.EVENT_TYPE;

public class DeckScreenTests : HostTest
{
    /// <summary>
    /// Outside lets go at (600, 300), the release the tests use to let a carried ball fall off the
    /// deck.
    /// </summary>
    const string D = "click BallDeck ", U = "click InGameUI ", Outside = "pointer BallDeck up 600 300";
    static M_InGameUIManager Ui { get { return Get<M_InGameUIManager>("InGameUI"); } }
    static O_BallDeck Deck { get { return Get<O_BallDeck>("BallDeck"); } }
    static readonly int[] Slot2Only = { -1, -1, 1, -1, -1 };
    /// <summary>
    /// Children as the tests use them: 0 is the ball image, 1 the new mark, 2 the level text, and 3
    /// the mark on the Facebook and YouTube balls before they are unlocked.
    /// </summary>
    static GameObject Part(int ball, int child) { return Find("BallScroll" + ball).transform.GetChild(child).gameObject; }
    static Text LvText(int ball) { return Part(ball, 2).GetComponent<Text>(); }
    /// <summary>
    /// Rounds to three places so that a float alpha of 0.2f or 0.5f equals the double literal.
    /// </summary>
    static double Alpha(Graphic g) { return System.Math.Round(g.color.a, 3); }
    static double BallAlpha(int ball) { return Alpha(Part(ball, 0).GetComponent<Image>()); }


    void Relaunch() { Start(); Run("wait 3", "click TitleUI StartGame", "wait 3"); }

    void Open(int coins = 5000, int best = 0, int[] deck = null, params int[] levelUps)
    {
        Start();
        Post(UPDATE_DB_COMPLATE_TUTORIAL);
        Post(UPDATE_DB_NOW_COIN, coins);
        Post(UPDATE_DB_BEST_STAGE, best);
        foreach (int ball in levelUps) Post(UPDATE_DB_BALL_LEVEL, ball);
        Post(UPDATE_DB_NOW_BALL_DECK, new List<int>(deck ?? new[] { 0, -1, -1, -1, -1 }));
        Relaunch();
    }

    void Drop(string pickUp, int slot)
    {
        Run(pickUp, D + "PointerEnterDeck " + slot, "wait 0.05", D + "DropDrag " + slot, "pointer BallDeck up 600 1500", "wait 0.05");
    }

    [Fact]
    public void OpeningSlidesInWithTheSavedCoinsDeckAndWaypoint()
    {
        Open(4321, 23, new[] { 1, -1, 0, -1, -1 });
        Assert.Equal(Ui.upgradeDeckPos.localPosition.x, Ui.upgradeDeck.localPosition.x, 3);
        Assert.Equal("4321", Ui.coinText.text);
        Assert.Equal(new[] { "Ball1", null, "Ball0", null, null }, Deck.ballImage.Select(i => i.gameObject.activeSelf ? i.sprite.name : null));
        // Best stages 23 and 10 show the waypoint start with the given label, while 9 shows the
        // lock and no label.
        foreach (var (best, label) in new[] { (23, "21 stage"), (10, "11 stage"), (9, null) })
        {
            Post(UPDATE_DB_BEST_STAGE, best);
            Relaunch();
            Assert.Equal(new[] { label != null, label == null }, new[] { Ui.upgradeWayPointStartButton, Ui.upgradeWayPointStartButtonLock }.Select(t => t.gameObject.activeSelf));
            if (label != null) Assert.Equal(label, Ui.wayPointStageText.text);
        }
    }

    [Fact]
    public void TheListShowsLevelsFadesLockedBallsAndMarksANewBallOnce()
    {
        Open(levelUps: new[] { 2, 2 });
        Assert.Equal("lv. 2", LvText(2).text);
        Assert.True(Part(2, 1).activeSelf && Record.isShowNewBall[2] && !LvText(3).gameObject.activeSelf);
        // Ball 3, never owned, is faded to 0.2 with its level text hidden; ball 2's new mark is
        // gone after one relaunch.
        Assert.Equal(new[] { 1, 0.2 }, new[] { BallAlpha(2), BallAlpha(3) });
        Relaunch();
        Assert.False(Part(2, 1).activeSelf);
    }

    [Fact]
    public void ATapShowsTheBallsInfoAndButtons()
    {
        Open(levelUps: new[] { 18 });
        // A pointer up on the entry acts as a tap; ball 18 at level 1 shows damage 3 and price
        // 1000, and the legendary purchase button moves to upgradLegendaryInAppButtonPos.
        Run("pointer BallScroll18 up 0 0", "wait 1");
        var d = Deck;
        Assert.Equal(new[] { "Money Ball", "3", "1", "Money", "LV 1", "1000" }, new[] { d.upgradeBallInfoNameValueText, d.upgradeBallInfoDamageValueText, d.upgradeBallInfoBounceValueText,
            d.upgradeBallInfoSkillValueText, d.upgradeBallInfoLvValueText, d.upgradeBallInfoUpgradeButtonCoinText }.Select(t => t.text));
        Assert.True(d.upgradeBallInfoSkillText.activeSelf && d.upgradeBallInfoUpgradeButton.activeSelf);
        Assert.Equal(d.upgradLegendaryInAppButtonPos.localPosition.x, d.upgradLegendaryInAppButton.localPosition.x, 3);
        // Ball 3 offers get, 10 Facebook, 11 YouTube, and owned ball 1 the upgrade; none of them
        // shows the skill text or the legendary button.
        foreach (var (ball, get, facebook, youtube) in new[] { (3, true, false, false), (10, false, true, false), (11, false, false, true), (1, false, false, false) })
        {
            Run(D + "ClickBallElement " + ball, "wait 0.5");
            Assert.Equal(new[] { get, facebook, youtube, ball == 1, false }, new[] { d.upgradeBallInfoGetButton, d.upgradeBallInfoGetFacebookButton,
                d.upgradeBallInfoGetYoutubeButton, d.upgradeBallInfoUpgradeButton, d.upgradeBallInfoSkillText }.Select(b => b.activeSelf));
            Assert.NotEqual(d.upgradLegendaryInAppButtonPos.localPosition.x, d.upgradLegendaryInAppButton.localPosition.x, 3);
        }
    }

    [Fact]
    public void DamageAndUpgradePriceFollowLevelAndGrade()
    {
        Open(levelUps: new[] { 0, 0, 12, 12, 12, 18, 18, 18 });
        // Ball 1 is at level 1 and balls 0, 12 and 18 are at 3; ball 18 goes from damage 3 at
        // level 1 to 9 at level 3, and unowned ball 19 shows 3 with no price checked.
        foreach (var (ball, damage, price) in new[] { (1, "1", "100"), (0, "3", "250"), (12, "6", "600"), (18, "9", "2500"), (19, "3", null) })
        {
            Run(D + "ClickBallElement " + ball);
            Assert.Equal(damage, Deck.upgradeBallInfoDamageValueText.text);
            if (price != null) Assert.Equal(price, Deck.upgradeBallInfoUpgradeButtonCoinText.text);
        }
    }

    [Fact]
    public void UpgradePaysThePriceRaisesTheLevelAndDimsTheButtonWhenShort()
    {
        Open(649, levelUps: new[] { 0, 0 });
        Assert.True(Deck.upgradeBallInfoUpgradeButton.GetComponent<Button>().enabled);
        // 649 coins pay 250 to take ball 0 from level 3 to 4, leaving 399, one short of the next
        // price of 400, so the button turns off and dims to 0.5.
        Run("click upgradeBallInfoUpgradeButton ClickUpgradeBall", "wait 0.5");
        Assert.Equal(new[] { "lv. 4", "400", "399" }, new[] { LvText(0), Deck.upgradeBallInfoUpgradeButtonCoinText, Ui.coinText }.Select(t => t.text));
        Assert.False(Deck.upgradeBallInfoUpgradeButton.GetComponent<Button>().enabled);
        Assert.Equal(0.5, Alpha(Deck.upgradeButtonElement1));
        // A click on the disabled button changes nothing, and Start shows level 4 and 399 coins
        // saved.
        Run("click upgradeBallInfoUpgradeButton ClickUpgradeBall", "wait 0.5");
        Assert.Equal("399", Ui.coinText.text);
        Start();
        Assert.Equal(new[] { 4, 399 }, new[] { Record.ballLevel[0], Record.nowCoin });
    }

    [Fact]
    public void BallsMoveBetweenListAndSlotsWithEveryChangeSaved()
    {
        Open(levelUps: new[] { 2 });
        Drop(D + "BeginDrag 1", 1);
        Drop(D + "BeginDrag 0", 3);
        Drop(D + "PointerDownInDeck 1", 4);
        // Ball 1 dropped on slot 1, ball 0 dragged from the list to slot 3, and ball 1 carried
        // from slot 1 to 4 all move rather than copy.
        Assert.Equal(new[] { -1, -1, -1, 0, 1 }, Record.nowBallDeck);
        Assert.Equal("Ball1", Deck.ballImage[4].sprite.name);
        Run(D + "ClickDeckBallUnequip 4");
        Assert.Equal(new[] { -1, -1, -1, 0, -1 }, Record.nowBallDeck);
        Assert.True(Deck.startButton.interactable);
        // Ball 0 carried out of slot 3 and let go outside empties the deck, which disables both
        // start buttons and fades their backs to 0.2.
        Run(D + "PointerDownInDeck 3", "wait 0.05", D + "PointerExitDeck 3", "wait 0.05", Outside, "wait 0.05");
        Assert.False(Deck.startButton.interactable || Deck.wayPointStartButton.interactable);
        Assert.Equal(new[] { 0.2, 0.2 }, new[] { Alpha(Deck.startButtonBack), Alpha(Deck.wayPointStartButtonBack) });
        Start();
        Assert.Equal(new[] { -1, -1, -1, -1, -1 }, Record.nowBallDeck);
    }

    [Fact]
    public void OnlyTheCarriedDeckBallLeavesTheDeck()
    {
        Open(deck: new[] { 0, -1, 1, -1, -1 });
        // ball 0 carried across slot 2 and let go outside
        Run(D + "PointerDownInDeck 0", "wait 0.05", D + "PointerExitDeck 0", D + "PointerEnterDeck 2", "wait 0.05",
            D + "PointerExitDeck 2", "wait 0.05", Outside, "wait 0.05");
        Assert.Equal(Slot2Only, Record.nowBallDeck);
        // a tap on slot 2, then ball 0 dragged from the list across slot 2 and let go in the list
        Run(D + "PointerDownInDeck 2", D + "PointerExitDeck 2", "pointer BallDeck up 600 1500", "wait 0.05");
        Run(D + "BeginDrag 0", D + "PointerEnterDeck 2", "wait 0.05", D + "PointerExitDeck 2", "wait 0.05", Outside, "wait 0.05");
        Assert.Equal(Slot2Only, Record.nowBallDeck);
        // Ball 5 is not owned, so its drop on slot 0 is refused.
        Drop(D + "BeginDrag 5", 0);
        Assert.Equal(Slot2Only, Record.nowBallDeck);
    }

    [Fact]
    public void FiveFilledSlotsRecordTheFlagOnce()
    {
        // Three level-ups own balls 2, 3 and 4, so ball 4 on slot 4 fills all five slots.
        Open(deck: new[] { 0, 1, 2, 3, -1 }, levelUps: new[] { 2, 3, 4 });
        Drop(D + "BeginDrag 4", 4);
        Assert.True(Record.isComplate5BallDeck);
        Drop(D + "BeginDrag 4", 4);
        // Refilling the same slot must not log the full-deck line a second time.
        Assert.Single(Regex.Matches(output.ToString(), "공5개 / 공5개"));
    }

    [Fact]
    public void FacebookAndYoutubeBallsUnlockAreMarkedAndOpenTheirLinks()
    {
        Open();
        Assert.True(Part(10, 3).activeSelf && Part(11, 3).activeSelf);
        // Each get click must unlock its ball at level 1, fully opaque, marked new and without the
        // link mark, and log its link being opened, Facebook first.
        Run(D + "ClickBallElement 10", D + "ClickGetFacebook", D + "ClickBallElement 11", D + "ClickGetYoutube", "wait 0.1");
        foreach (int ball in new[] { 10, 11 })
        {
            Assert.Equal("lv. 1", LvText(ball).text);
            Assert.True(BallAlpha(ball) == 1 && Part(ball, 1).activeSelf && !Part(ball, 3).activeSelf);
        }
        Assert.False(Deck.upgradeBallInfoGetYoutubeButton.activeSelf);
        Assert.Matches("OpenURL https://social.example/studio/(.|\n)*OpenURL https://video.example/channel/studio", output.ToString());
        Start();
        Assert.Equal(new[] { 1, 1 }, new[] { Record.ballLevel[10], Record.ballLevel[11] });
    }

    [Fact]
    public void TheShopShowsPurchasesBadgeAndSpeechAndGoesToBilling()
    {
        Relaunch();
        Run(U + "ClickInAppPanel", "wait 1");
        Assert.False(Ui.inAppPanel.activeSelf);
        Post(UPDATE_DB_IS_BUY_NO_ADS, true);
        // No Ads is bought and the coins are one short of a draw, so No Ads shows as got, double
        // coin as buyable, and the go-to-draw button stays hidden.
        Open(VarList.gacha1Coin - 1);
        Run(U + "ClickInAppPanel", "wait 1");
        var ui = Ui;
        Assert.Equal(0, ui.inAppPanel.transform.position.x, 3);
        Assert.Equal(new[] { true, false, true, false, true, false, false }, new[] { ui.inAppPanel, ui.upgradePanel, ui.noAdsGotButton,
            ui.noAdsBuyButton, ui.doubleCoinBuyButton, ui.doubleCoinGotButton, ui.inAppGoGacha }.Select(g => g.activeSelf));
        Assert.Contains(ui.inAppSpeakText.text, VarList.inAppPanelSpeak);
        Run(U + "ClickBuyInApp IITAN_DOUBLE_COIN", U + "ClickInUpgradePanel", "wait 1");
        Assert.True(ui.upgradePanel.activeSelf && !ui.inAppPanel.activeSelf);
        Post(UPDATE_DB_NOW_COIN, VarList.gacha1Coin);
        Run(U + "ClickInAppPanel", "wait 1");
        Assert.True(ui.inAppGoGacha.activeSelf);
        Run(U + "ClickInUpgradePanel", "wait 1", D + "ClickBallElement 18", D + "ClickUpgradeLegendaryInApp", D + "ClickBallElement 5", D + "ClickUpgradeLegendaryInApp");
        // Exactly two unpaid purchases are logged, in order; the legendary click after selecting
        // ball 5 adds none, and the record is left unchanged.
        Assert.Equal(new[] { "IITAN_DOUBLE_COIN", "IITAN_LEGENDARY_BALL_1" },
            Regex.Matches(output.ToString(), @"\[Billing\] purchase (\w+): not paid").Select(m => m.Groups[1].Value));
        Assert.False(Record.isBuyDoubleCoin || Record.ballLevel[18] > 0);
    }

    [Fact]
    public void GachaSlidesThePanelOutThenOpensScene3()
    {
        Relaunch();
        // Without Open's setup, the draw button leaves scene 2 in place.
        Run(U + "ClickGacha", "wait 2");
        Assert.Equal(2, SceneManager.activeSceneIndex);
        Open();
        var deck = Ui.upgradeDeck;
        Run(U + "ClickGacha", "wait 0.6");
        Assert.Equal(2, SceneManager.activeSceneIndex);
        // After 0.6 s the panel has slid more than 100 to the left while scene 2 is still active;
        // scene 3 follows within a second.
        Assert.True(deck.localPosition.x < Ui.upgradeDeckPos.localPosition.x - 100);
        Run("wait 1");
        Assert.Equal(3, SceneManager.activeSceneIndex);
        Open();
        // From the shop, the draw button reaches scene 3 within 0.05 s.
        Run(U + "ClickInAppPanel", "wait 1", U + "ClickGachaInAppPanel", "wait 0.05");
        Assert.Equal(3, SceneManager.activeSceneIndex);
    }
}
