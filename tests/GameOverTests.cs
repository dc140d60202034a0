/*
 * Covers the end of a run: the continue offer, the game-over panel with score, best stage and
 * coins, the reward drawn at game over, interstitial counting, pause, and the boot calls. The host
 * writes ad, game-service and link calls as text lines to output, and Said counts the lines that
 * contain a phrase, so ads are asserted by count. Player posts a post-tutorial player with ball 0
 * alone in the deck, so losing its one shot brings up the continue offer. Seed picks the game-over
 * reward before the offer is closed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameOverTests : HostTest
{
    /// <summary>
    /// Looked up by object name on each use.
    /// </summary>
    static M_InGameUIManager Ui { get { return Get<M_InGameUIManager>("InGameUI"); } }

    static M_GameManager Game { get { return M_GameManager.Instance; } }


    // A player past the tutorial with ball 0 alone in the deck.
    void Player(int best = 4, bool noAds = false, bool doubleCoin = false)
    {
        Start();
        Post(EnumList.EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_NOW_BALL_DECK, new List<int> { 0, -1, -1, -1, -1 });
        Post(EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE, best);
        if (noAds) Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, true);
        if (doubleCoin) Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, true);
        Start();
    }

    /// <summary>
    /// From the title, starts stage 1 and waits for the stage intro to pass.
    /// </summary>
    void Play() { Run("wait 3", "click TitleUI StartGame", "wait 3", "click InGameUI ClickStartGame 0", "wait 6"); }

    void Shoot() { Run("pointer TouchPanel down 600 1000", "pointer TouchPanel drag 600 700", "pointer TouchPanel up 600 700"); }

    void Lose(bool coin = false)
    {
        Shoot();
        // Hitting the Coin gives the run coins before the ball is lost.
        if (coin) Run("hit Ball0(Clone) Coin");
        Run("wait 8");
    }

    // A seed that makes the next draw, the game over's reward, give index.
    static void Seed(int index) { Seed(3, d => d == index); }

    void CloseOffer(int index)
    {
        // The seed is set before closing, since closing the offer is when the reward is drawn.
        Seed(index);
        Run("click InGameUI ClickCloseOneMorePanel", "wait 3");
    }

    /// <summary>
    /// Single expects exactly one active map and fails on none or several.
    /// </summary>
    static string ActiveMap() { return Engine.Objects.Single(g => g.activeInHierarchy && g.GetComponent<O_Map>()).name; }

    /// <summary>
    /// The coins a run to this stage pays: the start amount plus one unit per stage, so stage 2
    /// gives start + 2 units.
    /// </summary>
    static int Coin(int stage) { return VarList.stageStartGainCoin + stage * VarList.stageUnitGainCoin; }

    /// <summary>
    /// Counts lines, so repeated calls each add one.
    /// </summary>
    int Said(string line) { return output.ToString().Split('\n').Count(l => l.Contains(line)); }

    [Fact]
    public void TheContinueReplaysTheStageAndMapWithTheRunsCoinsOnce()
    {
        Player();
        Play();
        Lose(coin: true);
        Assert.True(Ui.oneMorePanel.gameObject.activeSelf);
        string map = ActiveMap();
        // The continue shows one rewarded video, skips the upgrade panel and replays the same map
        // at stage 1.
        Run("click GameFlow ClickOneMore", "wait 5");
        Assert.Equal(1, Said("[Ads] rewarded video shown"));
        Assert.False(Ui.upgradePanel.activeSelf);
        Assert.Equal(map, ActiveMap());
        Assert.Equal("1", Ui.stageText.text);
        Assert.Equal(Coin(1), Ui.nowGainCoin);
        // A second loss goes straight to game over, so the offer comes once. The coins shown are
        // Coin(1) once, not added to the first run's.
        Lose();
        Assert.False(Ui.oneMorePanel.gameObject.activeSelf);
        Assert.True(Ui.gameOverPanel.gameObject.activeSelf);
        Assert.Equal("+" + Coin(1), Ui.gameOverCoinText.text);
    }

    [Fact]
    public void ThePanelShowsTheRunAndPaysTheDoubleRewardOnceAfterTheVideo()
    {
        Player(doubleCoin: true);
        Play();
        Lose(coin: true);
        CloseOffer(2);
        var ui = Ui;
        // The double-coin purchase doubles the run to 2 × Coin(1), and this reward offers twice
        // that again.
        int run = Coin(1) * 2, coins = Record.nowCoin;
        Assert.Equal("1", ui.gameOverScoreValueText.text);
        Assert.Equal("4", ui.gameOverBestText.text);
        Assert.Equal("+" + run, ui.gameOverCoinText.text);
        Assert.True(ui.gameOverDoubleCoinText.activeSelf);
        Assert.True(ui.gameOverRewardCoin3.activeSelf && !ui.gameOverRewardCoin2.activeSelf && !ui.gameOverRewardGacha.activeSelf);
        Assert.Equal((run * 2).ToString(), ui.rewardGetCoinAmount.text);
        // Two quick clicks give two video lines but a single payment. The button is then disabled
        // and nowRewardIndex is -3.
        Run("click InGameUI ClickRewardButton", "click InGameUI ClickRewardButton", "wait 0.5");
        Assert.Equal(2, Said("[Ads] rewarded video shown"));
        Assert.Equal(coins + run * 2, Record.nowCoin);
        Assert.False(ui.rewardButton.interactable);
        Assert.Equal(-3, Game.nowRewardIndex);
    }

    [Fact]
    public void TheSingleRewardPaysTheRunAndTheBestIsTheLastClearedStage()
    {
        Player(best: 0);
        Play();
        Shoot();
        // Stage 1 blocks have 1 hp, so five hits clear it and the loss comes on stage 2.
        for (int i = 0; i < 5; i++) Run("hit Ball0(Clone) Block" + i);
        Run("wait 6");
        Lose(coin: true);
        CloseOffer(1);
        int run = Coin(2), coins = Record.nowCoin;
        Assert.Equal("2", Ui.gameOverScoreValueText.text);
        // The score shows the stage reached (2), while the best is the last cleared stage (1).
        Assert.Equal("1", Ui.gameOverBestText.text);
        Assert.Equal(1, Record.bestStage);
        Assert.False(Ui.gameOverDoubleCoinText.activeSelf);
        Assert.True(Ui.gameOverRewardCoin2.activeSelf);
        Assert.Equal(run.ToString(), Ui.rewardGetCoinAmount.text);
        Run("click InGameUI ClickRewardButton", "wait 0.5");
        Assert.Equal(coins + run, Record.nowCoin);
    }

    [Fact]
    public void TheGachaRewardOpensTheGachaWithTheFreeDraw()
    {
        Player();
        Play();
        Lose();
        CloseOffer(0);
        Assert.True(Ui.gameOverRewardGacha.activeSelf);
        Run("click InGameUI ClickRewardButton", "wait 3");
        // Scene 3 is the gacha screen, opened with the free draw button showing.
        Assert.Equal(3, SceneManager.activeSceneIndex);
        Assert.Equal(1, Get<M_GachaUIManager>("GachaUI").gachaFreeButton.localScale.x, 3);
    }

    [Fact]
    public void WithNoAdsContinueAndRewardComeAtOnceWithoutAds()
    {
        Player(noAds: true);
        Play();
        Lose(coin: true);
        // With no ads the continue needs no video. Seed is then set before the second loss, which
        // goes straight to game over and draws the reward.
        Run("click GameFlow ClickOneMore", "wait 5");
        Assert.False(Ui.upgradePanel.activeSelf);
        Seed(1);
        Lose();
        Assert.True(Ui.gameOverRewardCoin2.activeSelf);
        int coins = Record.nowCoin;
        Run("click InGameUI ClickRewardButton", "wait 0.5");
        Assert.Equal(coins + Coin(1), Record.nowCoin);
        Assert.Equal(0, Said("[Ads] rewarded video shown"));
        Assert.Equal(0, Said("[Ads] interstitial shown"));
    }

    [Fact]
    public void ATutorialGameOverHasNoOfferNorInterstitial()
    {
        Start();
        // A tutorial player puts balls 0 and 1 in the deck and loses both.
        Run("wait 3", "click TitleUI StartGame", "wait 3", "click BallDeck BeginDrag 0", "click BallDeck DropDrag 0",
            "click BallDeck BeginDrag 1", "click BallDeck DropDrag 1", "click InGameUI ClickStartGame 0", "wait 6");
        Lose();
        Lose();
        Assert.False(Ui.oneMorePanel.gameObject.activeSelf);
        Assert.True(Ui.gameOverPanel.gameObject.activeSelf && Ui.tutorialGameOverPanel.gameObject.activeSelf);
        Assert.Equal(0, Said("[Ads] interstitial shown"));
    }

    [Fact]
    public void TheGameOverLeadsToReplayTitleGachaLinksAndCredits()
    {
        Player();
        Play();
        Lose();
        Run("click InGameUI ClickCloseOneMorePanel", "wait 3");
        // Each button writes a game-services line or an OpenURL line, which the loop finds in
        // output.
        Run("click InGameUI ClickLeaderboard", "click InGameUI ClickRate", "click InGameUI ClickMoreGames",
            "click InGameUI ClickFacebook", "click InGameUI ClickYoutube", "click InGameUI ClickPolicy");
        foreach (var line in new[] { "[GameServices] leaderboards shown", "OpenURL market://details?id=com.example.iitan", "OpenURL https://apps.example/store/apps/dev",
            "OpenURL https://social.example/studio/", "OpenURL https://video.example/channel/studio", "OpenURL http://www.studio.example/privacyPolicy" })
            Assert.Contains(line, output.ToString());
        Run("click InGameUI ClickCreditControl true", "wait 0.5");
        Assert.True(Ui.creditPanel.gameObject.activeSelf);
        // After 0.5 s the credit panel's third child has scaled up to 1.
        Assert.Equal(1, Ui.creditPanel.GetChild(2).localScale.x, 3);
        Run("click InGameUI ClickCreditControl false", "wait 0.1");
        Assert.False(Ui.creditPanel.gameObject.activeSelf);

        // Restart returns to the upgrade panel, ClickTitle leads to scene 1 and ClickGachaGameOver
        // leads to scene 3.
        Run("click InGameUI ClickRestart", "wait 3");
        Assert.True(Ui.upgradePanel.activeSelf);
        Run("click InGameUI ClickStartGame 0", "wait 6");
        Lose();
        Run("click InGameUI ClickCloseOneMorePanel", "wait 3", "click InGameUI ClickTitle", "wait 1");
        Assert.Equal(1, SceneManager.activeSceneIndex);
        Play();
        Lose();
        Run("click InGameUI ClickCloseOneMorePanel", "wait 3", "click InGameUI ClickGachaGameOver", "wait 1");
        Assert.Equal(3, SceneManager.activeSceneIndex);
    }

    [Fact]
    public void EachInterstitialCountsAndTheNthOffersNoAds()
    {
        Player(best: 0);
        Play();
        // Interstitials seen earlier in this session.
        Game.noAdsPopUpCount = VarList.noAdsPopUpCount - 2;
        Shoot();
        for (int i = 0; i < 5; i++) Run("hit Ball0(Clone) Block" + i);
        Run("wait 6");
        Assert.Equal(1, Said("[Ads] interstitial shown and closed"));
        Assert.Equal(VarList.noAdsPopUpCount - 1, Game.noAdsPopUpCount);
        Assert.False(Ui.noAdsPopUpPanel.activeSelf);
        Lose();
        Assert.Equal(2, Said("[Ads] interstitial shown and closed"));
        Assert.Equal(0, Game.noAdsPopUpCount);
        Assert.True(Ui.noAdsPopUpPanel.activeSelf);
        Run("click InGameUI ControlNoAdsPanel false");
        Assert.False(Ui.noAdsPopUpPanel.activeSelf);
    }

    [Fact]
    public void PauseFreezesTimeSetsSoundAndKeepsTheExitDialogFrozen()
    {
        Player();
        Play();
        var ui = Ui;
        Run("click InGameUI ClickPauseControl", "wait 0.5");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("4", ui.pauseBestText.text);
        // After 0.5 s the best text, sound, home and play buttons are at full scale, and exactly
        // one of the three button groups shows both children.
        Assert.True(new[] { ui.pauseBestText.transform, ui.pauseSoundText, ui.pauseHomeButton, ui.pausePlayButton }.All(t => t.localScale.x == 1));
        Assert.Single(ui.pause3ButtonList, g => g.GetChild(0).localScale.x == 1 && g.GetChild(1).localScale.x == 1);

        // Reads every public field of the sound manager as an AudioSource, so SetSound must toggle
        // mute on all of them together with Record.isEffectMute.
        var effects = typeof(M_SoundManager).GetFields().Select(f => (AudioSource)f.GetValue(M_SoundManager.Instance)).ToList();
        Run("click InGameUI SetSound");
        Assert.True(effects.All(a => a.mute) && Record.isEffectMute && ui.pauseSoundOffButton.gameObject.activeSelf);
        Run("click InGameUI SetSound");
        Assert.True(effects.All(a => !a.mute) && !Record.isEffectMute && ui.pauseSoundOnButton.gameObject.activeSelf);

        // While paused, the back key opens and then closes the exit dialog, and time stays at 0
        // until ClickPauseControl resumes it.
        Run("key escape");
        Assert.True(ui.gameExitPanel.activeSelf);
        Run("key escape");
        Assert.False(ui.gameExitPanel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Run("click InGameUI ClickPauseControl", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.False(ui.pausePanel.gameObject.activeSelf);
        Run("key escape", "click InGameUI ClickExit true");
        Assert.True(Program.quit);
    }

    [Fact]
    public void TheBootStartsAdsGameServicesBillingAndFacebook()
    {
        // Start alone must produce these boot lines in output.
        Start();
        foreach (var line in new[] { "[Ads] initialized", "[Ads] loaded an interstitial", "[GameServices] connect", "Connected", "[Facebook] app activated" })
            Assert.Contains(line, output.ToString());
    }
}
