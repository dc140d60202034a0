/*
 * Plays stages with the host's pointer and hit commands. A shot is a drag on the touch panel, and
 * "hit" or Program.Hit reports a collision without relying on physics. Enter posts a post-tutorial
 * player with a padded deck, a best stage and ball level-ups, then opens the deck screen, and Play
 * presses a start button and waits for the stage. Map, Blocks, Ball and HpText find the current
 * stage's objects by name among Engine.Objects. The tests check launch speeds, damage, block hp
 * and map kinds per stage, turn ending, the return button, coins and waypoint starts.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : HostTest
{

    /// <summary>A player past the tutorial with this deck, best stage and level-ups, on the deck screen.</summary>
    void Enter(int[] deck, int best = 0, params int[] levelUps)
    {
        Start();
        Post(EnumList.EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL);
        // Pads the deck to five slots, so {0} becomes {0,-1,-1,-1,-1}.
        Post(EnumList.EVENT_TYPE.UPDATE_DB_NOW_BALL_DECK, deck.Concat(Enumerable.Repeat(-1, 5 - deck.Length)).ToList());
        Post(EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE, best);
        foreach (int ball in levelUps) Post(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, ball);
        Start();
        Run("wait 0.5", "click TitleUI StartGame", "wait 2");
    }

    void Play(string startButton) { Run("click InGameUI " + startButton, "wait 5"); }

    /// <summary>
    /// Of the active clones carrying O_Map, the last one listed is taken as the current map.
    /// </summary>
    static O_Map Map { get { return Engine.Objects.Where(g => g.activeInHierarchy && g.name.EndsWith("(Clone)")).Select(g => g.GetComponent<O_Map>()).Last(m => m != null); } }

    static O_Block[] Blocks { get { return Map.GetComponentsInChildren<O_Block>(); } }

    static GameObject Ball(int index) { return Find("Ball" + index + "(Clone)"); }

    static (string, Color) HpText(O_Block block)
    {
        // A block's hp text is the last HpText clone at the block's exact position.
        var text = Engine.Objects.Last(g => g.name == "HpText(Clone)" && g.transform.position == block.transform.position).GetComponent<Text>();
        return (text.text, text.color);
    }

    void Shoot(int toX = 600, int toY = 700)
    {
        // The default shot drags straight down from (600,1000) to (600,700).
        Run("pointer TouchPanel down 600 1000", "pointer TouchPanel drag " + toX + " " + toY, "pointer TouchPanel up " + toX + " " + toY);
    }

    void BreakAll(GameObject ball)
    {
        // Hits each block until it goes inactive, so this works whatever hp the stage gives.
        foreach (var block in Blocks)
            while (block.gameObject.activeSelf) Program.Hit(ball, block.gameObject);
    }

    [Fact]
    public void StartLinesUpTheDeckBuildsStageOneAndReadiesTheFirstBall()
    {
        // The gaps in the posted deck are dropped, giving {0,1}.
        Enter(new[] { 0, -1, 1, -1, -1 });
        Run("click InGameUI ClickStartGame 0", "wait 3");
        Assert.Equal(new[] { 0, 1 }, Get<O_BallDeck>("BallDeck").nowBallDeck);
        Assert.True(Find("beforeStagePanel").activeSelf);
        Assert.Equal("STAGE 1", Get<Text>("beforeStageStageText").text);
        // Stage 1 pays the start amount plus one unit.
        Assert.Equal("= " + (VarList.stageStartGainCoin + VarList.stageUnitGainCoin), Get<Text>("beforeStageCoinText").text);
        Run("wait 2");
        Assert.Equal(new[] { "TopBall0(Clone)", "TopBall1(Clone)" }, Get<O_TopBallList>("TopBallList").ballList.Select(b => b.gameObject.name));
        Assert.Matches(@"^Map[0-3]\(Clone\)$", Map.gameObject.name);
        // Every stage 1 block has 1 hp and text "1" in the stage-1 colour.
        Assert.All(Blocks, b => Assert.Equal((1, ("1", VarList.GetBlockColor(1, 1))), (b.hp, HpText(b))));
        Assert.Equal(new Vector2(-5.06f, 9), Get<EdgeCollider2D>("CameraRange1").points[0]);
        // The ball waits at y = -6 and the panel is ready to shoot.
        Assert.Equal(-6, Ball(0).transform.position.y, 3);
        Assert.True(Get<O_TouchPanel>("TouchPanel").isShotReady);
    }

    [Fact]
    public void WaypointStartBeginsAfterTheLastWholeTenCleared()
    {
        // With best 12, the waypoint start is stage 11.
        Enter(new[] { 0 }, 12);
        Assert.Equal("11 stage", Get<Text>("wayPointStageText").text);
        Play("ClickWayPointStart");
        Assert.Equal(11, M_GameManager.Instance.nowStage);
        Assert.Equal("STAGE 11", Get<Text>("beforeStageStageText").text);
        // On stage 11 each block's hp equals the stage number.
        Assert.All(Blocks, b => Assert.Equal(11, b.hp));
    }

    [Fact]
    public void DragsCancelOrLaunchAndGhostAndRelayBallsFlyTheirWay()
    {
        Enter(new[] { 0, 20, 21 }, 0, 20, 21);
        Play("ClickStartGame 0");
        var body = Ball(0).GetComponent<Rigidbody2D>();
        // This 40-pixel drag launches nothing, so the velocity stays zero.
        Shoot(600, 960);
        Run("wait 0.2");
        Assert.Equal(Vector2.zero, body.velocity);
        Shoot(480, 840);
        Run("wait 0.1");
        // The drag is 200 px long (120 left, 160 down), so power sits a third of the way from min
        // to max, and the x share is 120/200 = 0.6, launched opposite the drag.
        Assert.Equal(Mathf.Lerp(VarList.strokePowerMin, VarList.strokePowerMax, 1 / 3f) * 0.6f / 60, body.velocity.x, 2);
        Assert.Equal(VarList.gravityScale, body.gravityScale);

        Run("wait 4");
        body = Ball(20).GetComponent<Rigidbody2D>();
        // The ghost ball's nearly flat drag launches along touchAngleMax at strokePowerGhost,
        // whatever the drag length, and every block becomes a trigger.
        Shoot(300, 990);
        Run("wait 0.1");
        Vector2 aim = Quaternion.Euler(0, 0, VarList.touchAngleMax) * Vector3.right;
        Assert.Equal(aim.x * VarList.strokePowerGhost / 60, body.velocity.x, 3);
        Assert.Equal(aim.y * VarList.strokePowerGhost / 60, body.velocity.y, 3);
        Assert.All(Blocks, b => Assert.True(b.GetComponent<Collider2D>().isTrigger));

        Run("hit Ball20(Clone) GameOverLine", "wait 2");
        Shoot();
        Run("wait 0.1");
        // A relay shot makes three active copies. The loop expects one more of them to be climbing
        // at each 0.2 s step.
        var relays = Engine.Objects.Where(g => g.name == "Ball21(Clone)" && g.activeSelf).Select(g => g.GetComponent<Rigidbody2D>()).ToArray();
        Assert.Equal(3, relays.Length);
        foreach (int moving in new[] { 1, 2, 3 })
        {
            Assert.Equal(moving, relays.Count(r => r.velocity.y > 0));
            Run("wait 0.2");
        }
    }

    [Fact]
    public void HitsDealTheBallsDamageAndBreakingTheLastBlockClearsTheStage()
    {
        // Ball 0 with two level-ups takes a stage-11 block from 11 to 8 hp, so it deals 3 damage.
        Enter(new[] { 0 }, 12, 0, 0);
        Play("ClickWayPointStart");
        Shoot();
        Run("hit Ball0(Clone) Block0");
        var (ball, block, map) = (Ball(0), Blocks[0], Map);
        Assert.Equal((8, ("8", VarList.GetBlockColor(8, 11))), (block.hp, HpText(block)));
        BreakAll(ball);
        Assert.Contains(Engine.Objects, g => g.name == "BlockBreakParticle(Clone)" && g.activeSelf && g.transform.position == block.transform.position);
        Assert.False(ball.activeSelf);
        Assert.Contains(Engine.Objects, g => g.name == "ClearParticle(Clone)" && g.activeSelf);
        // Clearing stage 11 submits a score of 12.
        Assert.Contains("[GameServices] score 12 submitted to leaderboard_stage", output.ToString());
        Run("wait 2.5");
        Assert.Contains("[Ads] interstitial shown", output.ToString());
        // The next map sits 18 units above the old one, the camera sits at its pivot, and its
        // blocks have 12 hp.
        Assert.Equal(map.transform.position.y + 18, Map.transform.position.y, 3);
        Assert.Equal(Map.cameraPivot.position.y, Camera.main.transform.position.y, 3);
        Assert.All(Blocks, b => Assert.Equal(12, b.hp));
    }

    [Fact]
    public void ALostBallEndsTheTurnTheNextDeckBallComesAndTheLastEndsTheGame()
    {
        Enter(new[] { 0, 1 });
        Play("ClickStartGame 0");
        Shoot();
        Run("wait 3");
        Assert.False(Ball(0).activeSelf);
        Assert.True(Find("ballInfoPanel").activeSelf);
        // After a miss, ball 1 is readied at y = -6 and its top-list icon has slid off to the
        // left.
        Assert.True(Find("TopBall1(Clone)").transform.position.x < -600);
        Assert.Equal(-6, Ball(1).transform.position.y, 3);
        Assert.True(Get<O_TouchPanel>("TouchPanel").isShotReady);
        Shoot();
        // Losing the last deck ball brings the continue offer and submits score 1, and an
        // interstitial follows within a second.
        Run("wait 0.2", "hit Ball1(Clone) GameOverLine");
        Assert.True(Find("oneMorePanel").activeSelf);
        Assert.Contains("[GameServices] score 1 submitted to leaderboard_stage", output.ToString());
        Run("wait 1");
        Assert.Contains("[Ads] interstitial shown", output.ToString());
    }

    [Fact]
    public void TheReturnButtonCountsDownAndRecallsTheBalls()
    {
        Enter(new[] { 20, 0 }, 0, 20);
        Play("ClickStartGame 0");
        Shoot();
        Run("wait 3.2");
        var timer = Get<Text>("returnTimerText");
        Assert.Equal(1, Find("returnButton").transform.localScale.x, 3);
        Assert.Equal(("30", Color.white), (timer.text, timer.color));
        while (timer.text != "6") Engine.Frame();
        Assert.Equal(Color.white, timer.color);
        while (timer.text != "5") Engine.Frame();
        Assert.Equal(Color.red, timer.color);
        int clicks = M_SoundManager.Instance.click.playCount;
        // The click plays the click sound once and marks ball 20 as returning. 4 s later it is
        // gone, the button is hidden and one ball is left.
        Run("click InGameUI ClickReturnButton", "wait 1");
        Assert.Equal(clicks + 1, M_SoundManager.Instance.click.playCount);
        Assert.True(Ball(20).GetComponent<O_Ball>().isReturn);
        Run("wait 4");
        Assert.False(Ball(20).activeSelf);
        Assert.False(Find("returnButton").activeSelf);
        Assert.Equal(1, Get<O_GameFlow>("GameFlow").ballCount);
    }

    [Fact]
    public void CoinsGainedInPlayCountUpAndAreSaved()
    {
        Enter(new[] { 0 }, 12);
        Play("ClickWayPointStart");
        var coins = Get<Text>("coinText");
        Assert.Equal("3000", coins.text);
        Shoot();
        Run("hit Ball0(Clone) Coin", "wait 0.02");
        // The 55 coins count up over about a second, so shortly after the hit the text is strictly
        // between 3000 and 3055.
        Assert.InRange(int.Parse(coins.text), 3001, 3054);
        Run("wait 1");
        Assert.Equal("3055", coins.text);
        // After a new Start, Record still holds 3055, so the coins were saved.
        Start();
        Assert.Equal(3055, Record.nowCoin);
    }

    [Fact]
    public void BlockHpAndTheMapFollowTheStage()
    {
        Start();
        // A tutorial player, who builds the deck from balls 0 and 1.
        Run("wait 0.5", "click TitleUI StartGame", "wait 2", "click BallDeck BeginDrag 0", "click BallDeck DropDrag 0");
        Run("click BallDeck BeginDrag 1", "click BallDeck DropDrag 1");
        Play("ClickStartGame 0");
        Assert.Equal("Map0(Clone)", Map.gameObject.name);
        Shoot();
        BreakAll(Ball(0));
        Run("wait 2");
        Assert.Equal(2, M_GameManager.Instance.nowStage);
        // Stage 56 stands for a long run: stage 57 is past the run's cap of special stages, and
        // any special map may be drawn there.
        var flow = Get<O_GameFlow>("GameFlow");
        // nowStage is private, so reflection sets it to 56.
        typeof(O_GameFlow).GetField("nowStage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(flow, 56);
        Run("wait 3");
        Shoot();
        BreakAll(Ball(0));
        int draw = 0;
        // draw keeps each index the predicate sees, and only indexes at or past bossMapList.Length
        // are accepted. The map shown must be specialMapList at that index.
        Seed(flow.specialMapList.Length, d => (draw = d) >= flow.bossMapList.Length);
        Run("wait 5");
        Assert.Equal(flow.specialMapList[draw].name + "(Clone)", Map.gameObject.name);
        Enter(new[] { 0 }, 12);
        // With no ads, the ten clears below show no interstitial, as the final assertion checks.
        Post(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, true);
        Play("ClickWayPointStart");
        for (int stage = 11; stage <= 20; stage++)
        {
            // A stage ending in 0 is a boss map, one ending in 4 or 7 is a special map, and the
            // rest are Map2 or Map3. So 14 and 17 are special and 20 is boss.
            string kind = stage % 10 == 0 ? "BossMap" : stage % 10 == 4 || stage % 10 == 7 ? "SpecialMap" : "Map[23]";
            Assert.Matches("^" + kind, Map.gameObject.name);
            // On stage 20, boss blocks have 20 × 50 = 1000 hp and the others 20 × 5 = 100. Every
            // other stage gives hp equal to the stage.
            Assert.All(Blocks, b => Assert.Equal(stage % 10 == 0 ? stage * (b.isBoss ? 50 : 5) : stage, b.hp));
            if (stage == 20) break;
            Shoot();
            BreakAll(Ball(0));
            Run("wait 5");
        }
        Assert.Equal(2, M_SoundManager.Instance.bossAppear.playCount);
        Assert.DoesNotContain("[Ads] interstitial shown", output.ToString());
    }

    [Fact]
    public void AStageClearsOnceAndOnlyWhenAllItsBlocksAreBroken()
    {
        Enter(new[] { 0 });
        Play("ClickStartGame 0");
        Shoot();
        BreakAll(Ball(0));
        Run("wait 5");
        Assert.Equal(2, M_GameManager.Instance.nowStage);
        // The stage-1 clear is submitted once, as exactly one leaderboard line shows.
        Assert.Single(output.ToString().Split('\n'), l => l.Contains("submitted to leaderboard_stage"));
        Shoot();
        // Breaking one block leaves four and does not clear stage 2.
        Run("hit Ball0(Clone) Block0", "hit Ball0(Clone) Block0", "wait 2");
        Assert.Equal(2, M_GameManager.Instance.nowStage);
        Assert.Equal(4, Blocks.Length);
    }

    [Fact]
    public void TheTurnEndsOnlyWhenItsLastBallDies()
    {
        Enter(new[] { 21, 0 }, 0, 21);
        Play("ClickStartGame 0");
        Shoot();
        Run("wait 0.6");
        var flow = Get<O_GameFlow>("GameFlow");
        // The deck holds 21 and 0. The count stays 2 while relay copies remain and drops to 1 only
        // when the third copy is lost.
        foreach (int left in new[] { 2, 2, 1 })
        {
            Run("hit Ball21(Clone) GameOverLine");
            Assert.Equal(left, flow.ballCount);
        }
    }
}
