/*
 * Runs the stage loop of a ball-shooting game, reacting to notifications from the shared event
 * manager. A start request picks the first stage, copies the ball deck into ballIndexList and
 * calls CreateMap, which builds the map and hands off to the NextStage coroutine for the camera
 * move and stage setup events. Each shot ball is counted in nowTurnBallCount; when the last ball
 * of a turn dies, the turn either spends the one revive allowed per stage, moves on to the next
 * deck ball or ends the game. Breaking every border block, or bringing their total hit points to
 * zero, sets isClear, advances nowStage and starts Clear, which builds the next map. isClear stays
 * set until NextStage finishes, so only one clear can run per stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZObjectPools;
using DG.Tweening;
using ZennoVia;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
public class O_GameFlow : MonoBehaviour
{
    #region 변수
    /// <summary>
    /// Stage at which the current run began. CreateMap uses it to count special stages from the
    /// start of the run.
    /// </summary>
    int startStage;
    /// <summary>
    /// Set in Start from the user's tutorial flag. While true, interstitial ads are skipped after a
    /// clear or a game over.
    /// </summary>
    bool isTutorial;

    M_SoundManager soundManager;

    public SpriteRenderer reviveImage;
    public Transform shotHead;
    public O_BallDeck ballDeck;
    /// <summary>
    /// InitAllBlockList adds to this list without duplicates and OnBreakBlock removes from it; once
    /// it is empty the stage counts as cleared.
    /// </summary>
    List<Transform> remainBlock = new List<Transform>();   //남아 있는 테두리 블록 리스트 
    /// <summary>
    /// Special map indices not yet drawn this run. Each start method appends every specialMapList
    /// index, and CreateMap removes each index it draws while under the per-run cap.
    /// </summary>
    List<int> possibleSpecialMapList = new List<int>();
    /// <summary>
    /// Teleport groups keyed by the int sent with the add and remove events. A ball that enters one
    /// member of a group leaves from another member of the same group.
    /// </summary>
    Dictionary<int, List<Transform>> inAndOutDic = new Dictionary<int, List<Transform>>();
    /// <summary>
    /// Allows one revive per stage. OnDieBall sets it when a revive starts and Clear resets it.
    /// </summary>
    bool isReviveDone = false;

    O_Map nowMap; //현재 맵
    public Camera nowMainCamera;

    public GameObject[] mapList;
    public GameObject[] bossMapList;
    public GameObject[] specialMapList;

    int nowStage; //현재 스테이지
    int nowBallTurnIndex; // 현재 발사 턴 인덱스
    public M_InGameUIManager uIManager;
    int allBlockHp; //남아있는 테두리 블록의 체력
    /// <summary>
    /// Lowered by OnAddScore and reset to zero in NextStage just before INIT_STAGE_HP is posted.
    /// UpdateBlockHp treats zero or below as a clear.
    /// </summary>
    int nowAllBlockHp; //남아있는 테두리 블록의 체력의 합

    /// <summary>
    /// Allocated in Awake with ballDeckMaxCount slots; SetBallIndexList pads unused slots with -1.
    /// </summary>
    public int[] ballIndexList; //다음 볼 리스트 

    public Transform ballBeforePos;
    public Transform ballFirstPos;

    public EZObjectPool splashPool; // 드랍시 생기는 splash
    /// <summary>
    /// Holds the splash taken most recently from the pool. It is passed straight into CreateSplash,
    /// so each coroutine keeps its own reference even after the field is overwritten.
    /// </summary>
    GameObject nowPoolObject;

    public EZObjectPool[] ballPool;

    public EZObjectPool childBallPool; // 복제 볼 풀
    public EZObjectPool getCoinParticlePool;

    /// <summary>
    /// -1 means no map has been built yet. CreateMap rerolls so the same map is not drawn twice in
    /// a row, and ClickOneMore saves this index for a replay.
    /// </summary>
    int beforeCreateMapIndex = -1;
    int beforeCreateSpecialMapIndex = -1;

    /// <summary>
    /// Deck balls left in the run. SetMapLoopingCount resets it to the deck size, and OnDieBall
    /// ends the game when it reaches zero.
    /// </summary>
    public int ballCount;
    /// <summary>
    /// Balls still in play this turn. It is 1 for a normal or revive shot, relayBallCount for a
    /// relay shot, and OnChangeCountAddBallCount adjusts it when balls multiply.
    /// </summary>
    int nowTurnBallCount;
    /// <summary>
    /// Both waits are built once and reused by every CreateSplash run, so no new WaitForSeconds is
    /// created per splash.
    /// </summary>
    WaitForSeconds createSplashSecond1 = new WaitForSeconds(VarList.splashTime);
    WaitForSeconds createSplashSecond2 = new WaitForSeconds(0.5f);

    /// <summary>
    /// Set in Start and appended to the version label that forms the analytics category in
    /// CreateMap.
    /// </summary>
    string newOrUpdateString = "";
    bool isClear; //현재 스테이지를 클리어했는지
    #endregion

    #region 이벤트

    /// <summary>
    /// Called once from Start. Every event routes to OnEvent, which dispatches on the event type.
    /// </summary>
    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.ADD_SCORE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DIE_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.NEXT_BALL_GAME_FLOW, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.ADD_IN_AND_OUT, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.REMOVE_IN_AND_OUT, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PLAY_IN_AND_OUT, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_COUNT_CREATE_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_COUNT_ADD_BALL_COUNT, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CLICK_START_GAME, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SHOT_RELAY_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_SPLASH, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_COPY_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_GET_COIN_PARTICLE, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BREAK_BLOCK, OnEvent);
    }

    /// <summary>
    /// param is cast or unboxed to the type each event carries, so a payload of the wrong type
    /// throws InvalidCastException. Event types not listed here are ignored.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.DIE_BALL:
                OnDieBall((bool)param);
                break;
            case EnumList.EVENT_TYPE.NEXT_BALL_GAME_FLOW:
                OnNextBallGameFlow();
                break;
            case EnumList.EVENT_TYPE.ADD_IN_AND_OUT:
                // For both teleport events the sender must be the O_InAndOut itself, since its
                // transform is what gets stored or removed.
                OnAddInAndOut((int)param, (O_InAndOut)sender);
                break;
            case EnumList.EVENT_TYPE.REMOVE_IN_AND_OUT:
                OnRemoveInAndOut((int)param, (O_InAndOut)sender);
                break;
            case EnumList.EVENT_TYPE.PLAY_IN_AND_OUT:
                OnPlayInAndOut((InAndOutInfo)param);
                break;

            case EnumList.EVENT_TYPE.CHANGE_COUNT_CREATE_BALL:
                OnChangeCountCreateBall((ChangeCountInfo)param);
                break;
            case EnumList.EVENT_TYPE.CHANGE_COUNT_ADD_BALL_COUNT:
                OnChangeCountAddBallCount((int)param);
                break;

            case EnumList.EVENT_TYPE.ADD_SCORE:
                OnAddScore((int)param);
                break;

            case EnumList.EVENT_TYPE.CLICK_START_GAME:
                OnClickStartGame((int)param);
                break;
        
            case EnumList.EVENT_TYPE.SHOT_RELAY_BALL:
                OnShotRelayBall((Vector2)param);
                break;

            case EnumList.EVENT_TYPE.CREATE_SPLASH:
                OnCreateSplash((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.CREATE_COPY_BALL:
                OnCreateCopyBall((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.CREATE_GET_COIN_PARTICLE:
                OnCreateGetCoinParticle((Vector3)param);
                break;

            case EnumList.EVENT_TYPE.BREAK_BLOCK:
                OnBreakBlock((Transform)param);
                break;
        }
    }

    /// <summary>
    /// Clears the stage once the last border block breaks. The count check runs even when param was
    /// not in the list, and isClear keeps a second call from starting another Clear.
    /// </summary>
    void OnBreakBlock(Transform param)
    {
        if (remainBlock.Contains(param))
        {
            remainBlock.Remove(param);
        }
        if (remainBlock.Count <= 0)
        {
            if (!isClear)
            {
                isClear = true;
                // The stage number is raised before Clear runs, so the leaderboard, achievements
                // and CreateMap all see the next stage.
                nowStage++;
                M_GameManager.Instance.nowStage = nowStage;
                StartCoroutine(Clear());
            }
           
        }
    }

    //획득한 코인 파티클
    void OnCreateGetCoinParticle(Vector3 param)
    {
        getCoinParticlePool.TryGetNextObject(param, Quaternion.identity);
    }

    //복제 공 생성
    void OnCreateCopyBall(Vector3 param)
    {
        GameObject tmpBallObject = null;
        childBallPool.TryGetNextObject(param, Quaternion.identity, out tmpBallObject);
        // A copy ball gets gravity and a solid collider at once, unlike deck balls, which are held
        // still first.
        tmpBallObject.GetComponent<Rigidbody2D>().gravityScale = VarList.gravityScale;
        tmpBallObject.GetComponent<Collider2D>().isTrigger = false;
    }

    //Splash 생성
    void OnCreateSplash(Vector3 param)
    {
        splashPool.TryGetNextObject(param, Quaternion.identity, out nowPoolObject);
        StartCoroutine(CreateSplash(nowPoolObject));
    }

    //공 부활
    public IEnumerator ShotReviveBall()
    {
        //Animation
        reviveImage.transform.DOScale(0, 0);
        reviveImage.DOFade(1, 0);
        yield return new WaitForSeconds(0.2F);
        reviveImage.transform.position = ballBeforePos.position;
        reviveImage.gameObject.SetActive(true);
        reviveImage.transform.DOScale(3, 0.5f);
        soundManager.revive.Play();
        reviveImage.transform.DOMoveY(ballFirstPos.position.y, 1f);
        yield return new WaitForSeconds(0.9f);
        reviveImage.DOFade(0, 0.2f);
        yield return new WaitForSeconds(0.2F);
        reviveImage.gameObject.SetActive(false);

        // One ball is in play again. isReviveDone is already set, so when this ball dies OnDieBall
        // takes the normal branch instead of reviving again.
        nowTurnBallCount = 1;
        yield return new WaitForSeconds(0.3f);

        GameObject nowBallObject = null;
        // The revive ball always comes from pool slot 22, not from the deck.
        ballPool[22].TryGetNextObject(ballBeforePos.position, Quaternion.identity, out nowBallObject);
        O_Ball tmpBall = nowBallObject.GetComponent<O_Ball>();
        tmpBall.transform.localScale = tmpBall.firstScale;
        tmpBall.spriteTrans.localScale = tmpBall.firstScale;
        // Gravity stays off while the ball rises to ballFirstPos over 0.7 seconds, the same time
        // as the wait below, and is turned on only at launch.
        nowBallObject.GetComponent<Rigidbody2D>().gravityScale = 0;
        nowBallObject.GetComponent<Collider2D>().isTrigger = false;
        nowBallObject.transform.DOMoveY(ballFirstPos.position.y, 0.7F);
        yield return new WaitForSeconds(0.7f);
        M_GameManager.Instance.isShot = true;
        nowBallObject.GetComponent<Rigidbody2D>().gravityScale = VarList.gravityScale;

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BLOCK_TRIGGER_CONTROL, this, false);

        // x is random in [-1, 1] and y is fixed at 1, so after normalizing the shot goes at most
        // 45 degrees left or right of straight up. For example, x = 1 gives (0.707, 0.707).
        Vector2 tmpDirection = new Vector2(UnityEngine.Random.Range(-1f, 1f), 1).normalized;
        float tmpPower = VarList.strokePowerMax;
        Vector2 forceVec = new Vector2(tmpDirection.x * tmpPower, tmpDirection.y * tmpPower);
        nowBallObject.GetComponent<Rigidbody2D>().AddForce(forceVec);
        tmpBall.transform.localScale = tmpBall.firstScale;
        tmpBall.spriteTrans.localScale = tmpBall.firstScale;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.READY_SHOT, this, false);
    }

    //Splash를 만들고 제자리로 가는 코루틴
    public IEnumerator CreateSplash(GameObject param)
    {
        soundManager.splash.Play();
        param.transform.DOScale(VarList.splashScale, 0.1f);
        // The splash grows for 0.1 seconds, holds until splashTime ends, then fades over 0.5
        // seconds.
        yield return createSplashSecond1;
        param.GetComponent<SpriteRenderer>().DOFade(0, 0.5f);

        yield return createSplashSecond2;
        // Resets scale to zero and alpha to 0.5 so the pooled object starts from the same state
        // next time, then deactivates it.
        param.transform.localScale = Vector3.zero;
        param.GetComponent<SpriteRenderer>().DOFade(0.5f, 0);

        param.SetActive(false);
    }

   

    //Relay Ball 아이템 
    void OnShotRelayBall(Vector2 param)
    {
        // The turn count is relayBallCount, but the loop starts at 1 and spawns only
        // relayBallCount - 1 balls from pool 21. For example, a count of 5 spawns 4 here.
        nowTurnBallCount = VarList.relayBallCount;
        GameObject tmpBallObject = null;
        for (int i = 1; i < VarList.relayBallCount; i++)
        {
            ballPool[21].TryGetNextObject(ballFirstPos.position, Quaternion.identity, out tmpBallObject);
            StartCoroutine(ShotRelayBall(i, tmpBallObject, param));
        }
    }

    /// <summary>
    /// Ball number index waits index * relayBallTimeGap and then gets the same force. For example,
    /// with a gap of 0.1 the third ball launches 0.3 seconds in.
    /// </summary>
    public IEnumerator ShotRelayBall(int index, GameObject ball, Vector2 force)
    {
        O_Ball tmpBall = ball.GetComponent<O_Ball>();
        tmpBall.spriteTrans.localScale = tmpBall.firstScale; 
        tmpBall.transform.localScale = tmpBall.firstScale;
        Rigidbody2D tmpRigid = ball.GetComponent<Rigidbody2D>();
        Collider2D tmpCollider = ball.GetComponent<Collider2D>();
        // While waiting at ballFirstPos the ball has no gravity and a trigger collider, so it
        // neither falls nor collides before its turn.
        tmpRigid.gravityScale = 0;
        tmpCollider.isTrigger = true;

        yield return new WaitForSeconds(index * VarList.relayBallTimeGap);

        tmpRigid.gravityScale = VarList.gravityScale;

        tmpCollider.isTrigger = false;
        tmpBall.transform.localScale = tmpBall.firstScale;
        tmpBall.spriteTrans.localScale = tmpBall.firstScale;
        tmpRigid.AddForce(force);
    }

    //점수 n배로 받기
    public void ClickOneMore()
    {
        soundManager.click.Play();
        // Stores coins, stage and map index in M_GameManager so OneMorePlay can rebuild the same
        // stage. isPossibleOneMore is turned off, which allows one replay per run.
        M_GameManager.Instance.oneMoreNowCoin = uIManager.nowGainCoin;
        M_GameManager.Instance.nowRewardIndex = -1;
        M_GameManager.Instance.oneMoreStage = nowStage;
        M_GameManager.Instance.isPossibleOneMore = false;
        // Remainders 4 and 7 are the special stages in CreateMap, so their special map index is
        // saved. Boss stages also save the plain map index, which CreateMap ignores there because
        // it derives the boss map from the stage number.
        int stageInBossUnit = nowStage % VarList.bossMapUnit;
        if (stageInBossUnit == 4 || stageInBossUnit == 7)
        {
            M_GameManager.Instance.oneMoreMapIndex = beforeCreateSpecialMapIndex;
        }
        else
        {
            M_GameManager.Instance.oneMoreMapIndex = beforeCreateMapIndex;
        }

        // Users who bought ad removal skip the ad, and VIDEO_REWARD is posted directly instead.
        if (M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.VIDEO_REWARD, this, null);
        }
        else
        {
            M_ThirdPartyManager.Instance.ShowRewardAd();
        }
    }

    //원모어 보상형 광고
    void OneMorePlay()
    {

        for (int i = 0; i < specialMapList.Length; i++)
        {
            possibleSpecialMapList.Add(i);
        }

        SetBallIndexList();
        SetMapLoopingCount();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_BALL_LIST, this, ballIndexList);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_BALL_LIST, this, null);
        nowStage = M_GameManager.Instance.oneMoreStage;
        uIManager.UpdateNowStage(nowStage);
        M_GameManager.Instance.nowStage = nowStage;
        CreateMap(nowStage, true);

   
    }

    void WayPointStartGame()
    {
        M_GameManager.Instance.isPossibleOneMore = true;
        for (int i = 0; i < specialMapList.Length; i++)
        {
            possibleSpecialMapList.Add(i);
        }

        SetBallIndexList();
        SetMapLoopingCount();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_BALL_LIST, this, ballIndexList);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_BALL_LIST, this, null);
        // Integer division drops to the start of a boss block. For example, with stageScoreUnit
        // 10, bossMapUnit 10 and bestStage 257: 257 / 100 = 2, so the result is 2 * 10 + 1 = 21.
        nowStage = (M_DataManager.Instance.dbUser.bestStage / (VarList.stageScoreUnit * VarList.bossMapUnit)) * VarList.bossMapUnit + 1;
        startStage = nowStage;
        uIManager.UpdateNowStage(nowStage);
        M_GameManager.Instance.nowStage = nowStage;
        CreateMap(nowStage, false);
    }


    void StartGame()
    {
        M_GameManager.Instance.isPossibleOneMore = true; // 첫 게임
        for (int i = 0; i < specialMapList.Length; i++)
        {
            possibleSpecialMapList.Add(i);
        }

        SetBallIndexList();
        SetMapLoopingCount();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_BALL_LIST, this, ballIndexList);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_BALL_LIST, this, null);

        nowStage = 1;
        startStage = nowStage;
        M_GameManager.Instance.nowStage = nowStage;
        CreateMap(nowStage, false);
    }

    /// <summary>
    /// 0 starts a new game, 1 resumes at a checkpoint and 2 replays a one-more stage; other values
    /// do nothing.
    /// </summary>
    void OnClickStartGame(int param)
    {
        switch (param)
        {
            case 0://게임시작
                StartGame();
                break;
            case 1://중간부터 시작
                WayPointStartGame();
                break;
            case 2://원모어 결과 받기
                OneMorePlay();
                break;

        }
    }
    #endregion

    #region 메서드

    void Awake()
    {
        // Sized here, before Start and any start event, so SetBallIndexList has room. The deck
        // must not hold more than ballDeckMaxCount balls.
        ballIndexList = new int[VarList.ballDeckMaxCount];
    }

    IEnumerator Start()
    {
        
        M_GameManager.Instance.isShot = false;
        soundManager = M_SoundManager.Instance;
        InitEventListener();
        // Waits one frame after registering listeners before reading user data.
        yield return null;
        isTutorial = !M_DataManager.Instance.dbUser.isCompleTutorial;
        if(M_GameManager.Instance.nowRewardIndex == -1)
        {
            // A -1 left by ClickOneMore is replaced with -3; any other value is kept.
            M_GameManager.Instance.nowRewardIndex = -3;
        }

        if (M_DataManager.Instance.dbUser.isNewUser)
        {
            newOrUpdateString = " 신규";
        }
        else
        {
            newOrUpdateString = " 기존";
        }
       

    }

    // 남아있는 테두리 블록 체력 확인
    void UpdateBlockHp()
    {
        // Same guarded clear as OnBreakBlock, reached through hit points instead of the block
        // list. isClear keeps the two paths from both starting Clear.
        if (nowAllBlockHp <= 0)
        {
            if (!isClear)
            {
                isClear = true;
                nowStage++;
                M_GameManager.Instance.nowStage = nowStage;
                StartCoroutine(Clear());
            }
        }
    }

    

    /// <summary>
    /// Copies the deck and fills the rest with -1. For example, a deck of 3 and a maximum of 5
    /// gives [a, b, c, -1, -1].
    /// </summary>
    void SetBallIndexList()
    {
        for(int i=0; i<ballDeck.nowBallDeck.Count; i++)
        {
            ballIndexList[i] = ballDeck.nowBallDeck[i];
        }

        for (int i = ballDeck.nowBallDeck.Count; i < VarList.ballDeckMaxCount; i++)
        {
            ballIndexList[i] = -1; 
        }
    }


    void SetMapLoopingCount()
    {
        // Called at each start and after each clear, so every stage begins with the full deck from
        // its first ball.
        nowBallTurnIndex = 0;
        ballCount = ballDeck.nowBallDeck.Count;
    }



   

    public IEnumerator Clear()
    {


        M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_stage", nowStage);
        // The thresholds add up: reaching stage 35, for example, reports the first three
        // achievements.
        if (nowStage >= 1)
        {
            M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_100_SCORE");
        }
        if(nowStage >= 10)
        {
            M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_1000_SCORE");
        }
        if (nowStage >= 30)
        {
            M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_3000_SCORE");
        }
        if (nowStage >= 50)
        {
            M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_5000_SCORE");
        }
        if (nowStage >= 100)
        {
            M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_10000_SCORE");
        }
        isReviveDone = false;
        M_GameManager.Instance.isShot = false;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CLEAR_STAGE, this, nowStage );
        yield return new WaitForSeconds(0.5f);

        if (!isTutorial)
        {
            // The ad coroutine runs alongside this one without being waited on, so it fires about
            // when the next map is created 0.5 seconds later.
            StartCoroutine(ShowInterstitial(0.5f));
        }


        yield return new WaitForSeconds(0.5f);
        SetMapLoopingCount();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_BALL_LIST, this, null);

        CreateMap(nowStage, false);

    }


    //맵 생성
    void CreateMap(int tmpStage, bool isOneMore)
    {

        // Sends a first-attempt analytics hit only for stages never cleared before.
        if (!M_DataManager.Instance.IsStageClearOnce(tmpStage))
        {
            SA.Analytics.Google.Manager.Client.SendEventHit((VarList.nowVer.ToString() + newOrUpdateString), "스테이지첫시도", tmpStage.ToString(), -1, false);
        }

        int randNum = -2;
        GameObject tmpMap = null;
        int stageInBossUnit = tmpStage % VarList.bossMapUnit;

        // Branches are checked in order: tutorial stage 1, stages 1 to 3, normal stages, special
        // stages (remainder 4 or 7), then boss stages (remainder 0).
        if (!M_DataManager.Instance.dbUser.isCompleTutorial && tmpStage == 1)
        //튜토리얼 유저의 스테이지1 맵은 고정
        {
            if (isOneMore)
            {
                randNum = M_GameManager.Instance.oneMoreMapIndex;
            }
            else
            {
                randNum = 0;
            }
            tmpMap = Instantiate(mapList[randNum], Vector3.zero, Quaternion.identity);
            beforeCreateMapIndex = randNum;
        }
        else if (tmpStage == 1 || tmpStage == 2 || tmpStage == 3)
        //스테이지2,3까지 랜덤 맵에서 시작
        {
            if (isOneMore)
            {
                randNum = M_GameManager.Instance.oneMoreMapIndex;
            }else
            {
                // Range with int bounds excludes the upper bound, so early stages draw maps 0 to
                // 3.
                randNum = UnityEngine.Random.Range(0, 4);
            }
           
            
            // Rerolls until the map differs from the one just played. This also applies to a saved
            // one-more index.
            while (beforeCreateMapIndex == randNum)
            {
                randNum = UnityEngine.Random.Range(0, 4);
            }

            tmpMap = Instantiate(mapList[randNum], Vector3.zero, Quaternion.identity);
            beforeCreateMapIndex = randNum;

        }
        else if (stageInBossUnit != 0 && stageInBossUnit != 4 && stageInBossUnit != 7)
        //보스 스테이지, 특수 스테이지 제외한 스테이지에서 생성되는 맵
        {
            if (isOneMore)
            {
                randNum = M_GameManager.Instance.oneMoreMapIndex;
            }
            else
            {
                // Normal stages use maps 2 through Length - 1. With fewer than two candidates, the
                // reroll loop could never end.
                randNum = UnityEngine.Random.Range(2, mapList.Length);
            }

            while (beforeCreateMapIndex == randNum)
            {
                randNum = UnityEngine.Random.Range(2, mapList.Length);
            }
            tmpMap = Instantiate(mapList[randNum], Vector3.zero, Quaternion.identity);
            beforeCreateMapIndex = randNum;
        }
        else if (stageInBossUnit == 4 || stageInBossUnit == 7)
        //특수 맵
        {
            // The two special stages in each block of bossMapUnit stages get consecutive slots.
            // Example with bossMapUnit 10: stage 24 gives 2*2+1 = 5 and stage 27 gives 2*2+2 = 6.
            int curMapCount = ((tmpStage / VarList.bossMapUnit) * 2); // x2 + 0
            if(stageInBossUnit == 4)
            {//x2+1
                curMapCount++;
            }
            else if(stageInBossUnit == 7)
            {//x2+2
                curMapCount+=2;
            }

            // Counts the special slots that come before the run's starting block. Example with
            // bossMapUnit 10, six special maps and a start at stage 1: stages 4, 7, 14, 17, 24 and
            // 27 give slots 1 to 6, each drawn without repeats. Stage 34 gives slot 7, which is
            // past the cap.
            int startMapCount = ((startStage / VarList.bossMapUnit) * 2);
            if(curMapCount - startMapCount <= specialMapList.Length)
            {
                //매뉴버, 벽뚫, 공복제 와 나머지 3종류 
                if (isOneMore)
                {
                    randNum = M_GameManager.Instance.oneMoreMapIndex;
                }
                else
                {
                    randNum = possibleSpecialMapList[UnityEngine.Random.Range(0, possibleSpecialMapList.Count)];

                }
                beforeCreateSpecialMapIndex = randNum;
                // Removing the drawn index keeps every special map within the cap distinct.
                possibleSpecialMapList.Remove(randNum);
       
            }
            else
            {
                // 랜덤

                if (isOneMore)
                {
                    randNum = M_GameManager.Instance.oneMoreMapIndex;
                }
                else
                {
                    // Past the cap, any special map but the one played last is drawn.
                    randNum = UnityEngine.Random.Range(0, specialMapList.Length);
                }

                while (beforeCreateSpecialMapIndex == randNum)
                {
                    randNum = UnityEngine.Random.Range(0, specialMapList.Length);
                }
                beforeCreateSpecialMapIndex = randNum;

            }

            

            tmpMap = Instantiate(specialMapList[randNum], Vector3.zero, Quaternion.identity);
        }
        else
        //보스 스테이지
        {
            // Boss maps cycle with the block number. For example, with bossMapUnit 10 stage 30
            // gives repeatCount 2, so the index is 2 % bossMapList.Length.
            int repeatCount = (tmpStage / VarList.bossMapUnit) - 1;
            randNum = repeatCount % bossMapList.Length;
            tmpMap = Instantiate(bossMapList[randNum], Vector3.zero, Quaternion.identity);

        }


      
        O_Map tmpMapScript = tmpMap.GetComponent<O_Map>();
        O_Map removeMap = null;
        // Init runs before placement because gapHeightHalf is read just below.
        tmpMapScript.Init();
        if (tmpStage == 1 || nowMap == null)
        {
            soundManager.intro.Play();
            tmpMap.transform.position = Vector3.zero;
        }
        else
        {
            soundManager.nextMap.Play();
            // Stacks the new map directly above the current one. For example, half heights of 10
            // and 12 place it 22 units higher.
            tmpMap.transform.position = nowMap.transform.position + new Vector3(0, nowMap.gapHeightHalf + tmpMapScript.gapHeightHalf, 0);
            removeMap = nowMap;
        }

        // Stops any running camera tweens so an earlier transition cannot fight the new move.
        nowMainCamera.transform.DOKill();
        nowMainCamera.DOKill();

        StartCoroutine(NextStage(tmpMapScript, removeMap, tmpStage));
        // nowMap switches at once, while the coroutine still holds the old map in removeMap so it
        // can hide it later.
        nowMap = tmpMapScript;
    }


    //스테이지가 넘어갈 때 애니매이션
    public IEnumerator NextStage(O_Map nextMapObject, O_Map removeMap, int tmpStage)
    {
        nowMainCamera.transform.DOKill();
        // The old map is hidden only after this one-second move, so both maps are visible while
        // the camera travels.
        nowMainCamera.transform.DOMoveY(nextMapObject.cameraPivot.position.y, 1f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(1f);

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BALL_INACTIVE, this, null);

        if (removeMap != null)
        {
            // The old map is deactivated, not destroyed.
            removeMap.gameObject.SetActive(false);
        }
        nowMainCamera.DOOrthoSize(nextMapObject.cameraSize, 0.2f);

        if (tmpStage % VarList.bossMapUnit == 0)
        {
            StartCoroutine(BossSound());
        }

        yield return new WaitForSeconds(0.2f);

        System.GC.Collect();

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_STAGE_BEFORE, this, tmpStage);
        uIManager.UpdateNowStage(nowStage);
        yield return new WaitForSeconds(0.7f);

        allBlockHp = 0;
        nowAllBlockHp = 0;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_STAGE_HP, this, null);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NEXT_BALL_UI, this, null);
        yield return new WaitForSeconds(0.8f);


        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_CAMERA_RANGE, this, null);




        // isClear is reset only after about 2.7 seconds (1 + 0.2 + 0.7 + 0.8), so clear signals
        // during the transition do not start another Clear.
        isClear = false;
    }



    /// <summary>
    /// Plays the boss sound twice, one second apart.
    /// </summary>
    public IEnumerator BossSound()
    {
        soundManager.bossAppear.Play();
        yield return new WaitForSeconds(1f);
        soundManager.bossAppear.Play();
    }

    /// ===================================================

    // 이벤트에서 호출 (스코어[블럭 체력] 추가)
    void OnAddScore(int param)
    {
        // Each hit lowers the remaining total. For example, 50 minus a hit of 20 leaves 30, and
        // UpdateBlockHp clears the stage once it reaches zero.
        nowAllBlockHp-=param;
        UpdateBlockHp();
    }

    // 이벤트에서 호출 (남아 있는 블록 추가)
    public void InitAllBlockList(Transform param)
    {
        // Called directly, not through OnEvent. Adding the same block twice has no effect.
        if(!remainBlock.Contains(param))
        remainBlock.Add(param);
    }

    // 이벤트에서 호출 (쏜 공 개수 업데이트)
    void OnChangeCountAddBallCount(int param)
    {
        // One ball turns into param balls, for a net change of param - 1. For example, param 3
        // adds 2.
        nowTurnBallCount -= 1;
        nowTurnBallCount += param;
    }

    // 이벤트에서 호출 (쏜 공 생성)
    void OnChangeCountCreateBall(ChangeCountInfo param)
    {
        GameObject tmpBallObject = null;
        // A ballIndex of -1 takes a copy ball; any other value picks the matching deck pool. This
        // method leaves nowTurnBallCount unchanged.
        if (param.ballIndex == -1)
        {
            childBallPool.TryGetNextObject(param.shotPos, Quaternion.identity, out tmpBallObject);
        }
        else
        {
            ballPool[param.ballIndex].TryGetNextObject(param.shotPos, Quaternion.identity, out tmpBallObject);
        }
        O_Ball tmpBallScript = tmpBallObject.GetComponent<O_Ball>();

        tmpBallScript.spriteTrans.localScale = tmpBallScript.firstScale;
        tmpBallObject.transform.localScale = tmpBallScript.firstScale;

        Rigidbody2D tmpBallRigid = tmpBallObject.GetComponent<Rigidbody2D>();
        tmpBallRigid.gravityScale = 0;
        // The ball keeps the velocity passed in, and gravity ends at the normal scale.
        tmpBallRigid.velocity = param.ballVelocity;
        tmpBallRigid.gravityScale = VarList.gravityScale;

    }

    // 입구/출구 추가
    void OnAddInAndOut(int param, O_InAndOut sender)
    {
        if (!inAndOutDic.ContainsKey(param))
        {
            inAndOutDic.Add(param, new List<Transform>());
        }
        // Members are not checked for duplicates, so the same portal can be added twice.
        inAndOutDic[param].Add(sender.transform);
    }

    // 입구/출구 제거
    void OnRemoveInAndOut(int param, O_InAndOut sender)
    {
        // List.Remove takes out only the first matching entry.
        if (inAndOutDic.ContainsKey(param) && inAndOutDic[param].Contains(sender.transform))
        {
            inAndOutDic[param].Remove(sender.transform);
        }
    }
    void OnPlayInAndOut(InAndOutInfo param)
    {
        // The loop finds the entry portal's position in its group. The key must exist, because the
        // dictionary indexer throws KeyNotFoundException for a missing key.
        int tmpNotIndex = 0;
        Transform tmpInAndOut = param.inAndOut;
        int tmpCount = inAndOutDic[param.index].Count;
        for (; tmpNotIndex < tmpCount; tmpNotIndex++)
        {
            if (inAndOutDic[param.index][tmpNotIndex] == tmpInAndOut)
            {
                break;
            }
        }
        // Picks from count - 1 slots and shifts picks at or past the entry up by one, which skips
        // the entry evenly. For example, with 4 portals and the entry at 1, picks 0, 1 and 2
        // become 0, 2 and 3. A group needs at least two portals.
        int rand = UnityEngine.Random.Range(0, tmpCount - 1);

        if (rand >= tmpNotIndex)
        {
            rand++;
        }

        Transform ball = param.ball;
        Rigidbody2D tmpRigid = ball.GetComponent<Rigidbody2D>();

        O_Ball tmpScript = ball.GetComponent<O_Ball>();

        CircleCollider2D tmpAnotherCircle = inAndOutDic[param.index][rand].GetComponent<CircleCollider2D>();
        tmpScript.spriteTrans.DOScale(param.firstScale, 0.1f);
        // The ball appears at the exit with its stored velocity. inAndOutTrans points to the exit
        // collider.
        ball.position = tmpAnotherCircle.transform.position;
        param.ballScript.inAndOutTrans = tmpAnotherCircle;

        tmpRigid.velocity = param.velocity;
        tmpRigid.gravityScale = VarList.gravityScale;
    }

    //메니저에서 호출 (State = NEXT_BALL)
    void OnNextBallGameFlow()
    {
        LoadBall();
    }

    //메니저에서 호출 (DIE_BALL)
    void OnDieBall(bool isReviveBall)
    {
        // The turn ends only when the last ball in play dies; copies and relay balls keep it
        // going.
        nowTurnBallCount--;
        if (nowTurnBallCount <= 0)
        {
            M_GameManager.Instance.isShot = false;
            // A revive happens only for a ball flagged as a revive ball and only once per stage.
            if (isReviveBall && !isReviveDone)
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DIE_REVIVE, this, null);
                soundManager.die.Play();
                isReviveDone = true;
                StartCoroutine(ShotReviveBall());
            }
            else
            {
                ballCount--;
                // Moves to the next deck ball for LoadBallCor. The game ends when no deck balls
                // are left.
                nowBallTurnIndex++;
                if (ballCount > 0)
                {
                    soundManager.die.Play();
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NEXT_BALL_UI, this, null);
                }else
                {
                    soundManager.gameOver.Play();
                    if (!isTutorial)
                    {
                        StartCoroutine(ShowInterstitial(0.5f));
                    }
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAME_OVER, this, null);

                    // Reports the same stage leaderboard and thresholds as Clear, using the stage
                    // that was being played.
                    M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_stage", nowStage);
                    if (nowStage >= 1)
                    {
                        M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_100_SCORE");
                    }
                    if (nowStage >= 10)
                    {
                        M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_1000_SCORE");
                    }
                    if (nowStage >= 30)
                    {
                        M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_3000_SCORE");
                    }
                    if (nowStage >= 50)
                    {
                        M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_5000_SCORE");
                    }
                    if (nowStage >= 100)
                    {
                        M_ThirdPartyManager.Instance.UpdateAchievement("IITAN_10000_SCORE");
                    }

                }
            }
        }
    }

    //전면 광고 삽입
    public IEnumerator ShowInterstitial(float time)
    {
        yield return new WaitForSeconds(time);
        M_ThirdPartyManager.Instance.ShowInterstitialAd();
    }
    /// ===================================================



    // 다음 공 준비
    void LoadBall()
    {
        StartCoroutine(LoadBallCor());
    }

    public IEnumerator LoadBallCor()
    {
        // A normal shot starts a turn with one ball in play.
        nowTurnBallCount = 1;
        yield return new WaitForSeconds(0.3f);


        GameObject nowBallObject = null;
        // The pool index comes from the deck entry at nowBallTurnIndex, which OnDieBall advances.
        ballPool[ballDeck.nowBallDeck[nowBallTurnIndex]].TryGetNextObject(ballBeforePos.position, Quaternion.identity, out nowBallObject);
        O_Ball nowBall = nowBallObject.GetComponent<O_Ball>();
        nowBall.transform.localScale = nowBall.firstScale;
        nowBall.spriteTrans.localScale = nowBall.firstScale;
        shotHead.gameObject.SetActive(true);
        shotHead.transform.position = ballBeforePos.position;
        // While rising with the aim marker, the ball has no gravity and its collider is disabled;
        // this method never turns the collider back on.
        nowBallObject.GetComponent<Rigidbody2D>().gravityScale = 0;
        nowBallObject.GetComponent<Collider2D>().isTrigger = false;
        nowBallObject.GetComponent<Collider2D>().enabled = false;
        
        nowBallObject.transform.DOMoveY(ballFirstPos.position.y, 0.7F);
        shotHead.transform.DOMoveY(ballFirstPos.position.y, 0.7F);
        yield return new WaitForSeconds(0.7f);
        nowBall.spriteTrans.localScale = nowBall.firstScale;

        nowBall.transform.localScale = nowBall.firstScale;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_NOW_BALL, this, nowBallObject);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.TUTORIAL_READY_2, this, null);
        // Sends the bounce value from the user's stored ball info for this deck ball, cast to int.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_BALL_BOUNCE_TO_OBJECT, this, (int)M_DataManager.Instance.dbUser.ballInfo[ballDeck.nowBallDeck[nowBallTurnIndex]].bounce);
    }
    #endregion
}
