/*
 * Holds static tuning values and GetBlockColor, which picks a block tint from its HP. The fields
 * are public and mutable, and the touch panel reads the shot, gravity and touch settings directly.
 * Initialisers run on the class's first use, so the screen-based values are fixed at that moment.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZennoVia;
using ZennoVia.EnumList;

public static class VarList
{
    #region block
    /// <summary>
    /// Converts 0–255 channel values to Unity's 0–1 range; it must stay above the colour tables
    /// because static initialisers run in textual order, and below them it would still be 0 and
    /// every colour black.
    /// </summary>
    static float helpColor = 1.0f / 255;
    /// <summary>
    /// Six block colours ordered by rising HP; GetBlockColor maps low HP toward index 0 and high HP
    /// toward index 5.
    /// </summary>
    static Color[] blockColor =
    {
        new Color(229 * helpColor, 188 * helpColor, 57  * helpColor), 
        new Color(142 * helpColor, 201 * helpColor, 73  * helpColor), 
        new Color(68  * helpColor, 156* helpColor, 216 * helpColor),
        new Color(155 * helpColor, 50 * helpColor,  204 * helpColor),
        new Color(206 * helpColor, 46 * helpColor,  126 * helpColor), 
        new Color(214 * helpColor, 30 * helpColor,  30 * helpColor)
    };

    public static Color[] changeAngleShowColor =
{
        new Color(255 * helpColor, 55 * helpColor, 41  * helpColor), 
        new Color(151 * helpColor, 211 * helpColor, 19  * helpColor), 
        new Color(106  * helpColor, 20* helpColor, 219 * helpColor),
        new Color(247 * helpColor, 163 * helpColor,  13 * helpColor),
        new Color(9 * helpColor, 204 * helpColor,  209 * helpColor), 
    };

    public static string[] inAppPanelSpeak =
    {
        "lololol lolololol", ":)", "I'm IDIOT !!!!", "YOU IDIOT TOO ~", "THANK YOU!", "I LOVE NORTHWIND", "I LOVE YOU", "GO FACEBOOK, GET GIFT", "GO YOUTUBE, GET GIFT", "DID YOU GET HIDDEN COIN?"
    };

    /// <summary>
    /// Blends neighbouring colours by HP. Each band spans blockColorChangeGap HP unless fullHp
    /// exceeds 50 (gap × 5), when bands stretch to fullHp / 5 so full HP lands on the last colour.
    /// Example: hp 25 of 30 gives divide 10, index 2, remainder 5, halfway from colour 2 to 3; hp
    /// 100 of 100 gives divide 20, index 5, next clamped to 5. For hp from 0 to fullHp the index
    /// stays within 0..5.
    /// </summary>
    public static Color GetBlockColor(int hp, int fullHp)
    {
        float divideValue;

        if(VarList.blockColorChangeGap * (VarList.blockColor.Length - 1) < fullHp)
        {
            divideValue = fullHp / (float)(VarList.blockColor.Length - 1);
        }
        else
        {
            divideValue = VarList.blockColorChangeGap;
        }

        int colorIndex = (int)(hp / divideValue);
        float changeColorGap = hp % divideValue;

        int nextColorIndex = colorIndex + 1;

        // The clamp keeps the top band from reading past the array; there both indices are equal.
        if (nextColorIndex > VarList.blockColor.Length - 1)
        {
            nextColorIndex = VarList.blockColor.Length - 1;
        }

        return Color.Lerp(VarList.blockColor[colorIndex], VarList.blockColor[nextColorIndex], changeColorGap / divideValue);
    }
    #endregion

    public static int noAdsPopUpCount = 20;

    #region coin
    public static int stageStartGainCoin = 0;
    public static int stageUnitGainCoin = 5;

    public static int loopingStageHardMultiValue = 10;

    public static int coinBallAffectProb = 4;

    public static int copyBallAffectProb = 5;
    public static float copyBallChildDamageRate = 0.5f;

    public static float upgradeRiseCcoinRate = 0.1f;
    #endregion

    public static int allBallCount = 24;

    public static int moneyBallAmount = 1;
    public static int moneyBlockAmount = 1;

    public static float splashTime = 0.5f;
    public static float splashScale = 1.5f;

    public static float relayBallTimeGap = 0.2f;
    public static int relayBallCount = 3;

    public static int nowVer = 2;

    public static int ballDeckMaxCount = 5;

    public static int stageScoreUnit = 1;

    /// <summary>
    /// HP per colour band in GetBlockColor while fullHp is 50 or less.
    /// </summary>
    public static int blockColorChangeGap = 10;

    public static float coinInactiveDistance = 0.05f;

    #region player
    /// <summary>
    /// Gravity set on the ball at launch; the ghost value 0 lets layer-11 shots fly without
    /// falling.
    /// </summary>
    public static float gravityScale = 3;
    public static float gravityScaleGhost = 0;

    public static float activeReturnButtonTime = 3;

    public static float screenHeightStandard = 2208;
    public static float screenWidthStandard = 1242;

    /// <summary>
    /// Fixed at first use of VarList, so later Screen.height changes are not seen; touchLeghtFix
    /// behaves the same.
    /// </summary>
    public static float screenHeightAdjust = screenHeightStandard / Screen.height;

    public static float ballMaxSpeed = 30;

    /// <summary>
    /// The touch panel lerps between min and max by pull fraction; layer-11 shots always use
    /// strokePowerGhost.
    /// </summary>
    public static float strokePowerMin = 400;
    public static float strokePowerMax = 1500;
    public static float strokePowerGhost = 600;

    /// <summary>
    /// A drag across the full screen height measures 20 units at any resolution.
    /// </summary>
    public static float touchLeghtFix = 20 / (float)Screen.height;
    public static float touchMinRange = 0.9057971f;
    /// <summary>
    /// Full power is reached at a scaled drag length of touchMinRange + touchMaxRange, four times
    /// touchMinRange.
    /// </summary>
    public static float touchMaxRange = touchMinRange * 3;

    public static float touchArrowMinScale = 1;   
    /// <summary>
    /// The touch panel multiplies the arrow's authored height by this for a full pull.
    /// </summary>
    public static float touchArrowMaxScale = 3;  
    #endregion

    #region change count
    public static float changeCountAngleRange = 90f;
    #endregion

    public static int gachaNormalProb = 100;
    public static int gachaUniqueProb = 15;
    public static int gachaLegendaryProb = 3;

    public static int gacha1Coin = 3000;
    public static int gacha10Coin = 27000;

    #region title panel
    public static int hiddenCoin = 5000;
    #endregion

    #region object bounces
    public static float ballBounce3ToMap = 1.2f;
    public static float ballBounce2ToMap = 1;
    public static float ballBounce1ToMap = 0.8f;
    public static float objectBlockBounce = 0.8f;
    public static float objectBounce1 = 0.8f;
    public static float objectBounce2 = 0.9f;
    public static float objectBounce3 = 1.1f;
    public static float objectBounce0 = 0f;
    #endregion

    #region touch
    /// <summary>
    /// Degrees from horizontal: touchAngleMax is the lowest layer-11 aim, and touchDisableAngleMax
    /// 0 keeps the whole upper half accepted.
    /// </summary>
    public static float touchAngleMax = 20;
    public static float touchDisableAngleMax = 0;
    #endregion

    #region inactive player button
    public static int returnTimer = 30;
    #endregion

    #region boss map
    public static int bossMapUnit = 10;
    public static int bossMapBlockHpMulti = 50;
    public static int bossMapSmallBlockHpMulti = 5;
    #endregion

    
    public static int inAppCoin1Amount = 3000;
    public static int inAppCoin2Amount = 10000;
    public static int inAppCoin3Amount = 27000;
    public static int inAppCoin4Amount = 67500;
    public static int inAppCoin5Amount = 150000;

    public static int inAppLegendaryPlusLv = 5;

    
    public static int inAppUniquePakagePlusLv = 7;

    public static int inAppLegendaryPakagePlusLv = 5;
}
