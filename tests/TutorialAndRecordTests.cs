/*
 * Covers the first-run tutorial and the saved record carrying over between launches. Helpers turn
 * ball drags into deck slots and touch-panel shots into host commands. The tests walk a new player
 * from the deck through a stage, game over and the tutorial gacha back to the deck. They also
 * check that tutorial steps advance only in order while start, shop and gacha stay shut. Finally,
 * a session's changes must be read back on the next launch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZennoVia.EventManager;

public class TutorialAndRecordTests : HostTest
{
    M_InGameUIManager InGame { get { return Get<M_InGameUIManager>("InGameUI"); } }

    /// <summary>
    /// Waits out the title intro, presses start and waits for the in-game scene.
    /// </summary>
    void ToInGame() { Run("wait 3", "click TitleUI StartGame", "wait 3"); }

    void Drop(int ball, int slot)
    {
        // A full drag: begin on the ball, enter the slot, wait a moment, drop on it, then release
        // the pointer to end the drag.
        Run("click BallDeck BeginDrag " + ball, "click BallDeck PointerEnterDeck " + slot, "wait 0.1", "click BallDeck DropDrag " + slot, "pointer BallDeck up 100 100");
    }

    /// <summary>
    /// A 200-pixel upward drag on the touch panel, from y 800 to 600, fires one shot.
    /// </summary>
    void Shoot() { Run("pointer TouchPanel down 600 800", "pointer TouchPanel drag 600 600", "pointer TouchPanel up 600 600"); }


    [Fact]
    public void ANewPlayerIsLedFromTheDeckThroughOneStageAndTheGachaBackToTheDeck()
    {
        Start();
        ToInGame();
        // During the tutorial the upgrade list does not scroll and the start button effect is off.
        Assert.False(Get<ScrollRect>("upgradeScroll").enabled || InGame.startButtonEffect.enabled);
        Assert.True(InGame.tutorialPanelBefore1.gameObject.activeSelf);
        Drop(0, 0);
        Assert.True(InGame.tutorialPanelBefore2.gameObject.activeSelf);
        Drop(1, 1);
        Assert.True(InGame.handObject.gameObject.activeSelf);

        // A fixed seed makes the stage's random draws repeat, so the same map and balls come up on
        // every run.
        Random.InitState(3);
        Run("click InGameUI ClickStartGame 0", "wait 7");
        Assert.True(Find("Map0(Clone)").activeInHierarchy);
        Assert.True(InGame.tutorialPanel.gameObject.activeSelf);
        Shoot();
        // The first shot dismisses the tutorial panel, and it stays hidden for the rest of the
        // stage.
        Assert.False(InGame.tutorialPanel.gameObject.activeSelf);
        Run("wait 6");
        Assert.True(Find("Ball1(Clone)").activeInHierarchy);
        Assert.False(InGame.tutorialPanel.gameObject.activeSelf);
        Shoot();
        Run("wait 6");
        // The tutorial run ends at game over with no one-more offer and no interstitial ad, and a
        // hand points to the gacha.
        Assert.False(InGame.oneMorePanel.gameObject.activeSelf);
        Assert.True(InGame.gameOverPanel.gameObject.activeSelf && InGame.tutorialGameOverHandObject.activeSelf);
        Assert.DoesNotContain("[Ads] interstitial", output.ToString());

        Run("click InGameUI ClickGachaGameOver", "wait 3");
        var gacha = Get<M_GachaUIManager>("GachaUI");
        Assert.True(gacha.tutorialGachaHandObject.activeSelf);
        Run("click GachaUI ClickGachaInsert1", "wait 5");
        // The tutorial gacha is expected to yield ball 19 at level 1 and mark the tutorial
        // complete.
        Assert.Equal("ball19", gacha.gachaBallImage.sprite.name);
        Assert.Equal(1, Record.ballLevel[19]);
        Assert.True(Record.isCompleTutorial);
        Run("click GachaUI ClickGachaOk");
        Assert.True(gacha.tutorialEndPanel.activeSelf);

        // The next in-game scene is built with its list scrolled away from the start.
        SceneManager.RegisterBuilder(2, () => { Scenes.InGame(); Get<Scrollbar>("upgradeScrollbar").value = 0.6f; });
        // Ending the tutorial must put that scrolled list back at 0 and enable scrolling, and the
        // shop then opens normally.
        Run("click GachaUI TutorialEnd", "wait 3");
        Assert.Equal(2, SceneManager.activeSceneIndex);
        Assert.Equal(0, InGame.upgradeScrollbar.value);
        Assert.True(Get<ScrollRect>("upgradeScroll").enabled);
        Assert.False(InGame.tutorialPanelBefore1.gameObject.activeSelf || InGame.upgradeBallInfoUpgradeTutorial.activeSelf);
        Run("click InGameUI ClickInAppPanel", "wait 1");
        Assert.True(InGame.inAppPanel.activeSelf);
    }

    [Fact]
    public void TutorialStepsCountOnlyInOrderAndStartThenOpensModeZeroWithTheShopAndGachaShut()
    {
        var modes = new List<int>();
        Start();
        ToInGame();
        // Records the mode carried by each start event, showing which start clicks got through.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CLICK_START_GAME, (e, s, p) => modes.Add((int)p));
        // Starting before any ball is placed is ignored.
        Run("click InGameUI ClickStartGame 0", "wait 2");
        // Dropping ball 1 into slot 1 and then slot 0 out of order leaves the first tutorial panel
        // up.
        Drop(1, 1);
        Drop(1, 0);
        Assert.True(InGame.tutorialPanelBefore1.gameObject.activeSelf);
        Drop(0, 0);
        // With only the first step done, start is still ignored, and no start event has been
        // posted.
        Run("click InGameUI ClickStartGame 0", "wait 2");
        Assert.Empty(modes);
        Drop(1, 1);
        // After both steps, the shop and gacha buttons do nothing: the shop panel stays shut and
        // the scene stays at index 2.
        Run("click InGameUI ClickInAppPanel", "click InGameUI ClickGacha", "wait 2");
        Assert.False(InGame.inAppPanel.activeSelf);
        Assert.Equal(2, SceneManager.activeSceneIndex);
        // Start is clicked with mode 1, yet the one posted event carries mode 0.
        Run("click InGameUI ClickStartGame 1", "wait 2");
        Assert.Equal(new[] { 0 }, modes);
    }

    [Fact]
    public void WhatASessionChangesIsThereAtTheNextLaunchAndAnEmptyFolderIsANewPlayer()
    {
        Start();
        // An empty record folder gives a new player with gacha1Coin coins who has not done the
        // tutorial.
        Assert.True(Record.isNewUser && !Record.isCompleTutorial);
        Assert.Equal(VarList.gacha1Coin, Record.nowCoin);
        Run("wait 3", "pointer HiddenTitle down 700 1000", "pointer HiddenTitle up 500 1000", "click TitleUI ClickHiddenCoin");
        ToInGame();
        Drop(0, 0);
        Drop(1, 1);
        // Upgrading ball 0 costs 100 coins and brings it to level 2, as the next launch shows.
        Run("click BallDeck ClickBallElement 0", "click BallDeck ClickUpgradeBall");
        // Toggling sound from the pause menu is later seen as the click sound being muted.
        Run("click InGameUI ClickStartGame 0", "wait 7", "click InGameUI ClickPauseControl", "click InGameUI SetSound", "click InGameUI ClickPauseControl");
        Shoot();
        Run("wait 0.2");
        // Ball 0 hits blocks 0 to 4, and the next title then shows 1 as the best stage.
        for (int i = 0; i < 5; i++) Run("hit Ball0(Clone) Block" + i);
        Run("wait 3");
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, true);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, true);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL);
        // The hidden coin adds to the starting coins and the upgrade takes 100: gacha1Coin +
        // hiddenCoin - 100.
        int coins = VarList.gacha1Coin + VarList.hiddenCoin - 100;
        Assert.Equal(coins, Record.nowCoin);

        // A relaunch on the same folder must read back everything above, with the visit count at
        // 2.
        Start();
        Run("wait 3");
        var title = Get<M_TitleUIManager>("TitleUI");
        Assert.Equal("1", title.bestText.text);
        Assert.Equal(0, title.noAdsButton.localScale.x);
        Assert.Equal(0, title.hiddenBallSpeak.localScale.x);
        Assert.True(M_SoundManager.Instance.click.mute);
        Assert.Equal(2, Record.visitCount);
        Assert.True(Record.isBuyDoubleCoin && Record.isShowNewBall[0] && Record.isShowNewBall[1] && Record.isGotHiddenCoin);
        Run("click TitleUI StartGame", "wait 3");
        Assert.Equal(coins.ToString(), InGame.coinText.text);
        // The deck keeps balls 0 and 1 in the first two slots, with -1 in each empty slot.
        Assert.Equal(new[] { 0, 1, -1, -1, -1 }, Record.nowBallDeck);
        Assert.True(Find("DeckBall0").activeSelf && Find("DeckBall1").activeSelf && !Find("DeckBall2").activeSelf);
        // Ball 0's list element shows level 2 and hides its child at index 1.
        Assert.Equal("lv. 2", Find("BallScroll0").transform.GetChild(2).GetComponent<Text>().text);
        Assert.False(Find("BallScroll0").transform.GetChild(1).gameObject.activeSelf);
        Assert.True(Get<ScrollRect>("upgradeScroll").enabled);
        Assert.False(InGame.tutorialPanelBefore1.gameObject.activeSelf);
    }
}
