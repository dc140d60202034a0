/*
 * Drives the gacha screen through the host's scripted commands, such as waits, clicks, pointer
 * drags and hits. Player builds a post-tutorial player by posting database events to a running
 * game. It then calls Start again and walks from the title to the deck screen, and Open continues
 * into the gacha. The tests snapshot Record's ball levels before a draw and compare them after it.
 * They also check the pay and animation steps, the reveal panel, ten-draw sequences, draw weights
 * predicted from a fixed random seed, the free draw earned at game over, the tutorial draw, and
 * leaving the screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GachaTests : HostTest
{
    /// <summary>
    /// Looks up the manager by object name on every use, so after the screen is closed and reopened
    /// it reads the instance present at that moment.
    /// </summary>
    M_GachaUIManager Gacha { get { return Get<M_GachaUIManager>("GachaUI"); } }


    /// <summary>A player past the tutorial (deck: balls 0, 1) with these coins and balls, on the deck screen.</summary>
    void Player(int coins, params int[] balls)
    {
        // The posts below need a running game to receive them. The second Start then begins from
        // the posted values.
        Start();
        Run("wait 0.1");
        Post(EnumList.EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL);
        // The deck has five slots, and -1 marks an empty slot.
        Post(EnumList.EVENT_TYPE.UPDATE_DB_NOW_BALL_DECK, new List<int> { 0, 1, -1, -1, -1 });
        Post(EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN, coins);
        // Each listed ball gets one level post, so a listed ball counts as owned (level above 0)
        // under the draw rule in Predict.
        foreach (int ball in balls) Post(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, ball);
        Start();
        Run("wait 3", "click TitleUI StartGame", "wait 3");
    }

    void Open(int coins, params int[] balls)
    {
        Player(coins, balls);
        Run("click InGameUI ClickGacha", "wait 3");
    }

    /// <summary>Plays the deck's two balls into the game-over line.</summary>
    void LoseTheStage()
    {
        // Each ball is aimed with a drag, then hit straight into the GameOverLine, so the loss
        // does not depend on where the ball flies.
        Run("click InGameUI ClickStartGame 0", "wait 5");
        foreach (var ball in new[] { "Ball0(Clone)", "Ball1(Clone)" })
            Run("pointer TouchPanel down 621 800", "pointer TouchPanel drag 621 500", "pointer TouchPanel up 621 500", "wait 0.5", "hit " + ball + " GameOverLine", "wait 2");
    }

    static Dictionary<int, int> Gained(int[] before)
    {
        // Maps each ball index to how many levels it rose since the snapshot and leaves out
        // unchanged balls. For example, levels {0,2} becoming {1,2} give {0:1}.
        return before.Select((level, i) => i).Where(i => Record.ballLevel[i] != before[i]).ToDictionary(i => i, i => Record.ballLevel[i] - before[i]);
    }

    [Fact]
    public void OpeningSlidesInShowsTheCoinsThePricesAndWhichDrawsTheCoinsCover()
    {
        // As the assertions expect, this many coins cover one draw but not ten.
        Open(VarList.gacha1Coin + 1);
        var ui = Gacha;
        foreach (var (part, place) in new[] { (ui.backButton, ui.backButtonPos), (ui.drawPanel, ui.drawPanelPos), (ui.gachaBox, ui.gachaBoxPos) })
            Assert.Equal(place.position.x, part.position.x, 3);
        Assert.Equal(1, ui.gachaButton10.localScale.x, 3);
        Assert.Equal((VarList.gacha1Coin + 1).ToString(), ui.coinText.text);
        Assert.Equal(VarList.gacha1Coin.ToString(), ui.gacha1CoinAmount.text);
        Assert.Equal(VarList.gacha10Coin.ToString(), ui.gacha10CoinAmount.text);
        Assert.True(ui.gacha1Button.interactable && ui.Gacha1ButtonX1Text.color.a == 1);
        Assert.False(ui.gacha10Button.interactable);
        Assert.Equal(0.3f, ui.Gacha10ButtonX10Text.color.a, 3);
        // Clicking the dimmed 10-draw button spends nothing. The top text starts changing colour
        // within 0.2 s instead.
        Run("click gacha10Button ClickGachaInsert10");
        Assert.Equal(VarList.gacha1Coin + 1, Record.nowCoin);
        Color first = ui.topText[0].color;
        Run("wait 0.2");
        Assert.NotEqual(first, ui.topText[0].color);
    }

    [Fact]
    public void OneDrawPaysDropsACapsuleAndRevealsTheBall()
    {
        // After paying one draw, gacha10Coin - 1 coins remain, one short of ten, so the 10-draw
        // button turns off.
        Open(VarList.gacha10Coin + VarList.gacha1Coin - 1);
        var ui = Gacha;
        var before = (int[])Record.ballLevel.Clone();
        int kicks = M_SoundManager.Instance.kick.playCount;
        Run("click gacha1Button ClickGachaInsert1");
        Assert.Equal(VarList.gacha10Coin - 1, Record.nowCoin);
        Assert.False(ui.gacha10Button.interactable);
        Assert.True(Find("InsertCoin(Clone)").activeSelf);
        // The ball's level rises at the moment of paying, before any animation runs.
        var gained = Gained(before);
        Assert.Equal(1, gained.Single().Value);
        BallInfo ball = Record.ballInfo[gained.Single().Key];

        // The box is moving after 1.2 s, and the kick sound has played once by 1.8 s.
        Run("wait 1.2");
        Assert.NotEqual(ui.gachaBoxPos.position, ui.gachaBox.position);
        Run("wait 0.6");
        Assert.Equal(kicks + 1, M_SoundManager.Instance.kick.playCount);
        // The capsule prefab is chosen by grade: 1 is Legendary, 2 is Unique and 3 is Normal, and
        // index 0 is unused.
        var capsule = Find(new[] { "", "Legendary", "Unique", "Normal" }[ball.grade] + "Capsule(Clone)");
        Assert.True(capsule.activeSelf);
        Run("hit " + capsule.name + " CapsuleRemove");
        Assert.False(capsule.activeSelf);

        Run("wait 1.2");
        Assert.True(ui.gainCanvas.activeSelf);
        Assert.Equal(ui.ballSprite[ball.index], ui.gachaBallImage.sprite);
        // The background colours are indexed by 3 - grade, so grade 3 uses entry 0 and grade 1
        // uses entry 2.
        Assert.Equal(ui.gainBackColor[3 - ball.grade], ui.backColorImage.color);
        Assert.True(new[] { null, ui.legendaryText1, ui.uniqueText1, ui.normalText1 }[ball.grade].activeSelf);
        Assert.Equal("LV " + Record.ballLevel[ball.index], ui.nowLevelLabelText.text);
        // NEW shows only when this draw brought the ball to level 1.
        Assert.Equal(Record.ballLevel[ball.index] == 1, ui.newLabel.activeSelf);
        Run("click GachaUI ClickGachaOk");
        Assert.False(ui.gainCanvas.activeSelf);
    }

    [Fact]
    public void TenDrawsAreRevealedOneByOneWithTheirLevelsCountingUp()
    {
        Open(VarList.gacha10Coin);
        var ui = Gacha;
        var before = (int[])Record.ballLevel.Clone();
        // With seed 1, a ball unowned before the draw comes up more than once, which the check
        // after the loop relies on.
        Random.InitState(1);
        Run("click gacha10Button ClickGachaInsert10", "wait 6");
        Assert.Equal(0, Record.nowCoin);
        var shown = new int[before.Length];
        for (int i = 0; i < 10; i++)
        {
            if (i > 0) Run("click GachaUI ClickGachaOk");
            // Identifies the revealed ball by finding its sprite in ballSprite.
            int ball = System.Array.IndexOf(ui.ballSprite, ui.gachaBallImage.sprite);
            shown[ball]++;
            // shown counts each ball's reveals so far, so a level-0 ball drawn twice shows LV 1
            // and then LV 2.
            Assert.Equal("LV " + (before[ball] + shown[ball]), ui.nowLevelLabelText.text);
            // Only the first reveal of a new ball shows NEW. Later ones show the level label
            // instead.
            Assert.Equal(before[ball] + shown[ball] == 1, ui.newLabel.activeSelf && !ui.levelLabel.activeSelf);
            // Each revealed ball also fills the next slot of gainBallList, in draw order.
            Assert.True(ui.gainBallList[i].gameObject.activeSelf);
            Assert.Equal(ui.gachaBallImage.sprite, ui.gainBallList[i].sprite);
        }
        Assert.Equal(Record.ballLevel, before.Select((level, i) => level + shown[i]));
        Assert.Contains(shown.Select((n, ball) => n > 1 && before[ball] == 0), twiceNew => twiceNew);
        Run("click GachaUI ClickGachaOk");
        Assert.False(ui.gainCanvas.activeSelf);
    }

    /// <summary>The draws the rule gives for this seed.</summary>
    static List<int> Predict(int seed)
    {
        // Replays the draw rule on a copy of the levels to predict ten draws, then reseeds so the
        // game's own draws consume the same random sequence.
        var level = (int[])Record.ballLevel.Clone();
        var drawn = new List<int>();
        Random.InitState(seed);
        for (int i = 0; i < 10; i++)
        {
            // The legendary weight gains one for each of balls 18–23 still at level 0 in the copy,
            // so drawing one lowers the weight for the rest of the ten.
            int legendary = VarList.gachaLegendaryProb + Enumerable.Range(18, 6).Count(b => level[b] == 0);
            int roll = Random.Range(0, VarList.gachaNormalProb + VarList.gachaUniqueProb + legendary);
            // The roll falls into bands: below the normal weight gives grade 3, the next band
            // gives grade 2, and the rest gives grade 1. If the weights were 60, 30 and 10, a roll
            // of 75 would give grade 2.
            int grade = roll < VarList.gachaNormalProb ? 3 : roll < VarList.gachaNormalProb + VarList.gachaUniqueProb ? 2 : 1;
            // Balls 10 and 11 are filtered on Record's levels, not the running copy, so drawing
            // one within the ten does not make them eligible.
            var balls = Record.ballInfo.Where(b => b.grade == grade && (b.index < 10 || b.index > 11 || Record.ballLevel[b.index] > 0)).ToList();
            // The second random call picks uniformly within the grade. Two calls per draw, in this
            // order, must match the game for the prediction to hold.
            int ball = balls[Random.Range(0, balls.Count)].index;
            level[ball]++;
            drawn.Add(ball);
        }
        Random.InitState(seed);
        return drawn;
    }

    [Theory]
    [InlineData(new int[0])]
    [InlineData(new[] { 10, 11, 18, 19, 20, 21, 22, 23 })]
    public void DrawsFollowTheWeightsTheUnownedLegendaryBonusAndLeaveOutUnowned10And11(int[] owned)
    {
        // The empty case leaves 10, 11 and all legendaries unowned. The other case owns them,
        // which removes the legendary bonus. The coins pay for three ten-draws.
        Open(3 * VarList.gacha10Coin, owned);
        var all = new List<int>();
        foreach (int seed in new[] { 3, 5, 10 })
        {
            var before = (int[])Record.ballLevel.Clone();
            var expected = Predict(seed);
            Run("click GachaUI ClickGachaInsert10");
            // Compares the predicted count per ball with the levels actually gained.
            Assert.Equal(expected.GroupBy(b => b).ToDictionary(g => g.Key, g => g.Count()), Gained(before));
            all.AddRange(expected);
            // Waits out the reveal before the next ten-draw.
            Run("wait 5");
        }
        Assert.Contains(all, b => b >= 18);
        // 10 or 11 appear among the 30 draws exactly when they are owned.
        Assert.Equal(owned.Length > 0, all.Contains(10) || all.Contains(11));
    }

    [Fact]
    public void TheFreeDrawEarnedAtGameOverCostsNothingAndIsUsedOnce()
    {
        // With no coins, only the free draw can work.
        Player(0);
        LoseTheStage();
        // With seed 3, the reward drawn when the offer closes is the gacha reward, as the next
        // assertion expects.
        Random.InitState(3);
        Run("click InGameUI ClickCloseOneMorePanel", "wait 3");
        Assert.True(Find("gameOverRewardGacha").activeSelf);
        Run("click InGameUI ClickRewardButton", "wait 3");
        var ui = Gacha;
        // The free button stands in place of the single-draw button (scale 1 and 0).
        Assert.Equal(1, ui.gachaFreeButton.localScale.x, 3);
        Assert.Equal(0, ui.gachaButton1.localScale.x);

        var before = (int[])Record.ballLevel.Clone();
        // The free draw adds one level and leaves the coins at 0. Afterwards the free button is
        // gone and the single-draw button is back.
        Run("click GachaUI ClickGachaFree", "wait 2.5");
        Assert.Equal(1, Gained(before).Single().Value);
        Assert.Equal(0, Record.nowCoin);
        Assert.False(ui.gachaFreeButton.gameObject.activeSelf);
        Assert.Equal(1, ui.gachaButton1.localScale.x);

        // Reopening from the deck screen shows the paid button, so the free draw is used only
        // once.
        Run("click GachaUI ClickGachaOk", "click GachaUI ClickHome", "wait 3", "click InGameUI ClickGacha", "wait 3");
        Assert.Equal(1, Gacha.gachaButton1.localScale.x, 3);
        Assert.Equal(0, Gacha.gachaFreeButton.localScale.x);
    }

    [Fact]
    public void TheTutorialDrawGivesBall19AndEndsTheTutorial()
    {
        Start();
        Run("wait 3", "click TitleUI StartGame", "wait 4");
        // A fresh player drags balls 0 and 1 into the deck before the tutorial stage.
        Run("click BallDeck BeginDrag 0", "click BallDeck DropDrag 0", "click BallDeck BeginDrag 1", "click BallDeck DropDrag 1", "wait 1");
        LoseTheStage();
        Run("wait 1", "click InGameUI ClickGachaGameOver", "wait 3");
        var ui = Gacha;
        Assert.True(ui.tutorialGachaHandObject.activeSelf);

        // The tutorial draw gives ball 19 and marks the tutorial complete as soon as it is paid.
        Run("click GachaUI ClickGachaInsert1");
        Assert.False(ui.tutorialGachaPanel.gameObject.activeSelf || ui.tutorialGachaHandObject.activeSelf);
        Assert.Equal(1, Record.ballLevel[19]);
        Assert.True(Record.isCompleTutorial);
        Assert.True(M_GameManager.Instance.isHolyDragTutorial);
        Run("wait 3");
        Assert.Equal(ui.ballSprite[19], ui.gachaBallImage.sprite);
        Assert.True(ui.legendaryText1.activeSelf && ui.newLabel.activeSelf);

        Run("click GachaUI ClickGachaOk");
        Assert.True(ui.tutorialEndPanel.activeSelf);
        Run("click GachaUI TutorialEnd");
        // The end button becomes non-interactable, and 0.2 s later scene 2 is active.
        Assert.False(ui.tutorialEndValue.interactable);
        Run("wait 0.2");
        Assert.Equal(2, SceneManager.activeSceneIndex);
    }

    [Fact]
    public void HomeSlidesOutToTheDeckScreenAndTheBackKeyAsksBeforeQuitting()
    {
        Open(0);
        var ui = Gacha;
        // The back key opens the exit dialog and sets the time scale to 0. Answering false closes
        // it and restores 1.
        Run("key escape");
        Assert.True(ui.gameExitPanel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Run("click GachaUI ClickExit false");
        Assert.False(ui.gameExitPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);

        Run("click GachaUI ClickHome", "wait 0.85");
        foreach (var part in new[] { ui.backButton, ui.coinPanel, ui.drawPanel, ui.gachaBox, ui.ballPool.transform })
            Assert.True(System.Math.Abs(part.position.x) > 8, part.name);
        Assert.Equal(0, ui.gachaButton1.localScale.x);
        Run("wait 0.2");
        Assert.Equal(2, SceneManager.activeSceneIndex);

        // Reopening and answering true sets Program.quit.
        Run("wait 2", "click InGameUI ClickGacha", "wait 3", "click GachaUI ClickExit true");
        Assert.True(Program.quit);
    }
}
