/*
 * Holds the player's saved record and keeps it in sync with the game's update events. Awake keeps
 * the first instance alive across scenes and loads the record from PlayerPrefs, reading the ball
 * table from Resources first. If no record is stored, it creates a new one. Start then registers
 * OnEvent with M_EventManager, so the event manager's Instance must exist by then. Each update
 * event changes one field of dbUser, and the whole record is written back as JSON. Some updates
 * also post a follow-up event or tell the sound manager.
 */
using System.Collections.Generic;
using UnityEngine;
using ZennoVia;

public class M_DataManager : MonoBehaviour, IEventListener
{
    [System.Serializable]
    private class BallInfoTable
    {
        public BallInfo[] ballInfo;
    }

    private static M_DataManager instance = null;

    public static M_DataManager Instance
    {
        get { return instance; }
        set { }
    }

    private const string saveKey = "dbUser";

    public DBUser dbUser;
    private BallInfo[] ballInfo;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Keeps the whole GameObject, so every component on it survives scene loads.
            DontDestroyOnLoad(this.gameObject);
            // Loading here, before any Start, means dbUser is ready before other scripts' Start
            // methods read it.
            LoadData();
        }
        else
        {
            // A duplicate never loads data, and its Start never runs because the component is
            // gone.
            DestroyImmediate(this);
        }
    }

    private void Start()
    {
        // The INIT listener is added only once, here. RemoveAllExceptEvent called for that type
        // keeps it, so posting INIT_EVENT_LISTENER_IN_MANAGER can then re-add the other listeners
        // that were cleared.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();
    }

    /// <summary>
    /// AddListener does not skip duplicates. Calling this while the old listeners are still
    /// registered makes each event run twice, for example counting a visit as two.
    /// </summary>
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_VISIT_COUNT, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_NOW_BALL_DECK, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_GOT_HIDDEN_COIN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_SHOW_NEW_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_COMPLATE_5_BALL_DECK, OnEvent);
    }

    /// <summary>
    /// param must match what each case casts to. A bool for the mute and purchase flags, an int for
    /// coins, best stage and ball indexes, and a List&lt;int&gt; for the deck. A wrong type throws,
    /// and a null unboxed to bool or int throws too. The first three cases save and then react, and
    /// return. The rest break to the shared SaveData below. Unknown events return without saving.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                InitEventListener();
                return;
            case EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE:
                dbUser.isEffectMute = (bool)param;
                SaveData();
                M_SoundManager.Instance.MuteControl(false, dbUser.isEffectMute);
                return;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS:
                dbUser.isBuyNoAds = (bool)param;
                SaveData();
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_NO_ADS, this);
                return;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN:
                dbUser.isBuyDoubleCoin = (bool)param;
                SaveData();
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_DOUBLE_COIN, this);
                return;
            case EnumList.EVENT_TYPE.UPDATE_DB_VISIT_COUNT:
                dbUser.visitCount++;
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL:
                dbUser.isCompleTutorial = true;
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_GOT_HIDDEN_COIN:
                dbUser.isGotHiddenCoin = true;
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_COMPLATE_5_BALL_DECK:
                dbUser.isComplate5BallDeck = true;
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN:
                dbUser.nowCoin = (int)param;
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE:
                dbUser.bestStage = (int)param;
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL:
                // param is a ball index. Level 0 becomes 1, and an index past ballLevel's length
                // throws.
                dbUser.ballLevel[(int)param]++;
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_SHOW_NEW_BALL:
                dbUser.isShowNewBall[(int)param] = true;
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_NOW_BALL_DECK:
                // A copy: the sender keeps changing its own list afterwards.
                dbUser.nowBallDeck = ((List<int>)param).ToArray();
                break;
            default:
                return;
        }
        SaveData();
    }

    /// <summary>
    /// A stage counts as cleared when it is at or below bestStage. With bestStage 5, stage 5 gives
    /// true and stage 6 gives false. A new record has bestStage 0, so stage 0 already counts.
    /// </summary>
    public bool IsStageClearOnce(int stage)
    {
        return stage <= dbUser.bestStage;
    }

    /// <summary>
    /// A new player's record: balls 0 and 1 at level 1, an empty deck and coins for one draw.
    /// </summary>
    public void InitData()
    {
        dbUser = new DBUser();
        dbUser.ballLevel = new int[VarList.allBallCount];
        dbUser.ballLevel[0] = 1;
        dbUser.ballLevel[1] = 1;
        dbUser.isShowNewBall = new bool[VarList.allBallCount];
        dbUser.nowBallDeck = new int[VarList.ballDeckMaxCount];
        for (int i = 0; i < dbUser.nowBallDeck.Length; i++)
        {
            dbUser.nowBallDeck[i] = -1;
        }
        dbUser.nowCoin = VarList.gacha1Coin;
        dbUser.isNewUser = true;
        dbUser.ballInfo = ballInfo;
        SaveData();
    }

    /// <summary>
    /// Deletes only the stored copy. dbUser in memory stays as it is, and LoadData runs again only
    /// in a new instance's Awake.
    /// </summary>
    public void DataClear()
    {
        PlayerPrefs.DeleteKey(saveKey);
        PlayerPrefs.Save();
    }

    private void LoadData()
    {
        // A missing BallInfo text asset makes .text throw here, before the record is read.
        ballInfo = JsonUtility.FromJson<BallInfoTable>(Resources.Load<TextAsset>("BallInfo").text).ballInfo;

        if (PlayerPrefs.HasKey(saveKey))
        {
            dbUser = JsonUtility.FromJson<DBUser>(PlayerPrefs.GetString(saveKey));
            // The table has to be re-attached, because JsonUtility leaves the NonSerialized field
            // null.
            dbUser.ballInfo = ballInfo;
        }
        else
        {
            InitData();
        }
    }

    /// <summary>
    /// Writes the whole record each time, and PlayerPrefs.Save flushes it at once, not at quit.
    /// </summary>
    private void SaveData()
    {
        PlayerPrefs.SetString(saveKey, JsonUtility.ToJson(dbUser));
        PlayerPrefs.Save();
    }
}
