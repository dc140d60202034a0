/*
 * Exercises the title scene through the host: where the intro leaves its buttons, the best-stage
 * text and offer buttons, visit counting and the rating prompt, and the stored effects mute. It
 * also covers the start transition, the swipe-revealed hidden title with its one-time coin, the
 * back-key exit dialog, outbound links and services, the falling background ball and the test
 * buttons. Record state for a later launch is set by posting the game's update events, and a
 * relaunch then reads it back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests : HostTest
{
    /// <summary>
    /// Looked up on each access, so after a relaunch it gives the new title's UI rather than the
    /// previous one.
    /// </summary>
    M_TitleUIManager Title { get { return Get<M_TitleUIManager>("TitleUI"); } }

    /// <summary>A launch that shows the title and lets its intro finish.</summary>
    void Launch()
    {
        Start();
        // Three seconds lets the intro finish, so the buttons sit at their target positions.
        Run("wait 3");
    }


    [Fact]
    public void IntroEndsWithTheButtonsInPlaceTheBestStageAndTheOffers()
    {
        Launch();
        var ui = Title;
        // Each animated element must end at its matching position marker, to three decimal places.
        Assert.Equal(ui.startButtonPos.localPosition.y, ui.startButton.localPosition.y, 3);
        Assert.Equal(ui.rankingButtonPos.localPosition.y, ui.rankingButton.localPosition.y, 3);
        Assert.Equal(ui.rateButtonPos.localPosition.y, ui.rateButton.localPosition.y, 3);
        Assert.Equal(ui.bestSubPos.localPosition.x, ui.bestSub.localPosition.x, 3);
        Assert.Equal("0", ui.bestText.text);
        Assert.Equal(1, ui.noAdsButton.localScale.x, 3);
        // The hidden ball's speech bubble keeps pulsing, so its scale differs a quarter second
        // later.
        float pulse = ui.hiddenBallSpeak.localScale.x;
        Run("wait 0.25");
        Assert.NotEqual(pulse, ui.hiddenBallSpeak.localScale.x);
        Assert.Equal(1, M_SoundManager.Instance.intro.playCount);
        Assert.Contains("[Percent] cross promotion", output.ToString());

        // These posts write the record. The relaunch must then show best stage 12, hide the no-ads
        // offer and the bubble, and skip the cross promotion.
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, true);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_GOT_HIDDEN_COIN);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE, 12);
        // Cleared so the cross-promotion check sees only the second launch.
        output.GetStringBuilder().Clear();
        Launch();
        Assert.Equal("12", Title.bestText.text);
        Assert.Equal(0, Title.noAdsButton.localScale.x);
        Assert.Equal(0, Title.hiddenBallSpeak.localScale.x);
        Assert.DoesNotContain("[Percent] cross promotion", output.ToString());
    }

    [Fact]
    public void EachStartCountsAVisitAndOnlyTheFifthAsksForARating()
    {
        // Six starts share one folder: the visit count goes from 1 to 6, and the rating panel is
        // open only on the fifth.
        for (int visit = 1; visit <= 6; visit++)
        {
            Start();
            Run("wait 0.1");
            Assert.Equal(visit, Record.visitCount);
            Assert.Equal(visit == 5, Title.rateUsPanel.activeSelf);
        }
    }

    [Fact]
    public void TheStoredEffectsMuteIsAppliedOnTheTitle()
    {
        Launch();
        // Effects start unmuted; once the mute flag is stored, the relaunched title applies it to
        // the click and game-over sounds.
        Assert.False(M_SoundManager.Instance.click.mute);
        Post(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, true);
        Launch();
        Assert.True(M_SoundManager.Instance.click.mute && M_SoundManager.Instance.gameOver.mute);
    }

    [Fact]
    public void StartSlidesTheButtonsOutAndOpensTheInGameScene()
    {
        Launch();
        var ui = Title;
        float firstY = ui.startButton.localPosition.y;
        // After 0.8 seconds the scene is still the title while the buttons slide and the
        // background ball sits at scale zero. A further 0.1 second brings in the in-game scene.
        Run("click TitleUI StartGame", "wait 0.8");
        Assert.Equal(1, SceneManager.activeSceneIndex);
        Assert.NotEqual(firstY, ui.startButton.localPosition.y);
        Assert.Equal(0, Find("TitleBackBall").transform.localScale.x);
        Run("wait 0.1");
        Assert.Equal(2, SceneManager.activeSceneIndex);
    }

    [Fact]
    public void OnlyALeftSwipeOfMoreThanAHundredPixelsShowsTheHiddenTitle()
    {
        Launch();
        // A 200-pixel right swipe fails, and so does a left swipe of exactly 100 pixels; 700 to
        // 599 is a 101-pixel left swipe and succeeds.
        Run("pointer HiddenTitle down 700 1000", "pointer HiddenTitle up 900 1000");
        Run("pointer HiddenTitle down 700 1000", "pointer HiddenTitle up 600 1000");
        Assert.False(Title.coinButton.gameObject.activeSelf);
        Run("pointer HiddenTitle down 700 1000", "pointer HiddenTitle up 599 1000", "wait 0.3");
        Assert.True(Title.coinButton.gameObject.activeSelf);
        // While the coin is unclaimed, revealing the hidden title hides the more-games button and
        // the normal title.
        Assert.False(Title.hiddenMoreGamesButton.gameObject.activeSelf);
        Assert.False(Title.title.gameObject.activeSelf);
    }

    [Fact]
    public void TheHiddenCoinPaysOnceAndIsNotOfferedAgain()
    {
        Launch();
        // A 200-pixel left swipe reveals the coin, which is clicked at once.
        Run("pointer HiddenTitle down 700 1000", "pointer HiddenTitle up 500 1000", "click TitleUI ClickHiddenCoin");
        // A new record starts with gacha1Coin coins, so the total is that plus hiddenCoin.
        Assert.Equal(VarList.gacha1Coin + VarList.hiddenCoin, Record.nowCoin);
        Assert.True(Record.isGotHiddenCoin);
        Assert.False(Title.coinButton.gameObject.activeSelf);
        Assert.True(Title.gotCoinButton.gameObject.activeSelf);

        // After a relaunch the coin stays hidden, the more-games buttons show instead, and the
        // coin total is unchanged.
        Launch();
        Run("pointer HiddenTitle down 700 1000", "pointer HiddenTitle up 500 1000");
        Assert.False(Title.coinButton.gameObject.activeSelf);
        Assert.True(Title.hiddenMoreGamesButton.gameObject.activeSelf && Title.hiddenMoreGamesButtonSub.gameObject.activeSelf);
        Assert.Equal(VarList.gacha1Coin + VarList.hiddenCoin, Record.nowCoin);
    }

    [Fact]
    public void TheBackKeyOpensAndClosesTheExitDialogAndExitQuits()
    {
        Launch();
        // Escape toggles the exit dialog, and time is paused while it is open.
        Run("key escape");
        Assert.True(Title.gameExitPanel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Run("key escape");
        Assert.False(Title.gameExitPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        // Declining closes the dialog and restores time scale 1; confirming sets the host's quit
        // flag.
        Run("key escape", "click TitleUI ClickExit false");
        Assert.False(Title.gameExitPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Run("click TitleUI ClickExit true");
        Assert.True(Program.quit);
    }

    [Fact]
    public void LinksAndServicesAreReachedAndBillingGrantsNothing()
    {
        Launch();
        // Each link and service click should print its line. An unpaid no-ads buy from the title
        // grants nothing and leaves the offer button at full scale.
        Run("click TitleUI ClickRate", "click TitleUI ClickMoreGames", "click TitleUI ClickHiddenLink", "click TitleUI ClickLeaderboard");
        Run("click TitleUI ClickBuyInApp IITAN_NO_ADS");
        string said = output.ToString();
        Assert.Contains("OpenURL market://details?id=com.example.iitan", said);
        Assert.Contains("OpenURL https://apps.example/store/apps/dev", said);
        Assert.Contains("OpenURL https://video.example/channel/studio", said);
        Assert.Contains("[GameServices] leaderboards shown", said);
        Assert.Contains("[Billing] purchase IITAN_NO_ADS: not paid", said);
        Assert.False(Record.isBuyNoAds);
        Assert.Equal(1, Title.noAdsButton.localScale.x, 3);
    }

    [Fact]
    public void BackgroundBallsFallRespawnAtTheTopAndStopOnceRemoved()
    {
        // There is no intro wait here; the ball is watched frame by frame from its starting
        // height.
        Start();
        var ball = Find("TitleBackBall").transform;
        float top = ball.position.y, deadLine = ball.GetComponent<O_TitleBackBall>().deadLine.position.y;
        float before = top;
        // Runs up to twelve seconds of frames at 60 per second. It stops once the previous frame
        // had the ball less than one unit above its dead line and it now sits back at its start
        // height, meaning it respawned.
        for (int frame = 0; frame < 60 * 12 && !(before < deadLine + 1 && ball.position.y == top); frame++)
        {
            before = ball.position.y;
            Engine.Frame();
        }
        Assert.True(before < deadLine + 1 && ball.position.y == top);

        // Once removed, the ball falls past its dead line without respawning and ends at scale
        // zero.
        Post(EnumList.EVENT_TYPE.REMOVE_TITLE_BACK_BALL);
        Run("wait 6");
        Assert.True(ball.position.y < deadLine);
        Assert.Equal(0, ball.localScale.x);
    }

    [Fact]
    public void TheTestButtonsAddCoinsAndResetTheRecord()
    {
        Launch();
        // The money button adds 99999 to the starting coins. Reset clears the record, so the next
        // launch is a new player on visit 1.
        Run("click TitleUI Money");
        Assert.Equal(VarList.gacha1Coin + 99999, Record.nowCoin);
        Run("click TitleUI Reset");
        Launch();
        Assert.Equal(VarList.gacha1Coin, Record.nowCoin);
        Assert.Equal(1, Record.visitCount);
    }
}
