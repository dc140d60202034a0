/*
 * Plays stages through the HostTest helpers to check what special balls and special-map objects do
 * to blocks, balls, coins and the camera. Play writes the record with event posts between two
 * Start calls and then clicks into a stage, and PlaySpecialMap uses it and then clears stages 1 to
 * 3. Shoot pulls on the touch panel, "hit" commands script collisions and "wait" moves time on.
 * Before a hit decided by chance, Seed gets the chance's range and a predicate on the wanted draw,
 * so one test checks both outcomes.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using E = ZennoVia.EnumList.EVENT_TYPE;

public class BallAndMapObjectTests : HostTest
{
    const string Ball0 = "Ball0(Clone)", Hit0 = "hit Ball0(Clone) ";


    // A player past the tutorial, deck at this level, starts (at a waypoint if bestStage >= 10).
    void Play(int[] deck, int bestStage = 0, int level = 1, bool doubleCoin = false)
    {
        Start();
        Post(E.UPDATE_DB_COMPLATE_TUTORIAL);
        Post(E.UPDATE_DB_BEST_STAGE, bestStage);
        Post(E.UPDATE_DB_IS_BUY_DOUBLE_COIN, doubleCoin);
        // The loop ends only because each post raises the ball one level; for level 3, ball 0,
        // which a new player owns at level 1, takes two posts.
        foreach (int ball in deck) while (Record.ballLevel[ball] < level) Post(E.UPDATE_DB_BALL_LEVEL, ball);
        // Pads the deck to five slots with -1, so {0, 2} is saved as {0, 2, -1, -1, -1}.
        Post(E.UPDATE_DB_NOW_BALL_DECK, deck.Concat(Enumerable.Repeat(-1, 5 - deck.Length)).ToList());
        Start();
        Run("wait 3", "click TitleUI StartGame", "wait 2", "click InGameUI " + (bestStage >= 10 ? "ClickWayPointStart" : "ClickStartGame 0"), "wait 5");
    }

    // Clears stages 1-3; the seed makes stage 4 draw special map `kind`.
    void PlaySpecialMap(int kind, bool doubleCoin = false)
    {
        Play(new[] { 0, 2 }, 0, 3, doubleCoin);
        for (int stage = 1; stage <= 3; stage++)
        {
            Shoot();
            foreach (var block in Object.FindObjectsOfType<O_Block>()) Run(Hit0 + block.name);
            // The range is the number of special maps, and the predicate wants the draw that
            // equals kind.
            Seed(Get<O_GameFlow>("GameFlow").specialMapList.Length, d => d == kind);
            Run("wait 5");
        }
    }

    /// <summary>
    /// Presses at (600, 1000) and lets go at (600 - dx, 1000 - dy): the default pull ends at (600,
    /// 800), and Shoot(0, 600) pulls three times as far for a hard hit.
    /// </summary>
    void Shoot(int dx = 0, int dy = 200)
    {
        string to = (600 - dx) + " " + (1000 - dy);
        Run("pointer TouchPanel down 600 1000", "pointer TouchPanel drag " + to, "pointer TouchPanel up " + to, "wait 0.1");
    }

    static int Hp(string block) => Get<O_Block>(block).hp;
    static int Turns => Get<O_GameFlow>("GameFlow").ballCount;
    static int Active(string name) => Engine.Objects.Count(o => o.name == name && o.activeInHierarchy);

    [Fact]
    public void TheMoneyBallPaysOnAFastHitAtItsChance()
    {
        Play(new[] { 18 });
        Shoot();
        // A draw other than 0 must pay nothing, leaving the starting gacha1Coin; a draw of 0 pays
        // moneyBallAmount and shows one coin particle.
        Seed(VarList.coinBallAffectProb, d => d != 0);
        Run("hit Ball18(Clone) Block0");
        Assert.Equal(VarList.gacha1Coin, Record.nowCoin);
        Seed(VarList.coinBallAffectProb, d => d == 0);
        Run("hit Ball18(Clone) Block1");
        Assert.Equal(VarList.gacha1Coin + VarList.moneyBallAmount, Record.nowCoin);
        Assert.Equal(1, Active("GetCoinParticle(Clone)"));
    }

    [Fact]
    public void TheCopyBallSpawnsAHalfDamageChildAtItsChance()
    {
        // Best stage 12 starts at a waypoint with 11-hp blocks, and ball 23 at level 3 deals 9,
        // leaving 2; its copy deals half of that, 4, leaving 7.
        Play(new[] { 23 }, 12, 3);
        Shoot();
        Seed(VarList.copyBallAffectProb, d => d != 0);
        Run("hit Ball23(Clone) Block0");
        Assert.Equal(11 - 9, Hp("Block0"));
        Assert.Equal(0, Active("CopyBall(Clone)"));
        Seed(VarList.copyBallAffectProb, d => d == 0);
        Run("hit Ball23(Clone) Block1", "hit CopyBall(Clone) Block2");
        Assert.Equal(11 - 4, Hp("Block2"));
    }

    [Fact]
    public void TheSplashBallMakesASplashThatDealsItsDamage()
    {
        Play(new[] { 19 }, 12, 2);
        Shoot();
        // The ball's own hit does no damage; its splash deals 6 at level 2 and is gone a second
        // later.
        Run("hit Ball19(Clone) Block0", "wait 0.1");
        Assert.Equal(11, Hp("Block0"));
        Run("hit Splash(Clone) Block1");
        Assert.Equal(11 - 6, Hp("Block1"));
        Run("wait 1");
        Assert.Equal(0, Active("Splash(Clone)"));
    }

    [Fact]
    public void TheGhostBallDamagesTriggerBlocksAndIsReflectedAtItsSpeed()
    {
        Play(new[] { 20 }, 12, 3);
        Shoot(-100);
        var ball = Get<Rigidbody2D>("Ball20(Clone)");
        Vector2 velocity = ball.velocity;
        Assert.True(Get<Collider2D>("Block0").isTrigger);
        Run("hit Ball20(Clone) Block0");
        Assert.Equal(11 - 9, Hp("Block0"));
        Assert.Equal(velocity, ball.velocity);
        Run("hit Ball20(Clone) RangeForGhostRIGHT");
        Assert.Equal(new Vector2(-velocity.x, velocity.y), ball.velocity);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheReviveBallComesBackOnceWhenItWasTheTurnsLastBall(bool onTheLine)
    {
        Play(new[] { 22, 0 });
        Shoot();
        // Both paths end 3.6 s after the shot, with ball 22 back in play and the turn still open;
        // three seconds later the turn closes with Ball0 up.
        Run(onTheLine ? new[] { "wait 0.5", "hit Ball22(Clone) GameOverLine", "wait 3.1" } : new[] { "wait 3.6" });
        Assert.True(Find("Ball22(Clone)").activeSelf && M_GameManager.Instance.isShot && Turns == 2);
        Run("wait 3");
        Assert.True(Turns == 1 && Find(Ball0).activeSelf);
    }

    [Fact]
    public void ChangCountSplitsTheBallIntoAFanAndTheTurnWaitsForAll()
    {
        PlaySpecialMap(0);
        Shoot();
        Run(Hit0 + "ChangCountCollider", "wait 1.1");
        Assert.Equal(1, Active(Ball0));
        Run("wait 0.15");
        var split = Object.FindObjectsOfType<O_Ball>().Select(b => b.GetComponent<Rigidbody2D>().velocity.x).OrderBy(x => x);
        // 15 * 0.70711 is 15 times cos 45°, about 10.607, so the fan's x velocities are -10.607, 0
        // and 10.607, compared to within 0.001.
        float side = 15 * 0.70711f;
        Assert.Equal(new[] { -side, 0, side }, split, (a, b) => Mathf.Abs(a - b) < 0.001f);
        Run("wait 1.3");
        // After 1.3 s more only one Ball0 is left, yet the turn is still open; it closes within
        // three more seconds, with Ball2, the deck's second ball, next.
        Assert.True(Active(Ball0) == 1 && M_GameManager.Instance.isShot && Turns == 2);
        Run("wait 3");
        Assert.True(Turns == 1 && Find("Ball2(Clone)").activeSelf);
    }

    [Fact]
    public void ChangAngleHoldsTheBallAtItsArrowAndFiresItAlongIt()
    {
        PlaySpecialMap(1);
        Shoot();
        var ball = Get<Rigidbody2D>(Ball0);
        Run(Hit0 + "ChangAngle", "wait 0.6");
        Assert.Equal(Find("Arrow").transform.position, ball.transform.position);
        Assert.Equal(Vector2.zero, ball.velocity);
        Run("wait 0.15");
        Assert.Equal(0, ball.velocity.x);
        // 0.15 s after being held still, the ball moves straight along y at between 1000/60 - 3 ≈
        // 13.67 and 1000/60 ≈ 16.67.
        Assert.InRange(ball.velocity.y, 1000 / 60f - 3, 1000 / 60f);
    }

    [Fact]
    public void InAndOutMovesTheBallToTheOtherPortalKeepingItsVelocity()
    {
        PlaySpecialMap(2);
        Shoot(100);
        var ball = Get<Rigidbody2D>(Ball0);
        Vector2 velocity = ball.velocity;
        Run(Hit0 + "InAndOut0", "wait 0.2");
        Assert.Equal(Find("InAndOut1").transform.position, ball.transform.position);
        Assert.Equal(velocity, ball.velocity);
    }

    [Fact]
    public void TheSpringStopsTheBallCompressesAndFiresItsEffector()
    {
        PlaySpecialMap(3);
        Shoot();
        Run(Hit0 + "Spring");
        Assert.Equal(Vector2.zero, Get<Rigidbody2D>(Ball0).velocity);
        // The hit stops the ball at once; the spring then squeezes to 0.1 in y by 1.2 s, turns its
        // effector on by 1.45 s and off again by 1.65 s.
        Run("wait 1.2");
        Assert.Equal(0.1f, Find("SpringImage").transform.localScale.y, 3);
        Run("wait 0.25");
        Assert.True(Get<AreaEffector2D>("Spring").enabled);
        Run("wait 0.2");
        Assert.False(Get<AreaEffector2D>("Spring").enabled);
    }

    [Fact]
    public void BlockShotPushesTheBallAwayAndBlockPumpScalesItsVelocity()
    {
        PlaySpecialMap(4);
        Shoot();
        var ball = Get<Rigidbody2D>(Ball0);
        Vector2 velocity = ball.velocity;
        Run(Hit0 + "BlockShot");
        Vector2 away = (ball.transform.position - Find("BlockShot").transform.position).normalized;
        // The push is 500 * 1.2 / 60 = 10 along the line from BlockShot's centre to the ball,
        // added to the old velocity.
        Assert.True((velocity + away * 500 * 1.2f / 60 - ball.velocity).magnitude < 0.001f);

        PlaySpecialMap(5);
        Shoot();
        ball = Get<Rigidbody2D>(Ball0);
        velocity = ball.velocity;
        Run(Hit0 + "BlockPump");
        Assert.Equal(velocity * 1.2f, ball.velocity);
    }

    [Fact]
    public void BounceObjectTakesItsBouncinessFromTheLoadedBall()
    {
        PlaySpecialMap(6);
        var material = Get<Collider2D>("BounceObject").sharedMaterial;
        // The same shared material is read twice: objectBounce1 times ballBounce1ToMap before the
        // shot, and times ballBounce3ToMap three seconds after it.
        Assert.Equal(VarList.objectBounce1 * VarList.ballBounce1ToMap, material.bounciness);
        Shoot();
        Run("wait 3");
        Assert.Equal(VarList.objectBounce1 * VarList.ballBounce3ToMap, material.bounciness);
    }

    [Fact]
    public void BarMovesLineMoveCapsuleRotatesPunchScaleEffectPunches()
    {
        PlaySpecialMap(7);
        var bar = Find("Bar").transform;
        var xs = Enumerable.Range(0, 120).Select(_ => { Engine.Frame(); return bar.localPosition.x; }).ToArray();
        Assert.Equal(0, xs.Min(), 1);
        Assert.Equal(2, xs.Max(), 1);

        PlaySpecialMap(8);
        var line = Find("LineMoveCapsule").transform;
        float angle = line.eulerAngles.z;
        Run("wait 0.5");
        // Adding 360 keeps a wrapped angle positive: a turn from 350 to 35 gives (35 - 350 + 360)
        // % 360 = 45.
        Assert.Equal(45, (line.eulerAngles.z - angle + 360) % 360, 1);

        PlaySpecialMap(9);
        var punch = Find("PunchScaleEffect").transform;
        Shoot();
        Run(Hit0 + "PunchScaleEffect", "wait 0.1");
        Assert.True(punch.localScale.x > 1.05f);
        Run("wait 0.2");
        Assert.Equal(Vector3.one, punch.localScale);
    }

    [Fact]
    public void TheCoinBlockPaysEveryHitTwiceWithDoubleCoin()
    {
        PlaySpecialMap(10, true);
        int coins = Record.nowCoin;
        Shoot();
        Run(Hit0 + "CoinBlock", Hit0 + "CoinBlock");
        Assert.Equal(coins + 4 * VarList.moneyBlockAmount, Record.nowCoin);
    }

    [Fact]
    public void TheCoinPaysItsStageAmountOnceDoubledWithDoubleCoin()
    {
        foreach (bool doubleCoin in new[] { false, true })
        {
            Play(new[] { 0 }, doubleCoin: doubleCoin);
            int coins = Record.nowCoin;
            Shoot();
            Run(Hit0 + "Coin");
            Assert.Equal(coins + (doubleCoin ? 2 : 1) * (VarList.stageStartGainCoin + VarList.stageUnitGainCoin), Record.nowCoin);
            Assert.False(Get<Collider2D>("Coin").enabled);
        }
    }

    [Fact]
    public void OnlyAHardHitShakesTheCamera()
    {
        Play(new[] { 0 });
        var camera = Find("Main Camera").transform;
        Vector3 rest = camera.position;
        Shoot(0, 600);
        // Shoot(0, 600) makes the first hit hard enough to shake the camera, which is back at rest
        // by 0.35 s; the later Block1 hit must not move it.
        Run(Hit0 + "Block0", "wait 0.05");
        Assert.NotEqual(rest, camera.position);
        Run("wait 0.3");
        Assert.Equal(rest, camera.position);
        Run(Hit0 + "Block1", "wait 0.05");
        Assert.Equal(rest, camera.position);
    }

    [Fact]
    public void HardHitsBeyondTheParticlePoolShowWhatThePoolHolds()
    {
        Play(new[] { 0 });
        Shoot(0, 600);
        // Eleven hard hits on CameraRange1 go one past the ten particles the pool shows; they must
        // log no exception and all be put away within a second.
        for (int i = 0; i < 11; i++) Run(Hit0 + "CameraRange1");
        Assert.Equal(10, Active("BallParticle(Clone)"));
        Run("wait 1");
        Assert.DoesNotContain("Exception", output.ToString());
        Assert.Equal(0, Active("BallParticle(Clone)"));
    }
}
