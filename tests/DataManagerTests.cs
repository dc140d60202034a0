/*
 * Checks the saved record that a launch builds: a new player's start values, each update event
 * surviving a reload, the buy and mute side effects, and clear and reset. Boot resets the engine
 * and points PlayerPrefs at the test's folder. In the stub that drops the values held in memory
 * and reads the saved file back, so every check after a Boot sees only what reached disk.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZennoVia.EventManager;

public class DataManagerTests : HostTest
{
    /// <summary>Builds scene 0 alone on the saved folder, as a fresh launch loads it.</summary>
    void Boot()
    {
        Engine.Reset();
        PlayerPrefs.Folder = folder;
        Scenes.Boot();
        Engine.Frame();
    }


    [Fact]
    public void ANewPlayerOwnsTwoBallsAnEmptyDeckAndOneDraw()
    {
        Boot();
        Assert.True(Record.isNewUser);
        // 24 balls, with only balls 0 and 1 owned, both at level 1.
        Assert.Equal(new[] { 1, 1 }.Concat(Enumerable.Repeat(0, 22)), Record.ballLevel);
        Assert.Equal(Enumerable.Repeat(-1, VarList.ballDeckMaxCount), Record.nowBallDeck);
        Assert.Equal(VarList.gacha1Coin, Record.nowCoin);
        Assert.False(Record.isCompleTutorial || Record.isBuyNoAds || Record.isGotHiddenCoin || Record.isShowNewBall.Any(b => b));
        Assert.Equal(0, Record.bestStage + Record.visitCount);
        Assert.Equal(new[] { 3, 2, 1 }, new[] { 0, 10, 18 }.Select(i => Record.ballInfo[i].grade));
    }

    [Fact]
    public void EachUpdateEventChangesTheRecordAndAFreshLoadGivesItBack()
    {
        Boot();
        Post(EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN, 1234);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE, 17);
        // Two visit posts give 2, and the one level post takes ball 5 from 0 to 1.
        Post(EnumList.EVENT_TYPE.UPDATE_DB_VISIT_COUNT);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_VISIT_COUNT);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, 5);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_SHOW_NEW_BALL, 5);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_GOT_HIDDEN_COIN);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_COMPLATE_5_BALL_DECK);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, true);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, true);
        Post(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, true);
        var deck = new List<int> { 3, -1, 5, -1, -1 };
        Post(EnumList.EVENT_TYPE.UPDATE_DB_NOW_BALL_DECK, deck);
        // Changing the posted list afterwards must not reach the saved deck: the reload still
        // gives all five entries.
        deck.RemoveAll(i => i == -1);

        Boot();
        Assert.Equal((1234, 17, 2, 1), (Record.nowCoin, Record.bestStage, Record.visitCount, Record.ballLevel[5]));
        Assert.True(Record.isShowNewBall[5] && Record.isCompleTutorial && Record.isGotHiddenCoin && Record.isComplate5BallDeck);
        Assert.True(Record.isBuyNoAds && Record.isBuyDoubleCoin && Record.isEffectMute);
        Assert.Equal(new[] { 3, -1, 5, -1, -1 }, Record.nowBallDeck);
        Assert.Equal(24, Record.ballInfo.Length);
    }

    [Fact]
    public void BuyFlagsAnnounceTheBuyAndEffectsMuteReachesTheSounds()
    {
        Boot();
        var heard = new List<EnumList.EVENT_TYPE>();
        // Collects every event type it hears, so the order of the two announcements is checked
        // too.
        OnEventHandler hear = (e, s, p) => heard.Add(e);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BUY_NO_ADS, hear);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BUY_DOUBLE_COIN, hear);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, true);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, true);
        Assert.Equal(new[] { EnumList.EVENT_TYPE.BUY_NO_ADS, EnumList.EVENT_TYPE.BUY_DOUBLE_COIN }, heard);

        Post(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, true);
        // Muting is checked both ways on two of the sound sources, click and bossAppear.
        Assert.True(M_SoundManager.Instance.click.mute && M_SoundManager.Instance.bossAppear.mute);
        Post(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, false);
        Assert.False(M_SoundManager.Instance.click.mute || M_SoundManager.Instance.bossAppear.mute);
    }

    [Fact]
    public void ClearAndInitGiveANewPlayer()
    {
        Boot();
        Post(EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN, 99);
        M_DataManager.Instance.DataClear();
        // DataClear followed by a fresh Boot gives back the starting gacha1Coin.
        Boot();
        Assert.Equal(VarList.gacha1Coin, Record.nowCoin);
        Post(EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE, 12);
        // With best stage 12, stage 12 counts as cleared and 13 does not.
        Assert.True(M_DataManager.Instance.IsStageClearOnce(12));
        Assert.False(M_DataManager.Instance.IsStageClearOnce(13));
        // InitData resets bestStage without a reload.
        M_DataManager.Instance.InitData();
        Assert.Equal(0, Record.bestStage);
    }
}
