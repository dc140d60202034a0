/*
 * Builds the play scene. A camera carries child points for the view edges, the ball start and the
 * game-over line. The upgrade panel holds the deck, the ball scroll and the start buttons, and
 * there is a next-ball row and a touch panel. O_GameFlow gets one ball pool per ball index plus
 * plain, boss and special map prefabs. The local functions CameraPoint, Pool, Ball, Map and Block
 * share the captured camera and Prefabs holder, and every template is created under Prefabs. Where
 * Fill is used, that component's hand-set fields come before it and its Field lookups after it;
 * the scene is activated last.
 */
using System;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using UnityEngine.UI;
using ZennoVia.EnumList;

public static partial class Scenes
{
    /// <summary>Scene 2: the deck and upgrade panel with the shop, then the stages.</summary>
    public static void InGame()
    {
        var scene = Root("InGame");
        // Every template below, the map prefabs included, is parented under this holder rather
        // than the scene root.
        var prefabs = Make("Prefabs", scene.transform).Off().transform;

        // Unity's Camera.main finds the camera by its MainCamera tag. With orthographicSize 9 the
        // view spans 9 units above and below its centre, matching the y of 9 and -9 used by the
        // range points and map pivots.
        var cam = Make<Camera>("Main Camera", scene.transform, typeof(O_MainCamera));
        cam.tag = "MainCamera";
        cam.orthographicSize = 9;
        // Points that follow the camera, on the plane z = 0 (the camera sits at z = -10).
        Transform CameraPoint(string name, float x, float y)
        {
            var point = Make(name, cam.transform).transform;
            point.localPosition = new Vector3(x, y, 10);
            return point;
        }
        // The two corners span x -5.06 to 5.06 and y -9 to 9, the same values the map pivots use.
        var rangeTopLeft = CameraPoint("RangeTopLeft", -5.06f, 9);
        var rangeBottomRight = CameraPoint("RangeBottomRight", 5.06f, -9);
        // Four range objects, with dir 1 to 4, all share this one pair of corner points.
        for (int i = 1; i <= 4; i++)
        {
            var range = Make<O_CameraRange>("CameraRange" + i, scene.transform, typeof(EdgeCollider2D));
            range.dir = i;
            range.cameraRangeTopLeft = rangeTopLeft;
            range.cameraRangeBottomRight = rangeBottomRight;
        }
        // The ghost ball (no gravity, blocks turned to triggers) is reflected by these three sides of the view.
        foreach (GHOST_TYPE side in Enum.GetValues(typeof(GHOST_TYPE)))
        {
            // Traced per side: LEFT gives (-5.06, 0), RIGHT gives (5.06, 0) and TOP gives (0, 9).
            // Any other GHOST_TYPE value would get (0, 0).
            var range = CameraPoint("RangeForGhost" + side, side == GHOST_TYPE.LEFT ? -5.06f : side == GHOST_TYPE.RIGHT ? 5.06f : 0, side == GHOST_TYPE.TOP ? 9 : 0).gameObject;
            // dirType stores the enum as its underlying int.
            range.AddComponent<O_RangeForGhost>().dirType = (int)side;
            range.AddComponent<Collider2D>().isTrigger = true;
        }
        // Measured against the bottom edge of the view at y -9: ballFirstPos is at -6,
        // GameOverLine at -9.5 and ballBeforePos at -10.5. The last two therefore lie below the
        // visible area.
        var ballFirstPos = CameraPoint("ballFirstPos", 0, -6);
        var ballBeforePos = CameraPoint("ballBeforePos", 0, -10.5f);
        var gameOverLine = CameraPoint("GameOverLine", 0, -9.5f).gameObject;
        gameOverLine.AddComponent<O_GameOverLine>();
        gameOverLine.AddComponent<Collider2D>().isTrigger = true;
        // ShotHead is a child of the scene, not the camera, so it does not move with the view.
        var shotHead = Make("ShotHead", scene.transform).transform;

        // The upgrade panel: the deck, the ball scroll (one element per ball) and the two start buttons.
        var ui = Make<M_InGameUIManager>("InGameUI", scene.transform, typeof(RectTransform));
        var upgrade = Make("upgradePanel", ui.transform, typeof(RectTransform));
        ui.upgradePanel = upgrade;
        var deck = Make<O_BallDeck>("BallDeck", upgrade.transform, typeof(RectTransform));
        ui.upgradeDeck = deck.transform;
        // The scroll is kept twice on the manager, once as its Transform and once as the
        // ScrollRect script.
        var scroll = Make<ScrollRect>("upgradeScroll", upgrade.transform, typeof(RectTransform));
        ui.upgradeScroll = scroll.transform;
        ui.upgradeScrollScript = scroll;
        // This array holds one sprite per ball index, named Ball0, Ball1 and so on. The scroll
        // elements and the next-ball row both take their images from it.
        deck.ballSpriteList = Enumerable.Range(0, VarList.allBallCount).Select(i => new Sprite("Ball" + i)).ToArray();
        deck.ballImageElement = new Image[VarList.allBallCount];
        for (int i = 0; i < VarList.allBallCount; i++)
        {
            var element = Make<O_BallScrollElement>("BallScroll" + i, scroll.transform, typeof(RectTransform));
            // Elements fall into four columns 300 apart starting at x -450, with rows 200 apart
            // going down. Ball 5 lands in column 1, row 1, at (-150, -200).
            element.gameObject.At(-450 + i % 4 * 300, -i / 4 * 200);
            element.ballIndex = i;
            element.ballDeck = deck;
            // Inside each element the child order is BallImage, NewText, LvText, GetMark,
            // EquipMark. The lookups after the loop depend on BallImage being child 0.
            Make<Image>("BallImage", element.transform, typeof(RectTransform)).sprite = deck.ballSpriteList[i];
            Make("NewText", element.transform, typeof(RectTransform));
            Make<Text>("LvText", element.transform, typeof(RectTransform));
            Make("GetMark", element.transform, typeof(RectTransform)).Off();
            deck.ballImageElement[i] = Make<Image>("EquipMark", element.transform, typeof(RectTransform));
        }
        // The scroll's only children are the elements, made in index order. So child 10 is
        // BallScroll10, its child 0 is that element's BallImage, and child 11 gives ball 11 the
        // same way. Any child added to the scroll before the loop would shift these picks.
        deck.facebookBallImage = scroll.transform.GetChild(10).GetChild(0).GetComponent<Image>();
        deck.youtubeBallImage = scroll.transform.GetChild(11).GetChild(0).GetComponent<Image>();
        deck.deckArea = new Transform[VarList.ballDeckMaxCount];
        deck.ballImage = new Image[VarList.ballDeckMaxCount];
        for (int i = 0; i < VarList.ballDeckMaxCount; i++)
        {
            // Slots step 200 from x -400: slot 0 sits at -400, slot 2 at 0 and slot 4 at 400.
            deck.deckArea[i] = Make("DeckSlot" + i, deck.transform, typeof(RectTransform)).At(-400 + i * 200, 0).transform;
            deck.ballImage[i] = Make<Image>("DeckBall" + i, deck.deckArea[i], typeof(RectTransform));
        }
        deck.upgradeBallInfoUpgradeButton = Make("upgradeBallInfoUpgradeButton", deck.transform, typeof(RectTransform), typeof(Button));
        deck.upgradeBallInfoGetButton = Make("upgradeBallInfoGetButton", deck.transform, typeof(RectTransform), typeof(O_GainBallButton));
        // Both start buttons get firstScale 1 and isOnce true, and each sits under the upgrade
        // panel with a Button on the same object.
        O_ClickEffect StartButton(string name)
        {
            var button = Make<O_ClickEffect>(name, upgrade.transform, typeof(RectTransform), typeof(Button));
            button.firstScale = 1;
            button.isOnce = true;
            return button;
        }
        // The chained assignment gives startButton and startButtonEffect the same component.
        // upgradeStartButton is its Transform and the deck receives its Button.
        ui.startButton = ui.startButtonEffect = StartButton("StartButton");
        ui.upgradeStartButton = ui.startButton.transform;
        deck.startButton = ui.startButton.GetComponent<Button>();
        ui.wayPointStartButton = StartButton("WayPointStartButton");
        ui.upgradeWayPointStartButton = ui.wayPointStartButton.transform;
        deck.wayPointStartButton = ui.wayPointStartButton.GetComponent<Button>();

        ui.pausePanel = Make<Image>("pausePanel", ui.transform, typeof(RectTransform));
        ui.gameOverPanel = Make<Image>("gameOverPanel", ui.transform, typeof(RectTransform));
        // Each panel gets three groups, and each group holds two buttons at x -150 and 150 (j of 0
        // and 1) and y -700.
        Transform[] Groups(string name, Transform parent) => Enumerable.Range(0, 3).Select(i =>
        {
            var group = Make(name + i, parent, typeof(RectTransform)).transform;
            for (int j = 0; j < 2; j++) Make("Button" + j, group, typeof(RectTransform)).At(-150 + j * 300, -700, 0);
            return group;
        }).ToArray();
        ui.pause3ButtonList = Groups("pause3Button", ui.pausePanel.transform);
        ui.gameOver3ButtonList = Groups("gameOver3Button", ui.gameOverPanel.transform);
        var credit = Make<Image>("creditPanel", ui.transform, typeof(RectTransform));
        // The three credit lines sit at y 200, 0 and -200.
        for (int i = 0; i < 3; i++) Make<Text>("CreditLine" + i, credit.transform, typeof(RectTransform)).gameObject.At(0, 200 - i * 200, 0);
        ui.creditPanel = credit.transform;
        // The pool holds sixty HpText copies, cloned from a template under Prefabs.
        ui.hpTextPool = Pool("hpTextPool", scene.transform, Make("HpText", prefabs, typeof(RectTransform), typeof(Text)), 60);
        // Fill(ui) comes after the fields set by hand above, and every Field(ui, ...) call below
        // follows it.
        Fill(ui);
        // Each pair names a parent and its children, separated by single spaces. Order matters for
        // nesting: inAppGoGacha joins inAppPanel before inAppGoGachaReady joins it. Likewise
        // tutorialGameOverPanel, its hand object and the hand form a chain under gameOverPanel.
        // With worldPositionStays false, every child keeps its local position under the new
        // parent.
        foreach (var (parent, names) in new[]
        {
            ("upgradePanel", "upgradeBallInfoPanel upgradeBallText upgradeWayPointStartButtonLock upgradeHomeButton upgradeInAppButton upgradeBackButton legendaryBuyPanel upgradeBallInfoUpgradeTutorial wayPointStageText"),
            ("inAppPanel", "inAppGoGacha inAppWink inAppHappy inAppLove inAppHair1 inAppHair2 inAppBird inAppSpeakBox inAppSpeakText spotlight1 spotlight2 spotlight3 spotlight4 noAdsBuyButton noAdsGotButton doubleCoinBuyButton doubleCoinGotButton inappLvPanelBall18 inappLvPanelBall19 inappLvPanelBall20 inappLvPanelBall21 inappLvPanelBall22 inappLvPanelBall23 inappGetPanelBall18 inappGetPanelBall19 inappGetPanelBall20 inappGetPanelBall21 inappGetPanelBall22 inappGetPanelBall23"),
            ("inAppGoGacha", "inAppGoGachaReady"),
            ("gameOverPanel", "gameOverScoreText gameOverScoreValueText gameOverLine gameOverBestText gameOverCoinText gameOverDoubleCoinText gameOverHomeButton gameOverReplayButton gameOverGachaButton gameOverRewardButton GameOverCreditButton gameOverBetterUpgrade gameOverScoreTextPos gameOverScoreValueTextPos gameOverBestTextPos gameOverCoinTextPos gameOverRewardCoin2 gameOverRewardCoin3 gameOverRewardCoin4 gameOverRewardGacha rewardGetCoinAmount rewardButton rewardGetCoinIcon rewardGetCoinGotCoin tutorialGameOverPanel"),
            ("tutorialGameOverPanel", "tutorialGameOverHandObject"),
            ("tutorialGameOverHandObject", "tutorialGameOverHand"),
            ("pausePanel", "pauseSoundText pauseSoundOnButton pauseSoundOffButton pauseHomeButton pausePlayButton pauseBestText"),
            ("oneMorePanel", "oneMoreContinueText oneMorePopUp"),
            ("beforeStagePanel", "beforeStageBackImage beforeStageCoinImage beforeStageStageText beforeStageCoinText"),
            ("returnButton", "returnTimerText returnTimerImage"),
            ("handObject", "handImage"),
            ("gameExitPanel", "gameExitPopUp"),
            ("coinPanel", "coinText coinUiTrans"),
        })
            foreach (var name in names.Split(' ')) Field(ui, name).transform.SetParent(Field(ui, parent).transform, false);
        // This list includes parents such as gameOverPanel, pausePanel and inAppPanel, so the
        // children reparented under them above are inactive in the hierarchy with them.
        foreach (var name in new[] { "checkPointText", "tutorialPanelBefore1", "tutorialPanelBefore2", "tutorialPanel", "handObject", "upgradeBallInfoUpgradeTutorial", "inAppPanel", "inAppWink", "inAppHappy", "inAppLove", "inAppGoGacha", "creditPanel", "pausePanel", "gameOverPanel", "tutorialGameOverPanel", "tutorialGameOverHandObject", "gameOverRewardCoin2", "gameOverRewardCoin3", "gameOverRewardCoin4", "gameOverRewardGacha", "rewardGetCoinAmount", "rewardGetCoinGotCoin", "gameOverDoubleCoinText", "beforeStagePanel", "noAdsPopUpPanel", "gameExitPanel", "oneMorePanel", "returnButton", "noAdsGotButton", "doubleCoinGotButton" })
            Field(ui, name).Off();
        foreach (var name in new[] { "checkPointText", "returnButton", "bossIcon", "GameOverCreditButton", "gameOverBetterUpgrade", "gameOverRewardButton", "gameOverHomeButton", "gameOverReplayButton", "gameOverGachaButton", "pauseSoundText", "pauseHomeButton", "pausePlayButton" })
            Field(ui, name).At(0, 0, 0);
        // A local x scale of 0 collapses these three horizontally while y and z stay at 1.
        foreach (var name in new[] { "topPanelHp", "topPanelLine", "gameOverLine" })
            Field(ui, name).transform.localScale = new Vector3(0, 1, 1);
        // These three start as transparent black: colour (0, 0, 0) with alpha 0.
        foreach (var image in new[] { ui.gameOverPanel, ui.tutorialGameOverPanel, credit })
            image.color = new Color(0, 0, 0, 0);
        // Panels that slide between a start position and their ...Pos marker start off screen.
        foreach (var (name, x, y) in new[]
        {
            ("upgradeBackButton", -500f, 1300f), ("upgradeBackButtonPos", -500, 1000),
            ("coinPanel", 450, 1300), ("upgradeCoinPanelPos", 450, 1000), ("coinPanelMovePos", 400, 950),
            ("upgradeBallText", 0, 1300), ("upgradeBallTextPos", 0, 850),
            ("upgradeDeck", -1300, 550), ("upgradeDeckPos", 0, 550),
            ("upgradeBallInfoPanel", 1300, 150), ("upgradeBallInfoPanelPos", 0, 150),
            ("upgradeScroll", 0, -1800), ("upgradeScrollPos", 0, -350),
            ("upgradeWayPointStartButton", -300, -1500), ("upgradeWayPointStartButtonLock", -300, -1500), ("upgradeWayPointStartButtonPos", -300, -900),
            ("upgradeHomeButton", -500, -1500), ("upgradeHomeButtonPos", -500, -900),
            ("upgradeStartButton", 300, -1500), ("upgradeStartButtonPos", 300, -900),
            ("upgradeInAppButton", 500, -1500), ("upgradeInAppButtonPos", 500, -900),
            ("legendaryBuyPanel", 1300, 300),
            ("socreTextTrans", 0, 1300), ("socreTextMovePos", 0, 1000),
            ("pauseButton", -500, 1300), ("pauseButtonMovePos", -500, 1000),
            ("gameOverScoreText", -1300, 600), ("gameOverScoreTextPos", 0, 600),
            ("gameOverScoreValueText", 1300, 450), ("gameOverScoreValueTextPos", 0, 450),
            ("gameOverBestText", -1300, 200), ("gameOverBestTextPos", 0, 200),
            ("gameOverCoinText", 1300, 50), ("gameOverCoinTextPos", 0, 50),
            ("uiLeft", -621, 0), ("uiRight", 621, 0),
            ("cameraRangeTopLeft", -500, 900), ("cameraRangeBottomRight", 500, 900), ("topPanelProgressHead", -500, 900),
        })
            Field(ui, name).At(x, y);
        // The deck and the manager share one legendary buy panel object. This read comes after
        // Fill(ui), and Fill(deck) follows it.
        deck.upgradLegendaryInAppButton = ui.legendaryBuyPanel;
        Fill(deck);
        // The marker lands at (400, 300), while the panel itself was placed at (1300, 300) in the
        // UI position list, so only x differs.
        Field(deck, "upgradLegendaryInAppButtonPos").At(400, 300);
        foreach (var name in new[] { "upgradeSelectDragBallTrans", "upgradeBallInfoGetFacebookButton", "upgradeBallInfoGetYoutubeButton", "getText" })
            Field(deck, name).Off();
        // Its three star images start as transparent white.
        var unique = Make<O_InAppUniquePakage>("InAppUniquePakage", ui.inAppPanel.transform, typeof(RectTransform));
        unique.coolTime = 1;
        unique.fadeTime = 0.3f;
        unique.fadeCoolTime = 0.2f;
        for (int i = 0; i < 3; i++) Make<Image>("Star" + i, unique.transform, typeof(RectTransform)).color = new Color(1, 1, 1, 0);
        // The side images sit at x -700 and 700, just outside the uiLeft and uiRight markers at
        // -621 and 621.
        Make("SideImageLeft", ui.transform, typeof(RectTransform), typeof(O_SideImage)).At(-700, 0);
        Make("SideImageRight", ui.transform, typeof(RectTransform), typeof(O_SideImage)).At(700, 0);

        // The row of next balls: one prefab per ball, children 0 and 1 mark its left and right edges.
        var top = Make<O_TopBallList>("TopBallList", ui.transform, typeof(RectTransform));
        top.topBallPrf = Enumerable.Range(0, VarList.allBallCount).Select(i =>
        {
            // Each prefab spans 100 units between its TopLeft marker at -50 and its BottomRight
            // marker at 50. BallImage is child 2 and takes the same sprite index as the scroll
            // element.
            var element = Make<O_TopBallListElement>("TopBall" + i, prefabs, typeof(RectTransform));
            Make("TopLeft", element.transform, typeof(RectTransform)).At(-50, 0);
            Make("BottomRight", element.transform, typeof(RectTransform)).At(50, 0);
            Make<Image>("BallImage", element.transform, typeof(RectTransform)).sprite = deck.ballSpriteList[i];
            return element.gameObject;
        }).ToArray();
        // The chained assignment sets both paddings and the gap between balls to 20.
        top.leftPadding = top.rightPadding = top.ballGap = 20;
        // beforeBallPack, ballPackLeft and afterBallPack share y 950, at x -1500, -600 and -400.
        top.beforeBallPack = Make("beforeBallPack", ui.transform, typeof(RectTransform)).At(-1500, 950).transform;
        top.afterBallPack = Make("afterBallPack", ui.transform, typeof(RectTransform)).At(-400, 950).transform;
        top.ballPackLeft = Make("ballPackLeft", ui.transform, typeof(RectTransform)).At(-600, 950).transform;
        // The info panel starts turned off at x -1000, while its marker sits at -300 at the same
        // height of 800.
        top.ballInfoPanel = Make("ballInfoPanel", ui.transform, typeof(RectTransform)).At(-1000, 800).Off().transform;
        top.ballInfoPanelPos = Make("ballInfoPanelPos", ui.transform, typeof(RectTransform)).At(-300, 800).transform;
        Fill(top);

        var touch = Make<O_TouchPanel>("TouchPanel", ui.transform, typeof(RectTransform));
        touch.ballFirstPos = ballFirstPos;
        // ballMaxDownPos lies 1.5 units below ballFirstPos (-7.5 against -6), and both follow the
        // camera.
        touch.ballMaxDownPos = CameraPoint("ballMaxDownPos", 0, -7.5f);
        // ballShotPos and ballFirstPos are one Transform, which GameFlow also holds, so a move of
        // it is seen by every holder.
        touch.ballShotPos = ballFirstPos;
        touch.shotHead = shotHead;
        // ShotArrow hangs under the scene, not the camera, and starts turned off.
        touch.shotArrow = Make("ShotArrow", scene.transform, typeof(RectTransform)).Off().transform;
        touch.aimImage = Make("aimImage", touch.transform, typeof(RectTransform));

        // Balls: one pool per ball index; the kind of a legendary ball is read from its layer.
        var flow = Make<O_GameFlow>("GameFlow", scene.transform);
        flow.ballDeck = deck;
        flow.nowMainCamera = cam;
        flow.uIManager = ui;
        flow.shotHead = shotHead;
        flow.ballFirstPos = ballFirstPos;
        flow.ballBeforePos = ballBeforePos;
        // Each ball index gets a pool of 10, cloning its own Ball template from Prefabs.
        flow.ballPool = new EZObjectPool[VarList.allBallCount];
        for (int i = 0; i < VarList.allBallCount; i++)
        {
            var ball = Ball<O_Ball>("Ball" + i, prefabs);
            ball.ballIndex = i;
            // Traced: ball 20 goes on layer 11, 21 on 12, 19 on 13, 18 on MONEY_BALL, 22 on
            // REVIVE_BALL and 23 on COPY_BALL. Every other index stays on layer 0, Unity's Default
            // layer.
            ball.gameObject.layer = i == 20 ? 11 : i == 21 ? 12 : i == 19 ? 13 : i == 18 ? (int)LAYER_NAME.MONEY_BALL
                : i == 22 ? (int)LAYER_NAME.REVIVE_BALL : i == 23 ? (int)LAYER_NAME.COPY_BALL : 0;
            flow.ballPool[i] = Pool("BallPool" + i, flow.transform, ball.gameObject, 10);
        }
        // Its index of -1 lies outside 0 to allBallCount - 1. It shares the COPY_BALL layer with
        // ball 23, and its pool holds 30.
        var copy = Ball<O_CopyBallChild>("CopyBall", prefabs);
        copy.ballIndex = -1;
        copy.gameObject.layer = (int)LAYER_NAME.COPY_BALL;
        flow.childBallPool = Pool("childBallPool", flow.transform, copy.gameObject, 30);
        // Splash templates are triggers tagged Splash.
        var splash = Make("Splash", prefabs, typeof(CircleCollider2D), typeof(SpriteRenderer)).At(0, 0, 0);
        splash.tag = "Splash";
        splash.GetComponent<Collider2D>().isTrigger = true;
        flow.splashPool = Pool("splashPool", flow.transform, splash, 10);
        flow.getCoinParticlePool = Pool("getCoinParticlePool", flow.transform, Make("GetCoinParticle", prefabs, typeof(SpriteRenderer), typeof(O_GetCoinParticle)), 10);
        // reviveImage is one sprite that starts turned off and is not pooled.
        flow.reviveImage = Make<SpriteRenderer>("reviveImage", flow.transform);
        flow.reviveImage.gameObject.Off();

        // Maps: child 0 holds the top-left, bottom-right and camera pivots; blocks across the top.
        flow.mapList = Enumerable.Range(0, 4).Select(i =>
        {
            // There are four plain maps, each with five blocks at y 5. Each coin is a trigger at y
            // 2 with x = i * 1.5 - 2, so maps 0 to 3 place it at -2, -0.5, 1 and 2.5.
            var map = Map("Map" + i, prefabs, 5);
            var coin = Make("Coin", map, typeof(O_Coin), typeof(CircleCollider2D)).At(i * 1.5f - 2, 2);
            coin.GetComponent<Collider2D>().isTrigger = true;
            Make("CoinImage", coin.transform, typeof(SpriteRenderer));
            return map.gameObject;
        }).ToArray();
        flow.bossMapList = Enumerable.Range(0, 2).Select(i =>
        {
            // Each boss map has four blocks at y 3.5. It also gets one BossBlock at (0, 6) with a
            // scale argument of 2 and isBoss set.
            var map = Map("BossMap" + i, prefabs, 4, 3.5f);
            Block("BossBlock", map, 0, 6, 2).isBoss = true;
            return map.gameObject;
        }).ToArray();
        // Each entry pairs a name with a builder that adds its feature to a three-block map. The
        // array order, 11 entries from ChangCount to CoinBlock, becomes the order of
        // specialMapList.
        var special = new (string name, Action<Transform> build)[]
        {
            ("ChangCount", map =>
            {
                // count is 3 and power is 15. The trigger child is tagged ChangeCount, and ShotPos
                // sits 0.8 above the centre.
                var count = Make<O_ChangCount>("ChangCount", map);
                count.count = 3;
                count.power = 15;
                var trigger = Make("ChangCountCollider", count.transform, typeof(O_ChangCountCollider), typeof(SpriteRenderer), typeof(CircleCollider2D));
                trigger.tag = "ChangeCount";
                Make("ShotPos", count.transform).At(0, 0.8f);
                Make("CountText", count.transform, typeof(TextMesh));
            }),
            ("ChangAngle", map =>
            {
                var angle = Make<O_ChangAngle>("ChangAngle", map, typeof(CircleCollider2D));
                angle.power = 1000;
                angle.GetComponent<Collider2D>().isTrigger = true;
                Make("Arrow", angle.transform).At(0, 0.6f);
                Make("ShowImage", angle.transform, typeof(SpriteRenderer));
            }),
            ("InAndOut", map =>
            {
                for (int i = 0; i < 2; i++)
                {
                    // Two portals sit at x = i * 6 - 3, giving -3 and 3.
                    var portal = Make<O_InAndOut>("InAndOut" + i, map, typeof(CircleCollider2D));
                    portal.gameObject.At(i * 6 - 3, 0);
                    portal.GetComponent<Collider2D>().isTrigger = true;
                    Make("ColorCircle", portal.transform, typeof(SpriteRenderer));
                }
            }),
            ("Spring", map =>
            {
                var spring = Make<O_Spring>("Spring", map, typeof(AreaEffector2D), typeof(Collider2D));
                spring.springPower = 150;
                // forceAngle is in degrees, so 90 aims the effector's force along +y. The spring
                // sits at (3, -5).
                spring.GetComponent<AreaEffector2D>().forceAngle = 90;
                spring.GetComponent<Collider2D>().isTrigger = true;
                spring.gameObject.At(3, -5);
                Make("SpringImage", spring.transform, typeof(SpriteRenderer));
            }),
            ("BlockShot", map =>
            {
                var shot = Make<O_BlockShot>("BlockShot", map, typeof(CircleCollider2D));
                shot.bouncePower = 500;
                shot.isPunchScaleEffect = true;
            }),
            ("BlockPump", map => Make<O_BlockPump>("BlockPump", map, typeof(CircleCollider2D)).bouncePower = 1.2f),
            ("BounceObject", map =>
            {
                var bounce = Make<O_BounceObject>("BounceObject", map, typeof(Collider2D));
                bounce.bounceType = 1;
                // A new PhysicsMaterial2D named Bounce becomes the collider's shared material, and
                // bounceType is 1.
                bounce.GetComponent<Collider2D>().sharedMaterial = new PhysicsMaterial2D("Bounce");
            }),
            ("Bar", map =>
            {
                var bar = Make<O_Bar>("Bar", map, typeof(Collider2D), typeof(SpriteRenderer));
                // The bar has moveDist 2 over a duringTime of 1.
                bar.isMove = true;
                bar.moveDist = 2;
                bar.duringTime = 1;
            }),
            ("LineMoveCapsule", map =>
            {
                // The capsule child sits 1.5 to the right of the O_LineMoveCapsule object, which
                // has rotateSpeed 90. The removal trigger at y -3 carries the CapsuleRemove tag,
                // the same string as in the gacha scene.
                var line = Make<O_LineMoveCapsule>("LineMoveCapsule", map);
                line.isRotate = true;
                line.rotateSpeed = 90;
                Make("Capsule", line.transform, typeof(O_Capsule), typeof(CircleCollider2D)).At(1.5f, 0);
                var remove = Make("CapsuleRemove", map, typeof(Collider2D)).At(0, -3);
                remove.tag = "CapsuleRemove";
                remove.GetComponent<Collider2D>().isTrigger = true;
            }),
            ("PunchScaleEffect", map => Make<O_PunchScaleEffect>("PunchScaleEffect", map, typeof(Collider2D)).punchPower = 0.2f),
            ("CoinBlock", map => Make("CoinBlock", map, typeof(O_CoinBlock), typeof(Collider2D), typeof(SpriteRenderer))),
        };
        // Each special map is named SpecialMap plus the entry name, and its builder runs after Map
        // has added the three blocks.
        flow.specialMapList = special.Select(s =>
        {
            var map = Map("SpecialMap" + s.name, prefabs, 3);
            s.build(map);
            return map.gameObject;
        }).ToArray();
        // Fill(flow) follows every field set by hand above.
        Fill(flow);

        var particles = Make<O_BallParticleManager>("BallParticleManager", scene.transform);
        var particle = Make("BallParticle", prefabs, typeof(SpriteRenderer));
        // Each public field of O_BallParticleManager whose declared type is exactly EZObjectPool
        // gets its own pool of 10, named after the field. All of them clone the one BallParticle
        // template. The == test skips fields of any other type, subclasses of the pool included.
        foreach (var f in typeof(O_BallParticleManager).GetFields().Where(f => f.FieldType == typeof(EZObjectPool)))
            f.SetValue(particles, Pool(f.Name, particles.transform, particle, 10));
        var breakPool = Pool("BlockBreakPool", scene.transform, Make("BlockBreakParticle", prefabs, typeof(SpriteRenderer)), 20);
        // Each of these two pools gets a component whose field points back at the pool itself.
        breakPool.gameObject.AddComponent<O_BlockBreakPool>().blockBreakParticleParent = breakPool;
        var clearPool = Pool("ClearParticlePool", scene.transform, Make("ClearParticle", prefabs, typeof(SpriteRenderer)), 20);
        clearPool.gameObject.AddComponent<O_ClearParticlePool>().ballParticleParent = clearPool;
        // The local functions declared below are all called before this line, which C# allows.
        scene.SetActive(true);

        // Templates are kept inactive, so each copy gets Awake and OnEnable when handed out.
        EZObjectPool Pool(string name, Transform parent, GameObject template, int size)
        {
            var pool = Make<EZObjectPool>(name, parent);
            // The sizes passed in above are 10, 20, 30 or 60.
            pool.Template = template.Off();
            pool.PoolSize = size;
            return pool;
        }

        T Ball<T>(string name, Transform parent) where T : O_Ball
        {
            // Every ball, the copy ball included, gets the PlayerBall tag, a collider radius of
            // 0.25 and a child Sprite renderer whose sprite is named after the ball.
            var ball = Make<T>(name, parent, typeof(Rigidbody2D), typeof(CircleCollider2D));
            ball.tag = "PlayerBall";
            ball.GetComponent<CircleCollider2D>().radius = 0.25f;
            Make("Sprite", ball.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = new Sprite(name);
            return ball;
        }

        // A map prefab: the pivots (a camera view of size 9) and a row of blocks.
        Transform Map(string name, Transform parent, int blocks, float y = 5)
        {
            var map = Make<O_Map>(name, parent);
            // cameraSize 9 matches the main camera's orthographicSize.
            map.cameraSize = 9;
            // Pivots is made before any block, which keeps it at child 0.
            var pivots = Make("Pivots", map.transform).transform;
            Make("TopLeft", pivots).At(-5.06f, 9);
            Make("BottomRight", pivots).At(5.06f, -9);
            Make("CameraPivot", pivots).At(0, 0);
            // Blocks are centred on x 0, 1.6 apart. Five give -3.2, -1.6, 0, 1.6 and 3.2; four
            // give -2.4, -0.8, 0.8 and 2.4; three give -1.6, 0 and 1.6.
            for (int i = 0; i < blocks; i++) Block("Block" + i, map.transform, (i - (blocks - 1) * 0.5f) * 1.6f, y);
            return map.transform;
        }

        // scale defaults to 1; only the boss block passes 2.
        O_Block Block(string name, Transform map, float x, float y, float scale = 1)
        {
            var block = Make<O_Block>(name, map, typeof(Collider2D), typeof(SpriteRenderer));
            block.gameObject.At(x, y, scale);
            return block;
        }
    }
}
