/// <summary>
/// The player's saved record. ballInfo is the ball table read from Resources at every start and
/// is never saved with the record.
/// </summary>
[System.Serializable]
public class DBUser
{
    [System.NonSerialized]
    public BallInfo[] ballInfo;

    public int[] ballLevel;
    public int[] nowBallDeck;
    public bool[] isShowNewBall;

    public int nowCoin;
    public int bestStage;
    public int visitCount;

    public bool isNewUser;
    public bool isCompleTutorial;
    public bool isEffectMute;
    public bool isBuyNoAds;
    public bool isBuyDoubleCoin;
    public bool isGotHiddenCoin;
    public bool isComplate5BallDeck;
}
