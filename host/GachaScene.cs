/*
 * Builds the gacha scene as one object tree and wires it into a single M_GachaUIManager. A box of
 * 20 gravity-free physics balls goes into an O_GachaBallPool. Inserted coins and the three capsule
 * grades each get an EZObjectPool whose template sits under the turned-off Prefabs object. The
 * paid buttons, the gain canvas and their parts are then assigned or fetched on the manager,
 * reparented, turned off, made transparent and placed. The scene is activated only after all of
 * that is done.
 */
using UnityEngine;
using UnityEngine.UI;
using EZObjectPools;

public static partial class Scenes
{
    /// <summary>Scene 3: the gacha.</summary>
    public static void Gacha()
    {
        var scene = Root("Gacha");
        // Every template made below, the coin and the three capsules, is parented here rather than
        // under the scene root.
        var prefabs = Make("Prefabs", scene.transform).Off().transform;
        var ui = Make<M_GachaUIManager>("GachaUI", scene.transform);

        // O_GachaBallPool reads every child as a ball, so its box corners sit beside it.
        var pool = Make<O_GachaBallPool>("GachaBallPool", scene.transform);
        // The pool starts at (12, -1), the same spot given to gachaBox further down, so the balls
        // and the box begin together.
        pool.gameObject.At(12, -1);
        pool.topLeft = Make("topLeft", scene.transform).At(-3, 3).transform;
        pool.bottomRight = Make("bottomRight", scene.transform).At(3, -2).transform;
        ui.ballSprite = new Sprite[VarList.allBallCount];
        // Sprite names run ball0, ball1 and so on, one per ball index up to VarList.allBallCount -
        // 1.
        for (int i = 0; i < ui.ballSprite.Length; i++) ui.ballSprite[i] = new Sprite("ball" + i);
        // The modulo below wraps the sprite index, so if there are fewer sprites than the 20 balls
        // the sprites repeat. Ball i always takes sprite i % count.
        for (int i = 0; i < 20; i++)
        {
            var ball = Make("GachaBall", pool.transform, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
            ball.GetComponent<SpriteRenderer>().sprite = ui.ballSprite[i % ui.ballSprite.Length];
            // With gravityScale 0, Physics2D gravity does not act on these balls, so any motion
            // has to come from forces or collisions.
            ball.GetComponent<Rigidbody2D>().gravityScale = 0;
        }
        ui.ballPool = pool;

        var coin = Make("InsertCoin", prefabs, typeof(RectTransform), typeof(Image));
        ui.insertCoinPool = Make<EZObjectPool>("insertCoinPool", ui.transform);
        ui.insertCoinPool.Template = coin;
        ui.insertCoinPool.PoolSize = 10;
        // The grade order fixes the pool index: Normal is 0, Unique 1 and Legendary 2, and the
        // fields after the loop are filled in that order.
        string[] grades = { "Normal", "Unique", "Legendary" };
        var capsulePools = new EZObjectPool[3];
        for (int i = 0; i < 3; i++)
        {
            var capsule = Make(grades[i] + "Capsule", prefabs, typeof(O_Capsule), typeof(O_LineMoveCapsule), typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
            // rotateSpeed is 360 here, four times the 90 used for the capsule map in the play
            // scene.
            capsule.GetComponent<O_LineMoveCapsule>().isRotate = true;
            capsule.GetComponent<O_LineMoveCapsule>().rotateSpeed = 360;
            capsulePools[i] = Make<EZObjectPool>("Ball" + grades[i] + "CapsulePool", scene.transform);
            capsulePools[i].Template = capsule;
            capsulePools[i].PoolSize = 10;
        }
        ui.BallNormalCapsulePool = capsulePools[0];
        ui.BallUniqueCapsulePool = capsulePools[1];
        ui.BallLegendaryCapsulePool = capsulePools[2];
        // This trigger edge at y -10 carries the CapsuleRemove tag, the same tag string the play
        // scene gives its capsule-removal trigger.
        var remove = Make<EdgeCollider2D>("CapsuleRemove", scene.transform);
        remove.isTrigger = true;
        remove.gameObject.tag = "CapsuleRemove";
        remove.gameObject.At(0, -10);

        // The paid buttons are both the Button and the Transform scaled in; the coin image is where inserted coins start.
        ui.gachaButton1 = Make<Button>("gacha1Button", ui.transform).transform;
        ui.gachaButton10 = Make<Button>("gacha10Button", ui.transform).transform;
        // gachaButton1 and gachaButton10 keep the Transforms, while gacha1Button and gacha10Button
        // keep the Buttons of those same objects.
        ui.gacha1Button = ui.gachaButton1.GetComponent<Button>();
        ui.gacha10Button = ui.gachaButton10.GetComponent<Button>();
        ui.Gacha1ButtonCoinImage = Make<Image>("Gacha1ButtonCoinImage", ui.gachaButton1);
        ui.Gacha10ButtonCoinImage = Make<Image>("Gacha10ButtonCoinImage", ui.gachaButton10);
        // The chained assignment makes Gacha1ButtonCoinText and gacha1CoinAmount refer to one
        // Text; the next line does the same for the ten-draw button.
        ui.Gacha1ButtonCoinText = ui.gacha1CoinAmount = Make<Text>("gacha1CoinAmount", ui.gachaButton1);
        ui.Gacha10ButtonCoinText = ui.gacha10CoinAmount = Make<Text>("gacha10CoinAmount", ui.gachaButton10);
        ui.Gacha1ButtonX1Text = Make<Text>("Gacha1ButtonX1Text", ui.gachaButton1);
        ui.Gacha10ButtonX10Text = Make<Text>("Gacha10ButtonX10Text", ui.gachaButton10);
        // gachaButtonCoin1 and gachaButtonCoin10 are the transforms of the coin images themselves,
        // not separate objects.
        ui.gachaButtonCoin1 = ui.Gacha1ButtonCoinImage.gameObject.At(-1, 0).transform;
        ui.gachaButtonCoin10 = ui.Gacha10ButtonCoinImage.gameObject.At(-1, 0).transform;

        // There are ten gained-ball slots, one per ball of a ten-draw. Three top texts stand
        // beside three text colours and three back colours.
        ui.gainBallList = new Image[10];
        ui.topText = new Text[3];
        for (int i = 0; i < 3; i++) ui.topText[i] = Make<Text>("topText" + i, ui.transform);
        ui.textColorList = new[] { Color.red, Color.yellow, Color.white };
        ui.gainBackColor = new[] { Color.gray, new Color(0.3f, 0.5f, 1), new Color(1, 0.3f, 0.8f) };
        ui.colorCoolTime = 0.2f;
        // Fill(ui) runs after the hand-built fields above, and every Field(ui, ...) lookup follows
        // it.
        Fill(ui);
        var gain = Field(ui, "gainCanvas").Off().transform;
        for (int i = 0; i < 10; i++) ui.gainBallList[i] = Make<Image>("gainBallList" + i, gain);
        // With worldPositionStays false, each part keeps its local position, now measured from the
        // gain canvas.
        foreach (var name in new[] { "gachaBallImage", "backColorImage", "newLabel", "levelLabel", "backEffect", "Gacha10NameImage", "Gacha1NameImage", "whiteEffect",
            "normalText10", "uniqueText10", "legendaryText10", "normalText1", "uniqueText1", "legendaryText1" })
            Field(ui, name).transform.SetParent(gain, false);
        // Each label goes under its own image, so moving, scaling or turning off the image carries
        // the label with it.
        ui.gacha10NameText.transform.SetParent(ui.Gacha10NameImage.transform, false);
        ui.gacha1NameText.transform.SetParent(ui.Gacha1NameImage.transform, false);
        ui.nowLevelLabelText.transform.SetParent(ui.levelLabel.transform, false);
        ui.tutorialGachaHand.SetParent(ui.tutorialGachaHandObject.transform, false);
        ui.tutorialEndValue.transform.SetParent(ui.tutorialEndPanel.transform, false);
        foreach (var g in ui.gainBallList) g.gameObject.Off();
        foreach (var name in new[] { "tutorialGachaPanel", "tutorialGachaPanel2", "tutorialGachaHandObject", "tutorialEndPanel", "gachaPlayImage", "gameExitPanel" })
            Field(ui, name).Off();
        // These four images start as fully transparent white.
        foreach (var image in new[] { ui.tutorialGachaPanel, ui.tutorialGachaPanel2, ui.gachaPlayImage, ui.whiteEffect }) image.color = new Color(1, 1, 1, 0);
        // Each element and its ...Pos marker differ only in x: backButton goes from -9 to -5,
        // coinPanel 9 to 4, drawPanel -12 to 0 and gachaBox 12 to 0.
        Field(ui, "backButton").At(-9, 10);
        Field(ui, "backButtonPos").At(-5, 10);
        Field(ui, "coinPanel").At(9, 10);
        Field(ui, "coinPanelPos").At(4, 10);
        Field(ui, "drawPanel").At(-12, 6);
        Field(ui, "drawPanelPos").At(0, 6);
        Field(ui, "gachaBox").At(12, -1);
        Field(ui, "gachaBoxPos").At(0, -1);
        Field(ui, "capsuleInitPos").At(0, -4);
        Field(ui, "coinInsertBeforePos").At(1.5f, -2);
        Field(ui, "coinInsertAfterPos").At(1.5f, -2.5f);
        ui.gachaButton1.gameObject.At(-3, -8, 0);
        ui.gachaButton10.gameObject.At(3, -8, 0);
        // The free button shares the one-draw button's spot at (-3, -8).
        Field(ui, "gachaFreeButton").At(-3, -8, 0);
        // Activation comes after every field, parent and position above is set.
        scene.SetActive(true);
    }
}
