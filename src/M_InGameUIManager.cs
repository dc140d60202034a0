/*
 * Drives the in-game UI of one Unity scene. It slides the upgrade, in-app, pause, exit, one-more
 * and game-over panels in and out with DOTween tweens and coroutines, and reacts to game events
 * posted through M_EventManager. Start captures the panels' resting positions, seeds the coin
 * display from M_DataManager and subscribes every handled event to OnEvent. OnEvent switches on
 * the event type to a private handler. A run begins when a start button calls GameStartUI, which
 * slides the upgrade UI away and posts CLICK_START_GAME. During play the class tracks gained
 * coins, stage score and progress, and a return-ball countdown; on GAME_OVER it offers a one-more
 * panel or runs GameOverCor. Handlers share isTutorial, isUpgradePanel, isPossibleChangePanel, the
 * coin pair, the return coroutine handles and Time.timeScale, which pause, the exit popup and the
 * return effect all write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZennoVia;
using DG.Tweening;
using EZObjectPools;
using UnityEngine;
using UnityEngine.UI;
using SA.Analytics.Google;

/// <summary>
/// Implements IEventListener so that OnEvent can be handed to M_EventManager.AddListener in
/// InitEventListener; every event type registered there has a matching case in OnEvent.
/// </summary>
public class M_InGameUIManager : MonoBehaviour, IEventListener
{
    /// <summary>
    /// Pops up through CheckpointText when a cleared stage is a multiple of bossMapUnit and beats
    /// the stored best stage.
    /// </summary>
    public Transform checkPointText;
    /// <summary>
    /// Label appended to VarList.nowVer to form the analytics category in ClickWayPointStart and
    /// ClickGachaInAppPanel. Start assigns it only after its one-frame yield, so it is set by the
    /// time any button can be pressed.
    /// </summary>
    string newOrUpdateString;
    /// <summary>
    /// ActiveUpgradeUi is started in Start one frame before this flag is assigned, but it reads the
    /// flag only after about 0.5 s of waits, so the slide uses the value Start has set.
    /// </summary>
    bool isWayPointStartOpen;

    public O_ClickEffect startButton;
    public O_ClickEffect wayPointStartButton;
    /// <summary>
    /// Only the local x of these two anchors is used: the progress head starts at the top-left x
    /// and OnClearStage lerps it toward the bottom-right x.
    /// </summary>
    public Transform cameraRangeTopLeft;
    public Transform cameraRangeBottomRight;
    public Transform topPanelProgressHead;

    public GameObject noAdsBuyButton;
    public GameObject noAdsGotButton;
    public GameObject doubleCoinBuyButton;
    public GameObject doubleCoinGotButton;
    
    public Transform returnButton;

    /// <summary>
    /// Set by ExecuteReturnCor the first time it runs for a shot and cleared by OnReadyShot(false).
    /// While it is true, a second ExecuteReturnCor skips stopping activeReturnCor.
    /// </summary>
    bool isClickReturn;
    
    M_SoundManager soundManager;

    
    /// <summary>
    /// True until the stored data marks the tutorial complete. Start reads it one frame late. It
    /// locks the gacha and in-app panel changes, forces start mode 0 and enables the tutorial
    /// overlays.
    /// </summary>
    bool isTutorial;

    public ScrollRect upgradeScrollScript;
    public Transform tutorialPanelBefore1;
    public Transform tutorialPanelBefore2;
    public Transform tutorialPanel;
    public Transform handObject;
    public Transform handImage;
    public Transform legendaryBuyPanel;
    /// <summary>
    /// Resting position of the legendary buy panel, captured in SetFirstPos. GameStartUI and
    /// InactiveUpgradeUiGoGacha tween the panel back to it.
    /// </summary>
    private Vector3 legendaryBuyPanelFirstPos;
    public Image spotlight1;
    public Image spotlight2;
    public Image spotlight3;
    public Image spotlight4;
    public GameObject inAppGoGacha;
    public GameObject inAppGoGachaReady;
    public GameObject inAppWink;
    public GameObject inAppHappy;
    public GameObject inAppLove;
    public GameObject inAppHair1;
    public GameObject inAppHair2;
    public GameObject inAppBird;
    public GameObject inAppSpeakBox;
    
    /// <summary>
    /// Guards the looping spotlight, speech-box and bird tweens and the hair and face coroutines,
    /// so that opening the in-app panel again does not stack a second copy of each infinite loop.
    /// </summary>
    bool isInAppPanelTweenPlay;
    
    public Transform uiLeft;
    public Transform uiRight;
    /// <summary>
    /// Width of the UI in world units, from uiLeft to uiRight. The in-app and upgrade panels are
    /// parked one screenWidth to the right or left before they slide to x = 0.
    /// </summary>
    float screenWidth;

    public Transform creditPanel;

    public Transform[] pause3ButtonList;
    /// <summary>
    /// Read by ActiveGameExitControl: closing the exit popup restores Time.timeScale to 1 only
    /// while the pause panel is not open.
    /// </summary>
    bool isPause;
    public Image pausePanel;
    public Transform pauseSoundText;
    public Transform pauseSoundOnButton;
    public Transform pauseSoundOffButton;
    public Transform pauseHomeButton;
    public Transform pausePlayButton;
    public Text pauseBestText;

    public GameObject inAppPanel;
    public Text inAppSpeakText;

    public GameObject upgradePanel;
    /// <summary>
    /// Resting positions filled by SetFirstPos, one per upgrade element. InactiveUpgradeUi and
    /// InactiveUpgradeUiGoGacha tween each element back to its resting position. The lock button
    /// has no slot of its own and reuses upgradeWayPointStartButtonFirstPos.
    /// </summary>
    private Vector3 upgradeBallInfoPanelFirstPos;
    private Vector3 upgradeBallTextFirstPos;
    private Vector3 upgradeScrollFirstPos;
    private Vector3 upgradeDeckFirstPos;
    private Vector3 upgradeWayPointStartButtonFirstPos;
    private Vector3 upgradeStartButtonFirstPos;
    private Vector3 upgradeHomeButtonFirstPos;
    private Vector3 upgradeInAppButtonFirstPos;
    private Vector3 upgradeBackButtonFirstPos;
    private Vector3 coinPanelFirstPos;
    public Transform upgradeBallInfoPanel;
    public Transform upgradeBallText;
    public Transform upgradeScroll;
    public Transform upgradeDeck;
    public Text wayPointStageText;
    public Transform upgradeWayPointStartButton;
    public Transform upgradeWayPointStartButtonLock;
    public Transform upgradeStartButton;
    public Transform upgradeHomeButton;
    public Transform upgradeInAppButton;
    public Transform upgradeBackButton;

    /// <summary>
    /// Target transforms whose local positions are the on-screen spots that ActiveUpgradeUi slides
    /// each upgrade element to.
    /// </summary>
    public Transform upgradeBallInfoPanelPos;
    public Transform upgradeBallTextPos;
    public Transform upgradeScrollPos;
    public Transform upgradeDeckPos;
    public Transform upgradeWayPointStartButtonPos;
    public Transform upgradeStartButtonPos;
    public Transform upgradeHomeButtonPos;
    public Transform upgradeInAppButtonPos;
    public Transform upgradeBackButtonPos;
    public GameObject upgradeBallInfoUpgradeTutorial;

    public Image tutorialGameOverPanel;
    public GameObject tutorialGameOverHandObject;
    public Transform tutorialGameOverHand;
    /// <summary>
    /// GameOverCor picks one of these groups with Random.Range(0, 3), so the array needs at least
    /// three entries, and pops only that group's first child.
    /// </summary>
    public 	Transform[] gameOver3ButtonList;
    public Image gameOverPanel;
    public Text gameOverScoreText;
    public Text gameOverScoreValueText;
    public Transform gameOverLine;
    public Text gameOverBestText;
    public Text gameOverCoinText;

    public GameObject gameOverDoubleCoinText;
    
    public Transform gameOverHomeButton;
    public Transform gameOverReplayButton;
    public Transform gameOverGachaButton;
    public Transform gameOverRewardButton;
    public Transform GameOverCreditButton;

    public Transform gameOverBetterUpgrade;

    public Transform gameOverScoreTextPos;
    public Transform gameOverScoreValueTextPos;
    public Transform gameOverBestTextPos;
    public Transform gameOverCoinTextPos;

    public GameObject gameOverRewardCoin2;
    public GameObject gameOverRewardCoin3;
    public GameObject gameOverRewardCoin4;
    public GameObject gameOverRewardGacha;
    public Text rewardGetCoinAmount;
    public Button rewardButton;
    public GameObject rewardGetCoinIcon;
    public GameObject rewardGetCoinGotCoin;

    public Transform bossIcon;

    public GameObject topPanelBack;
    public Transform topPanelLine;
    public Transform topPanelHp;
    public Transform socreTextTrans;
    public Transform pauseButton;
    public Transform coinPanel;

    public Transform socreTextMovePos;
    public Transform pauseButtonMovePos;
    public Transform coinPanelMovePos;
    public Transform upgradeCoinPanelPos;

    public Text coinText;
    /// <summary>
    /// Real coin total, seeded from dbUser.nowCoin in Start and raised by OnGainCoin. markCoin is
    /// the number currently drawn, and Update walks it toward realCoin.
    /// </summary>
    int realCoin;
    int markCoin;

    public Transform coinUiTrans;

    public Image allBlockHpGauge;
    public Text stageText;

    bool isSoundMute;

    /// <summary>
    /// Current stage, written only by UpdateNowStage. OnClearStage, GameOverCor and the score
    /// labels read it.
    /// </summary>
    int nowStage;

    /// <summary>
    /// Coins gained in the current run. GameStartUI zeroes it, except in mode 2, where the carried
    /// one-more coins are restored. GameOverCor bases the coin reward on it.
    /// </summary>
    public int nowGainCoin;

    public GameObject beforeStagePanel;
    public Image beforeStageBackImage;
    public Image beforeStageCoinImage;
    public Text beforeStageStageText;
    public Text beforeStageCoinText;

    public GameObject noAdsPopUpPanel;

    /// <summary>
    /// The two tutorial drag steps. OnTutorialReady1 may set the first only while both are false,
    /// and OnTutorialReady1_2 may set the second only after the first. ClickStartGame in tutorial
    /// waits for both.
    /// </summary>
    bool tutorialDragComple1;
    bool tutorialDragComple2;

    public O_ClickEffect startButtonEffect;

    /// <summary>
    /// Makes OnTutorialReady2 show the shot tutorial panel only once per scene.
    /// </summary>
    bool isCompleShotTutorial;
    
    public Scrollbar upgradeScrollbar;
    
    public GameObject inappLvPanelBall18;
    public GameObject inappLvPanelBall19;
    public GameObject inappLvPanelBall20;
    public GameObject inappLvPanelBall21;
    public GameObject inappLvPanelBall22;
    public GameObject inappLvPanelBall23;
    
    public GameObject inappGetPanelBall18;
    public GameObject inappGetPanelBall19;
    public GameObject inappGetPanelBall20;
    public GameObject inappGetPanelBall21;
    public GameObject inappGetPanelBall22;
    public GameObject inappGetPanelBall23;

    /// <summary>
    /// True while the upgrade page is the visible one. ClickInAppPanel requires true and sets it
    /// false, ClickInUpgradePanel requires false and sets it true, and ClickStartGame acts only
    /// while it is true.
    /// </summary>
    private bool isUpgradePanel = true;

    /// <summary>
    /// Cleared by GameStartUI, after which ClickInAppPanel and ClickGacha do nothing for the rest
    /// of the scene.
    /// </summary>
    private bool isPossibleChangePanel = true;

    /// <summary>
    /// Handle of whichever face coroutine is running. Wink and HappyOrLove hand off to each other
    /// and reassign it, so GameStartUI and AnotherFace can stop the current one.
    /// </summary>
    private Coroutine faceCor;
    private Coroutine hairCor;

    /// <summary>
    /// Out slot for hpTextPool.TryGetNextObject, reused by each OnCreateBlockHpText call.
    /// </summary>
    GameObject nowPoolObject;

    public EZObjectPool hpTextPool;

    public GameObject gameExitPanel;
    public GameObject gameExitPopUp;
    /// <summary>
    /// Tracks whether the exit popup is open so that Escape or the popup buttons toggle it.
    /// </summary>
    bool isExitPopUp;

    public Transform oneMoreContinueText;
    public Image oneMorePanel;
    public Transform oneMorePopUp;

    /// <summary>
    /// Coin reward picked in GameOverCor: the run's coins, or double for index 2. OnVideoReward
    /// pays it through GAIN_COIN.
    /// </summary>
    private int rewardCoinAmount;

    /// <summary>
    /// activeReturnCor runs the countdown and executeReturnCor runs the return effect. Stage clear,
    /// game over, revive and next ball each stop both handles and shrink the return button.
    /// </summary>
    private Coroutine activeReturnCor;
    private Coroutine executeReturnCor;
    
    public Text returnTimerText;
    public Image returnTimerImage;

    /// <summary>
    /// Seconds left on the return countdown, reloaded from VarList.returnTimer each time the return
    /// button appears.
    /// </summary>
    private int returnTimer;


    /// <summary>
    /// Called once from Start. Each AddListener routes one event type to OnEvent, which must keep a
    /// case for every type listed here.
    /// </summary>
    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.READY_SHOT, OnEvent);
       M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_BLOCK_HP_TEXT, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SET_COIN_UI_TRANS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GAIN_COIN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.VIDEO_REWARD, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.TUTORIAL_READY_1, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.TUTORIAL_READY_1_2, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.TUTORIAL_READY_2, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.TUTORIAL_READY_3, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.END_INTERSTITIAL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BUY_COIN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.NEXT_BALL_UI, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CLEAR_STAGE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_STAGE_BEFORE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DIE_REVIVE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BUY_NO_ADS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BUY_DOUBLE_COIN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, OnEvent);
    }

    /// <summary>
    /// Unboxes param to the type each handler expects: int for CLEAR_STAGE, GAIN_COIN,
    /// INIT_STAGE_BEFORE and BUY_IN_APP_BALL_ACTIVE, bool for READY_SHOT, Vector3 for
    /// CREATE_BLOCK_HP_TEXT, and O_Coin for SET_COIN_UI_TRANS. A mismatched type throws an
    /// InvalidCastException. CREATE_BLOCK_HP_TEXT also needs the sender to be an O_Block. Types
    /// without a case fall through and do nothing.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.VIDEO_REWARD:
                OnVideoReward();
                break;
            case EnumList.EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;
            case EnumList.EVENT_TYPE.CLEAR_STAGE:
                OnClearStage((int)param);
                break;
            case EnumList.EVENT_TYPE.NEXT_BALL_UI:
                OnNextBallUi();
                break;
            case EnumList.EVENT_TYPE.READY_SHOT:
                OnReadyShot((bool)param);
                break;
            case EnumList.EVENT_TYPE.CREATE_BLOCK_HP_TEXT:
                OnCreateBlockHpText((Vector3)param, (O_Block)sender);
                break;
            case EnumList.EVENT_TYPE.SET_COIN_UI_TRANS:
                OnSetCoinUiTrans((O_Coin) param);
                break;
            case EnumList.EVENT_TYPE.GAIN_COIN:
                OnGainCoin((int)param);
                break;
            case EnumList.EVENT_TYPE.TUTORIAL_READY_1:
                OnTutorialReady1();
                break;
            case EnumList.EVENT_TYPE.TUTORIAL_READY_1_2:
                OnTutorialReady1_2();
                break;
            case EnumList.EVENT_TYPE.TUTORIAL_READY_2:
                OnTutorialReady2();
                break;
            case EnumList.EVENT_TYPE.TUTORIAL_READY_3:
                OnTutorialReady3();
                break;
            case EnumList.EVENT_TYPE.END_INTERSTITIAL:
                OnEndInterstitial();
                break;
            case EnumList.EVENT_TYPE.BUY_COIN:
                OnBuyCoin();
                break;
            case EnumList.EVENT_TYPE.INIT_STAGE_BEFORE:
                OnInitStageBefore((int)param);
                break;
            case EnumList.EVENT_TYPE.DIE_REVIVE:
                OnDieRevive();
                break;
            case EnumList.EVENT_TYPE.BUY_NO_ADS:
                OnBuyNoAds();
                break;
            case EnumList.EVENT_TYPE.BUY_DOUBLE_COIN:
                OnBuyDoubleCoin();
                break;
            case EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE:
                OnBuyInAppBallActive((int)param);
                break;
        }
    }

    /// <summary>
    /// After a no-ads purchase it closes the no-ads popup and swaps the in-app buy button for the
    /// owned marker.
    /// </summary>
    private void OnBuyNoAds()
    {
        ControlNoAdsPanel(false);
        noAdsBuyButton.SetActive(false);
        noAdsGotButton.SetActive(true);
    }

    private void OnBuyDoubleCoin()
    {
        doubleCoinBuyButton.SetActive(false);
        doubleCoinGotButton.SetActive(true);
    }

    /// <summary>
    /// The ball index in param is not used; every one of the six in-app ball panels is recomputed
    /// from the stored ball levels.
    /// </summary>
    private void OnBuyInAppBallActive(int param)
    {
        UpdateGetPanel();
    }

    void OnInitStageBefore(int param)
    {
        StartCoroutine(InitStageBefore(param));
    }

    /// <summary>
    /// The zero-duration fades and scales reset the panel each time, because the previous call left
    /// every piece faded to 0. The coin line reads stageStartGainCoin + stage * stageUnitGainCoin;
    /// for example a start of 10, a unit of 5 and stage 3 give "= 25". The pieces pop in over about
    /// 0.14 s, hold 1.5 s, fade for 0.5 s, and then the panel is deactivated. All waits use scaled
    /// time, so a pause stretches the sequence.
    /// </summary>
    public IEnumerator InitStageBefore(int param)
    {
        beforeStageCoinImage.DOFade(1, 0);
        beforeStageStageText.DOFade(1, 0);
        beforeStageCoinText.DOFade(1, 0);
        beforeStageBackImage.DOFade(0.8f, 0);
        // Y is collapsed to 0 so that DOScaleY below grows the backdrop vertically. Only Y is
        // tweened back to 1.
        beforeStageBackImage.transform.DOScale(new Vector3(1, 0, 0), 0);
        beforeStageStageText.transform.DOScale(0, 0);
        beforeStageCoinText.transform.DOScale(0, 0);

        beforeStageStageText.text = "STAGE " + param;
        beforeStageCoinText.text = "= " + (VarList.stageStartGainCoin + param * VarList.stageUnitGainCoin).ToString();
        
        beforeStagePanel.SetActive(true);

        beforeStageBackImage.transform.DOScaleY(1, 0.1f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.07f);
        beforeStageStageText.transform.DOScale(1, 0.1f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.07f);
        beforeStageCoinText.transform.DOScale(1, 0.1f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(1.5f);
        
        beforeStageStageText.DOFade(0, 0.5f);
        beforeStageCoinText.DOFade(0, 0.5f);
        beforeStageBackImage.DOFade(0, 0.5f);
        beforeStageCoinImage.DOFade(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        
        beforeStagePanel.SetActive(false);
    }

    /// <summary>
    /// The go-to-gacha badge is shown only when the coin total covers one gacha pull, the same test
    /// ClickInAppPanel makes. DOKill and the scale reset stop a new infinite punch loop from
    /// stacking on an older one.
    /// </summary>
    void OnBuyCoin()
    {
        if (M_DataManager.Instance.dbUser.nowCoin >= VarList.gacha1Coin)
        {
            inAppGoGacha.SetActive(true);
            
            inAppGoGachaReady.transform.DOKill();
            inAppGoGachaReady.transform.localScale = Vector3.one;
            inAppGoGachaReady.transform.DOPunchScale(Vector3.one * 0.25f, 1, 1).SetLoops(-1);
        }
        else
        {
            inAppGoGacha.SetActive(false);
        }
    }
    
    /// <summary>
    /// Counts finished interstitials on M_GameManager and shows the no-ads popup once the count
    /// reaches VarList.noAdsPopUpCount, then restarts the count. With a limit of 3 the popup
    /// appears after every third interstitial.
    /// </summary>
    void OnEndInterstitial()
    {
        M_GameManager.Instance.noAdsPopUpCount++;
        if(M_GameManager.Instance.noAdsPopUpCount >= VarList.noAdsPopUpCount)
        {
            M_GameManager.Instance.noAdsPopUpCount = 0;
            ControlNoAdsPanel(true);
        }
    }

    public void ControlNoAdsPanel(bool isActive)
    {
        if (isActive)
        {
            noAdsPopUpPanel.SetActive(true);
        }
        else
        {
            noAdsPopUpPanel.SetActive(false);
        }
    }

    /// <summary>
    /// First tutorial step: it acts only while neither drag flag is set, swapping the first
    /// tutorial hint for the second.
    /// </summary>
    void OnTutorialReady1()
    {
        if (isTutorial)
        {
            if (!tutorialDragComple1 && !tutorialDragComple2)
            {
                tutorialDragComple1 = true;
                tutorialPanelBefore1.gameObject.SetActive(false);
                tutorialPanelBefore2.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Second step: it needs the first flag and not the second. It re-enables the start button
    /// effect that Start disabled for the tutorial and starts the looping hand punch that points at
    /// the start button.
    /// </summary>
    void OnTutorialReady1_2()
    {
        if (isTutorial)
        {
            if (tutorialDragComple1 && !tutorialDragComple2)
            {
                startButtonEffect.enabled = true;
                tutorialDragComple2 = true;
                tutorialPanelBefore2.gameObject.SetActive(false);
                handObject.gameObject.SetActive(true);
                handImage.DOPunchScale(Vector3.one * 0.2f, 1.5f, 1).SetLoops(-1);
            }
        }
    }

    /// <summary>
    /// Shows the shot tutorial panel on the first call only. OnTutorialReady3 hides it again.
    /// </summary>
    void OnTutorialReady2()
    {
        if (isTutorial)
        {
            if (!isCompleShotTutorial)
            {
                isCompleShotTutorial = true;
                tutorialPanel.gameObject.SetActive(true);
            }
        }
    }

    void OnTutorialReady3()
    {
        if (isTutorial)
        {
            tutorialPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Must run before anything tweens these elements away, because the Inactive coroutines return
    /// them to the positions captured here. Start calls it before ActiveUpgradeUi begins moving
    /// them. coinPanelFirstPos is used only by InactiveUpgradeUiGoGacha.
    /// </summary>
    void SetFirstPos()
    {
        legendaryBuyPanelFirstPos = legendaryBuyPanel.localPosition;
        coinPanelFirstPos = coinPanel.localPosition;
        upgradeBackButtonFirstPos = upgradeBackButton.localPosition;
        upgradeBallInfoPanelFirstPos = upgradeBallInfoPanel.localPosition;
        upgradeBallTextFirstPos = upgradeBallText.localPosition;
        upgradeScrollFirstPos = upgradeScroll.localPosition;
        upgradeDeckFirstPos = upgradeDeck.localPosition;
        upgradeWayPointStartButtonFirstPos = upgradeWayPointStartButton.localPosition;
        upgradeStartButtonFirstPos = upgradeStartButton.localPosition;
        upgradeHomeButtonFirstPos = upgradeHomeButton.localPosition;
        upgradeInAppButtonFirstPos = upgradeInAppButton.localPosition;
    }

    /// <summary>
    /// Ball slots 18 through 23 are the in-app balls, so ballLevel needs at least 24 entries. Level
    /// 0 shows that ball's "get" panel and any other level shows its level panel, so exactly one of
    /// each pair is active afterwards.
    /// </summary>
    void UpdateGetPanel()
    {
        M_DataManager myDb = M_DataManager.Instance;
        
        if (myDb.dbUser.ballLevel[18] == 0)
        {
            inappLvPanelBall18.SetActive(false);
            inappGetPanelBall18.SetActive(true);
        }
        else
        {
            inappLvPanelBall18.SetActive(true);
            inappGetPanelBall18.SetActive(false);
        }
        if (myDb.dbUser.ballLevel[19] == 0)
        {
            inappLvPanelBall19.SetActive(false);
            inappGetPanelBall19.SetActive(true);
        }
        else
        {
            inappLvPanelBall19.SetActive(true);
            inappGetPanelBall19.SetActive(false);
        }
        if (myDb.dbUser.ballLevel[20] == 0)
        {
            inappLvPanelBall20.SetActive(false);
            inappGetPanelBall20.SetActive(true);
        }
        else
        {
            inappLvPanelBall20.SetActive(true);
            inappGetPanelBall20.SetActive(false);
        }
        if (myDb.dbUser.ballLevel[21] == 0)
        {
            inappLvPanelBall21.SetActive(false);
            inappGetPanelBall21.SetActive(true);
        }
        else
        {
            inappLvPanelBall21.SetActive(true);
            inappGetPanelBall21.SetActive(false);
        }
        if (myDb.dbUser.ballLevel[22] == 0)
        {
            inappLvPanelBall22.SetActive(false);
            inappGetPanelBall22.SetActive(true);
        }
        else
        {
            inappLvPanelBall22.SetActive(true);
            inappGetPanelBall22.SetActive(false);
        }
        if (myDb.dbUser.ballLevel[23] == 0)
        {
            inappLvPanelBall23.SetActive(false);
            inappGetPanelBall23.SetActive(true);
        }
        else
        {
            inappLvPanelBall23.SetActive(true);
            inappGetPanelBall23.SetActive(false);
        }
    }

    /// <summary>
    /// Slides the upgrade elements to their on-screen targets in a stagger: the back button, coin
    /// panel and title first, then the deck, info panel and scroll 0.1 s apart, then the buttons.
    /// About 1.1 s of waits pass before the tutorial hint appears. The isHolyDragTutorial flag on
    /// M_GameManager is consumed here: the scrollbar is set to 0 once and the flag is cleared.
    /// </summary>
    public IEnumerator ActiveUpgradeUi()
    {
        if (M_GameManager.Instance.isHolyDragTutorial)
        {
            M_GameManager.Instance.isHolyDragTutorial = false;
            upgradeScrollbar.value = 0;
        }
        
        // 스크롤 턴
        upgradeBackButton.DOLocalMove(upgradeBackButtonPos.localPosition, 0.5f).SetEase(Ease.OutBack);
        coinPanel.DOLocalMove(upgradeCoinPanelPos.localPosition, 0.5f).SetEase(Ease.OutBack);
        upgradeBallText.DOLocalMove(upgradeBallTextPos.localPosition, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        upgradeDeck.DOLocalMove(upgradeDeckPos.localPosition, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        upgradeBallInfoPanel.DOLocalMove(upgradeBallInfoPanelPos.localPosition, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        upgradeScroll.DOLocalMove(upgradeScrollPos.localPosition, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.2f);

        // 버튼 턴
        if (isWayPointStartOpen)
        {
            upgradeWayPointStartButton.DOLocalMove(upgradeWayPointStartButtonPos.localPosition, 0.3f).SetEase(Ease.OutBack);
        }
        else
        {
            upgradeWayPointStartButtonLock.DOLocalMove(upgradeWayPointStartButtonPos.localPosition, 0.3f).SetEase(Ease.OutBack);
        }
        
        yield return new WaitForSeconds(0.1f);
        upgradeHomeButton.DOLocalMove(upgradeHomeButtonPos.localPosition, 0.3f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        upgradeStartButton.DOLocalMove(upgradeStartButtonPos.localPosition, 0.3f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        upgradeInAppButton.DOLocalMove(upgradeInAppButtonPos.localPosition, 0.3f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(0.3f);
        
        // In tutorial, the upgrade hint and the first drag prompt appear only after every element
        // has arrived; outside tutorial the hint is forced off.
        if (isTutorial)
        {
            upgradeBallInfoUpgradeTutorial.SetActive(true);
            tutorialPanelBefore1.gameObject.SetActive(true);
        }
        else
        {
            upgradeBallInfoUpgradeTutorial.SetActive(false);
        }
    }
    
    /// <summary>
    /// Reverses ActiveUpgradeUi toward the captured resting positions with an InBack ease. The coin
    /// panel is left alone because GameStartUI moves it to its in-game spot. About 1.07 s of waits
    /// pass before upgradePanel is deactivated.
    /// </summary>
    public IEnumerator InactiveUpgradeUi()
    {
        // 스크롤 턴
        upgradeBackButton.DOLocalMove(upgradeBackButtonFirstPos, 0.5f).SetEase(Ease.InBack);
        upgradeBallText.DOLocalMove(upgradeBallTextFirstPos, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeDeck.DOLocalMove(upgradeDeckFirstPos, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeBallInfoPanel.DOLocalMove(upgradeBallInfoPanelFirstPos, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeScroll.DOLocalMove(upgradeScrollFirstPos, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.2f);

        // 버튼 턴
        upgradeHomeButton.DOLocalMove(upgradeHomeButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeStartButton.DOLocalMove(upgradeStartButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeInAppButton.DOLocalMove(upgradeInAppButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.07f);
        if (isWayPointStartOpen)
        {
            upgradeWayPointStartButton.DOLocalMove(upgradeWayPointStartButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        }
        else
        {
            upgradeWayPointStartButtonLock.DOLocalMove(upgradeWayPointStartButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        }

        yield return new WaitForSeconds(0.3f);
        
        upgradePanel.SetActive(false);
    }
    
    /// <summary>
    /// Endless blink loop: the wink face shows for 0.2 s every 3.2 s. It ends only when stopped
    /// through faceCor.
    /// </summary>
    public IEnumerator Wink()
    {
        while (true)
        {
            inAppWink.SetActive(true);
            yield return new WaitForSeconds(0.2f);
            inAppWink.SetActive(false);
            yield return new WaitForSeconds(3);
        }
    }

    /// <summary>
    /// Expects faceCor to hold a running face coroutine, which ClickInAppPanel starts the first
    /// time the panel opens. The new face coroutine is stored back in faceCor so it can be stopped
    /// later.
    /// </summary>
    public void AnotherFace()
    {
        StopCoroutine(faceCor);
        // The stopped face never hides its own image, so every face is hidden here.
        inAppWink.SetActive(false);
        inAppHappy.SetActive(false);
        inAppLove.SetActive(false);
        faceCor = StartCoroutine(HappyOrLove());
    }

    /// <summary>
    /// Random.Range(0, 2) on ints returns 0 or 1, so happy and love are equally likely. After 3 s
    /// it restarts Wink and puts the new handle in faceCor, so the handle follows the running face.
    /// </summary>
    public IEnumerator HappyOrLove()
    {
        int randomNum = UnityEngine.Random.Range(0, 2);
        if (randomNum == 0)
        {
            inAppHappy.SetActive(true);
            yield return new WaitForSeconds(3);
            inAppHappy.SetActive(false);
        }
        else
        {
            inAppLove.SetActive(true);
            yield return new WaitForSeconds(3);
            inAppLove.SetActive(false);
        }
        
        faceCor = StartCoroutine(Wink());
    }
    
    /// <summary>
    /// Each pass adds ±20 degrees over 0.2 s with four yoyo loops. An even loop count ends where it
    /// began, so after 0.8 s the hair is back at rest, and a new pass starts every 2 s.
    /// </summary>
    public IEnumerator RotateHair()
    {
        while (true)
        {
            inAppHair1.transform.DORotate(new Vector3(0,0,20), 0.2f, RotateMode.LocalAxisAdd).SetLoops(4, LoopType.Yoyo);
            inAppHair2.transform.DORotate(new Vector3(0,0,-20), 0.2f, RotateMode.LocalAxisAdd).SetLoops(4, LoopType.Yoyo);
            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Acts only outside tutorial, before the game starts and while the upgrade page is showing. It
    /// syncs the ball panels, the double-coin and no-ads buttons and the gacha badge with stored
    /// data. It starts the decorative loops on the first open only, picks a random speech line,
    /// then parks the in-app panel one screenWidth to the right and slides both panels left. The
    /// upgrade panel is deactivated when its tween completes.
    /// </summary>
    public void ClickInAppPanel()
    {
        UpdateGetPanel();
        
        if (!isTutorial)
        {
            if (isPossibleChangePanel)
            {
                if (isUpgradePanel)
                {
                    if (M_DataManager.Instance.dbUser.isBuyDoubleCoin)
                    {
                        doubleCoinBuyButton.SetActive(false);
                        doubleCoinGotButton.SetActive(true);
                    }
                    else
                    {
                        doubleCoinBuyButton.SetActive(true);
                        doubleCoinGotButton.SetActive(false);
                    }

                    if (M_DataManager.Instance.dbUser.isBuyNoAds)
                    {
                        noAdsBuyButton.SetActive(false);
                        noAdsGotButton.SetActive(true);
                    }
                    else
                    {
                        noAdsBuyButton.SetActive(true);
                        noAdsGotButton.SetActive(false);
                    }
            
                    if (M_DataManager.Instance.dbUser.nowCoin >= VarList.gacha1Coin)
                    {
                        inAppGoGacha.SetActive(true);
                        
                        inAppGoGachaReady.transform.DOKill();
                        inAppGoGachaReady.transform.localScale = Vector3.one;
                        inAppGoGachaReady.transform.DOPunchScale(Vector3.one * 0.25f, 1, 1).SetLoops(-1);
                    }
                    else
                    {
                        inAppGoGacha.SetActive(false);
                    }
                    
                    soundManager.click.Play();
                    
                    isUpgradePanel = false;
                    
                
                    if(!isInAppPanelTweenPlay)
                    {
                        spotlight1.DOFade(0.1f, 1).SetLoops(-1, LoopType.Yoyo);
                        spotlight2.DOFade(0.1f, 1).SetLoops(-1, LoopType.Yoyo);
                        spotlight3.DOFade(0.3f, 0.8f).SetLoops(-1, LoopType.Yoyo);
                        spotlight4.DOFade(0.3f, 0.8f).SetLoops(-1, LoopType.Yoyo);
                        hairCor = StartCoroutine(RotateHair());
                        faceCor = StartCoroutine(Wink());
                        inAppSpeakBox.transform.DOPunchScale(Vector3.one * 0.05f, 1.5f, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                        inAppBird.transform.DORotate(new Vector3(0,0,-40), 1, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Yoyo);
                        isInAppPanelTweenPlay = true;
                    }

                    // Random.Range with int bounds excludes the upper bound, so the index covers
                    // the speech array from first to last entry.
                    inAppSpeakText.text = VarList.inAppPanelSpeak[UnityEngine.Random.Range(0, VarList.inAppPanelSpeak.Length)];
                
                    inAppPanel.transform.DOMoveX(screenWidth, 0);
                    inAppPanel.SetActive(true);
                    
                    inAppPanel.transform.DOMoveX(0, 0.5f).SetEase(Ease.InBack);
                    upgradePanel.transform.DOMoveX(-screenWidth, 0.5f).SetEase(Ease.InBack)
                        .OnComplete(() =>
                        {
                            upgradePanel.SetActive(false);
                        });
                }
            }
        }
        
    }

    /// <summary>
    /// Mirror of ClickInAppPanel. The upgrade panel is parked one screenWidth to the left and both
    /// panels slide right. Unlike the in-app click it checks neither tutorial nor
    /// isPossibleChangePanel, only that the in-app page is showing.
    /// </summary>
    public void ClickInUpgradePanel()
    {
        if (!isUpgradePanel)
        {
            soundManager.click.Play();
            
            isUpgradePanel = true;
        
            upgradePanel.transform.DOMoveX(-screenWidth, 0);
            upgradePanel.SetActive(true);
        
            upgradePanel.transform.DOMoveX(0, 0.5f).SetEase(Ease.InBack);
            inAppPanel.transform.DOMoveX(screenWidth, 0.5f).SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    inAppPanel.SetActive(false);
                });
        }
    }
    
    /// <summary>
    /// param selects the start mode handed to GameStartUI: 2 carries the one-more coins (Start uses
    /// it), 1 is the waypoint start, and the normal button passes its own value. In tutorial the
    /// mode is forced to 0 and nothing happens until both drag steps are done. Disabling the
    /// waypoint button stops both starts from firing.
    /// </summary>
    public void ClickStartGame(int param)
    {
        if (isTutorial)
        {
            if (tutorialDragComple1 && tutorialDragComple2)
            {
                if (isUpgradePanel)
                {
                    StartGameEffect(startButton);
                    wayPointStartButton.isActive = false;
                    wayPointStartButton.GetComponent<Button>().interactable = false;
                    soundManager.click.Play();
                    StartCoroutine(GameStartUI(0));
                }
            }
        }
        else
        {
            if (isUpgradePanel)
            {
                StartGameEffect(startButton);
                wayPointStartButton.isActive = false;
                wayPointStartButton.GetComponent<Button>().interactable = false;
                soundManager.click.Play();
                StartCoroutine(GameStartUI(param));
            }
        }
    }

    /// <summary>
    /// Kills any running scale tween and resets to firstScale before the punch, so repeated clicks
    /// do not compound the scale. Buttons marked isOnce are then disabled so the start cannot run
    /// twice.
    /// </summary>
    void StartGameEffect(O_ClickEffect button)
    {
        button.transform.DOKill();
        button.transform.localScale = Vector3.one * button.firstScale;
        button.transform.DOPunchScale(Vector3.one * button.effectAmount * button.firstScale, button.effectTime, 1);

        if (button.isOnce)
        {
            button.isActive = false;
            button.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Mode 2 restores the coins banked on M_GameManager and consumes them; every other mode starts
    /// the run at 0 coins. The in-app loops and face and hair coroutines are stopped because that
    /// panel will not come back this scene. CONVERT_BALL_DECK_LIST is posted before
    /// CLICK_START_GAME. In mode 2 the upgrade panel is already inactive, so the slide-out and its
    /// 1 s wait are skipped.
    /// </summary>
    public IEnumerator GameStartUI(int param)
    {
        if (param == 2)
        {
            nowGainCoin = M_GameManager.Instance.oneMoreNowCoin;
            M_GameManager.Instance.oneMoreNowCoin = 0;
        }
        else
        {
            nowGainCoin = 0;
        }
        
        isPossibleChangePanel = false;
        
        handImage.DOKill();
        handObject.gameObject.SetActive(false);
        legendaryBuyPanel.DOLocalMove(legendaryBuyPanelFirstPos, 0.5f).SetEase(Ease.InBack);

        spotlight1.DOKill();
        spotlight2.DOKill();
        spotlight3.DOKill();
        spotlight4.DOKill();
        if (faceCor != null)
        {
            StopCoroutine(faceCor);
        }

        if (hairCor != null)
        {
            StopCoroutine(hairCor);
        }
        
        inAppSpeakBox.transform.DOKill();
        inAppBird.transform.DOKill();
        
       M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CONVERT_BALL_DECK_LIST, this);
       
       if (param != 2)
       {
           StartCoroutine(InactiveUpgradeUi());
           yield return new WaitForSeconds(1);
       }
       
       M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CLICK_START_GAME, this, param);
       
        // The top bar appears once the game has started: the progress head returns to the left
        // end, and the hp bar, line and boss icon scale in over 0.2 s.
        topPanelProgressHead.DOLocalMoveX(cameraRangeTopLeft.localPosition.x, 0.2f);
        topPanelBack.SetActive(true);
        topPanelHp.DOScaleX(1, 0.2f);
        topPanelLine.DOScaleX(1, 0.2f);
        bossIcon.DOScale(1, 0.2f);
        
        coinPanel.DOLocalMove(coinPanelMovePos.localPosition, 0.5f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(0.2f);
        
        // 제목 이동
        socreTextTrans.DOLocalMove(socreTextMovePos.localPosition, 0.5f).SetEase(Ease.OutBack);
        
        // 설정 버튼 출력
        pauseButton.DOLocalMove(pauseButtonMovePos.localPosition, 0.5f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(0.2f);
    }
    
    /// <summary>
    /// Fraction of the stage's total block hp already removed. For example allHp 200 and nowHp 50
    /// give 150 / 200 = 0.75, which feeds UpdateScore.
    /// </summary>
    public int UpdateBlockHp(int nowHp, int allHp, int nowStage)
    {
        float tmpGauge = (allHp - nowHp) / (float) allHp;
        return UpdateScore(nowStage, tmpGauge);
    }

    /// <summary>
    /// Score is full units for cleared stages plus a truncated share of the current one. With
    /// stageScoreUnit 50, stage 3 and gauge 0.75 that is 2 * 50 + (int)37.5 = 137, which is shown
    /// and returned.
    /// </summary>
    public int UpdateScore(int nowStage, float tmpGauge)
    {
        int clearedStageScore = (nowStage - 1) * VarList.stageScoreUnit;
        int nowStageScore = (int) (tmpGauge * VarList.stageScoreUnit);
        int tmpScore = clearedStageScore + nowStageScore;
        
        stageText.text =  tmpScore.ToString();

        return tmpScore;
    }

    /// <summary>
    /// Writes the stage number into the same label UpdateScore uses, so the label shows whichever
    /// of the two ran last.
    /// </summary>
    public void UpdateNowStage(int param)
    {
        nowStage = param;
        
        stageText.text =  nowStage.ToString();
    }

    /// <summary>
    /// Both counters grow by the same amount: nowGainCoin for this run's rewards and realCoin for
    /// the total, which is posted as the new stored coin count. Update animates the label toward
    /// realCoin.
    /// </summary>
    private void OnGainCoin(int param)
    {
        nowGainCoin += param;
        realCoin += param;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN, this, realCoin);
    }

    private void OnSetCoinUiTrans(O_Coin param)
    {
        param.SetCoinUiTrans(coinUiTrans);
    }

    /// <summary>
    /// Takes a text object from the pool at the block's x and y with z forced to 0. The scale is
    /// reset to 1 because a reused object keeps the transform of its previous use. The Text
    /// component is handed to the block that posted the event.
    /// </summary>
    private void OnCreateBlockHpText(Vector3 param, O_Block sender)
    {
        hpTextPool.TryGetNextObject(new Vector3(param.x, param.y, 0),  Quaternion.identity, out nowPoolObject);
        nowPoolObject.transform.localScale = Vector3.one;
        sender.SetText(nowPoolObject.GetComponent<Text>());
    }
    
    /// <summary>
    /// Toggles the exit popup. Opening freezes time. Closing restores normal time only while not
    /// paused, so closing it over the pause panel leaves the game frozen. Update calls this on
    /// every Escape press.
    /// </summary>
    public void ActiveGameExitControl()
    {
        if (!isExitPopUp)
        {
            gameExitPanel.SetActive(true);
        
            Time.timeScale = 0;
        
            isExitPopUp = true;
        }
        else
        {
            gameExitPanel.SetActive(false);
        
            if (!isPause)
            {
                Time.timeScale = 1;
            }
        
            isExitPopUp = false;
        }
    }

    /// <summary>
    /// Declining the continue offer closes the one-more panel and goes on to the normal game-over
    /// sequence.
    /// </summary>
    public void ClickCloseOneMorePanel()
    {
        ActiveOneMoreControl(false);
        StartCoroutine(GameOverCor());
    }

    /// <summary>
    /// Opening runs the staged ActiveOneMorePanel. Closing shrinks the text and popup and fades the
    /// backdrop over 0.1 s, deactivating it when the fade completes.
    /// </summary>
    void ActiveOneMoreControl(bool isActive)
    {
        if (isActive)
        {
            StartCoroutine(ActiveOneMorePanel());
        }
        else
        {
            oneMoreContinueText.DOScale(0, 0.1f);
            oneMorePopUp.DOScaleY(0, 0.1f);
            oneMorePanel.DOFade(0, 0.1f).OnComplete(() =>
            {
                oneMorePanel.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// The zero-duration tweens reset the panel to transparent and the pieces to zero scale, so
    /// each opening starts from nothing. The backdrop then fades to 0.95 while the text and popup
    /// pop in 0.1 s apart.
    /// </summary>
    public IEnumerator ActiveOneMorePanel()
    {
        oneMorePanel.gameObject.SetActive(true);
        oneMoreContinueText.DOScale(0, 0);
        oneMorePopUp.DOScaleY(0, 0);
        oneMorePanel.DOFade(0, 0);
        
        oneMorePanel.DOFade(0.95f, 0.3f);
        
        yield return new WaitForSeconds(0.1f);
        
        oneMoreContinueText.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(0.1f);
        
        oneMorePopUp.DOScaleY(1, 0.3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// false closes the exit popup through the toggle, which assumes it is open, and true quits the
    /// application.
    /// </summary>
    public void ClickExit(bool isExit)
    {
        if (!isExit)
        {
            ActiveGameExitControl();
        }
        else
        {
            Application.Quit();
        }
    }
    
    void Update()
    {
        if (Input.GetKeyDown (KeyCode.Escape)) 
        {
            ActiveGameExitControl();
        }
        
        if(markCoin != realCoin)
        {
            // Lerp eases the shown coin count toward the real one. At 60 fps t is about 0.33, so
            // going from 0 to 100 shows 33, then 55, and so on. The int cast truncates, so the
            // last few steps could stall, and at a high frame rate a step can move nothing;
            // snapping once within 5, or once a step of running time moved nothing, ends the
            // animation.
            int lastMarkCoin = markCoin;
            markCoin = (int)Mathf.Lerp(markCoin, realCoin, (Time.deltaTime * 20));
            if (Mathf.Abs(realCoin - markCoin) < 5 || (markCoin == lastMarkCoin && Time.deltaTime > 0))
            {
                markCoin = realCoin;
            }
            coinText.text = markCoin.ToString();
        }
    }
    
    /// <summary>
    /// Running Start as a coroutine lets the first half finish in the first frame: layout width,
    /// coin display, resting positions, normal time, the upgrade slide-in and event subscriptions.
    /// SetFirstPos has to come before ActiveUpgradeUi moves anything.
    /// </summary>
    public IEnumerator Start()
    {
        topPanelBack.SetActive(false);
        
        soundManager = M_SoundManager.Instance;
        
        screenWidth = uiRight.position.x - uiLeft.position.x;
        
        realCoin = M_DataManager.Instance.dbUser.nowCoin;
        markCoin = realCoin;

        coinText.text = realCoin.ToString();
        
        SetFirstPos();

        Time.timeScale = 1;
        
        StartCoroutine(ActiveUpgradeUi());
        
        InitEventListener();
        
        // Everything below runs one frame later, after the Start of every other object in the
        // scene has run.
        yield return null;

        isTutorial = !M_DataManager.Instance.dbUser.isCompleTutorial;

        if (isTutorial)
        {
            upgradeScrollScript.enabled = false;
            startButtonEffect.enabled = false;
        }

        // The stored mute flag is posted so listeners start in sync, and the pause panel shows the
        // button matching the current state.
        isSoundMute = M_DataManager.Instance.dbUser.isEffectMute;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, isSoundMute);
        if (!isSoundMute)
        {
            pauseSoundOnButton.gameObject.SetActive(true);
            pauseSoundOffButton.gameObject.SetActive(false);
        }
        else
        {
            pauseSoundOnButton.gameObject.SetActive(false);
            pauseSoundOffButton.gameObject.SetActive(true);
        }

        // When isPossibleOneMore is false the upgrade panel is skipped and play begins at once in
        // mode 2, carrying the banked one-more coins. GameOverCor sets the flag back to true.
        if (!M_GameManager.Instance.isPossibleOneMore)
        {
            upgradePanel.SetActive(false);

            StartCoroutine(GameStartUI(2));
        }
        else
        {
            upgradePanel.SetActive(true);
        }
        
        // The waypoint start is unlocked only once bestStage reaches one full boss block measured
        // in score units. isWayPointStartOpen records which of the two buttons is showing, so the
        // slide tweens move the visible one.
        if (M_DataManager.Instance.dbUser.bestStage >= (VarList.bossMapUnit * VarList.stageScoreUnit))
        {
            // Whole boss blocks reached. For example, with bossMapUnit 10, stageScoreUnit 50 and
            // bestStage 1200, bossUnitCount is 2 and the waypoint label reads "21 stage", the first
            // stage after the last completed block.
            int bossUnitCount = M_DataManager.Instance.dbUser.bestStage / (VarList.bossMapUnit * VarList.stageScoreUnit);
            wayPointStageText.text = (bossUnitCount * VarList.bossMapUnit + 1) + " " + "stage";
            
            upgradeWayPointStartButton.gameObject.SetActive(true);
            upgradeWayPointStartButtonLock.gameObject.SetActive(false);
            isWayPointStartOpen = true;
        }
        else
        {
            upgradeWayPointStartButton.gameObject.SetActive(false);
            upgradeWayPointStartButtonLock.gameObject.SetActive(true);
            isWayPointStartOpen = false;
        }

        if (M_DataManager.Instance.dbUser.isNewUser)
        {
            // The two labels depend only on isNewUser. Each starts with a space that separates it
            // from the version text it is appended to.
            newOrUpdateString = " 신규";
        }
        else
        {
            newOrUpdateString = " 기존";
        }
    }

    /// <summary>
    /// nowRewardIndex chooses the reward. -2 starts a run in mode 1, -1 switches to scene 2, 0
    /// flags the reward gacha and switches to scene 3, and 1 to 3 pay rewardCoinAmount through
    /// GAIN_COIN and mark the reward button as collected. Normal time is restored before any
    /// branch. The index is then set to -3, which matches no case, so a repeated event does nothing
    /// until an index is chosen again.
    /// </summary>
    void OnVideoReward()
    {
        Time.timeScale = 1;
        switch (M_GameManager.Instance.nowRewardIndex)
        {
            case -2:
                StartCoroutine(GameStartUI(1));
                break;
            case -1:
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 2);
                break;
            case 0:
                M_GameManager.Instance.isRewardGachaActive = true;
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 3);
                break;
            // The coin cases differ only in which reward badge they hide. The button is disabled
            // and its punch loop killed, with the scale reset to 1, so it cannot be collected
            // twice. GameOverCor chooses only 0, 1 or 2.
            case 1:
                soundManager.manayCoin.Play();
                rewardButton.interactable = false;
                gameOverRewardButton.transform.DOKill();
                gameOverRewardButton.transform.localScale = Vector3.one;
                rewardGetCoinIcon.SetActive(false);
                rewardGetCoinGotCoin.SetActive(true);
                gameOverRewardCoin2.SetActive(false);
                rewardGetCoinAmount.gameObject.SetActive(false);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, rewardCoinAmount);
                break;
            case 2:
                soundManager.manayCoin.Play();
                rewardButton.interactable = false;
                gameOverRewardButton.transform.DOKill();
                gameOverRewardButton.transform.localScale = Vector3.one;
                rewardGetCoinIcon.SetActive(false);
                rewardGetCoinGotCoin.SetActive(true);
                gameOverRewardCoin3.SetActive(false);
                rewardGetCoinAmount.gameObject.SetActive(false);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, rewardCoinAmount);
                break;
            case 3:
                soundManager.manayCoin.Play();
                rewardButton.interactable = false;
                gameOverRewardButton.transform.DOKill();
                gameOverRewardButton.transform.localScale = Vector3.one;
                rewardGetCoinIcon.SetActive(false);
                rewardGetCoinGotCoin.SetActive(true);
                gameOverRewardCoin4.SetActive(false);
                rewardGetCoinAmount.gameObject.SetActive(false);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, rewardCoinAmount);
                break;
        }
        M_GameManager.Instance.nowRewardIndex = -3;
    }

    public void ClickPolicy()
    {
        soundManager.click.Play();
        M_ThirdPartyManager.Instance.ClickPolicy();
    }

    /// <summary>
    /// Both branches start a run in mode 1 and mark the reward index -2; they differ only in the
    /// analytics action label sent, which depends on whether no-ads was bought. The normal start
    /// button is disabled so that only one start runs.
    /// </summary>
    public void ClickWayPointStart()
    {
        if (M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            M_GameManager.Instance.nowRewardIndex = -2;
            StartGameEffect(wayPointStartButton);
            startButton.isActive = false;
            startButton.GetComponent<Button>().interactable = false;
            soundManager.click.Play();
            StartCoroutine(GameStartUI(1));
            Manager.Client.SendEventHit(VarList.nowVer + newOrUpdateString, "웨이포인트스타트", "노애즈구매", -1, false);
        }
        else
        {
            M_GameManager.Instance.nowRewardIndex = -2;
            StartGameEffect(wayPointStartButton);
            startButton.isActive = false;
            startButton.GetComponent<Button>().interactable = false;
            soundManager.click.Play();
            StartCoroutine(GameStartUI(1));
            Manager.Client.SendEventHit(VarList.nowVer + newOrUpdateString, "웨이포인트스타트", "노애즈미구매", -1, false);
        }
    }

    /// <summary>
    /// No-ads buyers skip the ad: VIDEO_REWARD is posted straight away and OnVideoReward pays
    /// whatever nowRewardIndex holds. Other players get the rewarded ad from M_ThirdPartyManager.
    /// </summary>
    public void ClickRewardButton()
    {
        soundManager.click.Play();
        
        if (M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.VIDEO_REWARD, this);
        }
        else
        {
            M_ThirdPartyManager.Instance.ShowRewardAd();
        }
    }

    /// <summary>
    /// Grows the label over 0.2 s, punches it, holds about 1.3 s and shrinks it back to 0 before
    /// hiding it, so the next call grows it from 0 again. It takes about 1.7 s in scaled time.
    /// </summary>
    public IEnumerator CheckpointText()
    {
        soundManager.upgrade.Play();
        checkPointText.gameObject.SetActive(true);
        
        checkPointText.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.2f);
        checkPointText.DOPunchScale(Vector3.one * 0.3f, 0.4f, 2).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(1.3f);
        
        checkPointText.DOScale(0, 0.2f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.2f);
        checkPointText.gameObject.SetActive(false);
    }

    /// <summary>
    /// The checkpoint and the best-stage update compare nowStage with the best stored before this
    /// clear. The progress bar uses the cleared stage passed in param, counted within its boss
    /// block. With bossMapUnit 10, stages 1, 5 and 10 give 0, 4/9 and 1, and stage 11 starts again
    /// at 0. bossMapUnit must exceed 1, or the divisor is 0.
    /// </summary>
    void OnClearStage(int param)
    {
        int tmpBestStage = M_DataManager.Instance.dbUser.bestStage;

        if (nowStage % VarList.bossMapUnit == 0)
        {
            if (nowStage > tmpBestStage)
            {
                StartCoroutine(CheckpointText());
            }
        }
        
        if (nowStage > tmpBestStage)
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE, this, nowStage);
        }
        
        int stageInBossUnit = (param - 1) % VarList.bossMapUnit;
        float progress = (float)stageInBossUnit / (VarList.bossMapUnit - 1);

        allBlockHpGauge.DOKill();
        allBlockHpGauge.DOFillAmount(progress, 0.7f).SetEase(Ease.OutBack);
        topPanelProgressHead.DOLocalMoveX(Mathf.Lerp(cameraRangeTopLeft.localPosition.x, cameraRangeBottomRight.localPosition.x, progress), 0.7f).SetEase(Ease.OutBack);
        
        // A cleared stage ends the shot, so any pending return countdown or return effect is
        // stopped and the return button shrinks away. OnGameOver, OnDieRevive and OnNextBallUi
        // repeat this cleanup.
        if (activeReturnCor != null)
        {
            StopCoroutine(activeReturnCor);
        }

        if (executeReturnCor != null)
        {
            StopCoroutine(executeReturnCor);
        }
        
        returnButton.DOScale(0, 0.1f);
    }

    void OnGameOver()
    {
        if (activeReturnCor != null)
        {
            StopCoroutine(activeReturnCor);
        }

        if (executeReturnCor != null)
        {
            StopCoroutine(executeReturnCor);
        }
        
        returnButton.DOScale(0, 0.1f);
        
        // The one-more offer appears only when M_GameManager allows it and the tutorial is
        // finished; otherwise the game-over sequence runs directly.
        if (M_GameManager.Instance.isPossibleOneMore && M_DataManager.Instance.dbUser.isCompleTutorial)
        {
            ActiveOneMoreControl(true);
        }
        else
        {
            StartCoroutine(GameOverCor());
        }
    }

    void OnDieRevive()
    {
        if (activeReturnCor != null)
        {
            StopCoroutine(activeReturnCor);
        }

        if (executeReturnCor != null)
        {
            StopCoroutine(executeReturnCor);
        }
        
        returnButton.DOScale(0, 0.1f);
    }

    void OnNextBallUi()
    {
        if (activeReturnCor != null)
        {
            StopCoroutine(activeReturnCor);
        }

        if (executeReturnCor != null)
        {
            StopCoroutine(executeReturnCor);
        }
        
        returnButton.DOScale(0, 0.1f);
    }

    /// <summary>
    /// Re-enables the one-more offer and rolls reward index 0, 1 or 2: the gacha badge, the run's
    /// coins, or twice the run's coins. With nowGainCoin 40 the coin offers are 40 or 80. The best
    /// stage saved is nowStage - 1, the last cleared stage: dying on stage 12 with a best of 10
    /// posts 11.
    /// </summary>
    public IEnumerator GameOverCor()
    {
        M_GameManager.Instance.isPossibleOneMore = true;
        
        M_GameManager.Instance.nowRewardIndex = UnityEngine.Random.Range(0, 3);

        switch (M_GameManager.Instance.nowRewardIndex)
        {
            case 0:
                gameOverRewardGacha.SetActive(true);
                break;
            case 1:
                gameOverRewardCoin2.SetActive(true);
                rewardCoinAmount = nowGainCoin;
                rewardGetCoinAmount.text = rewardCoinAmount.ToString();
                rewardGetCoinAmount.gameObject.SetActive(true);
                break;
            case 2:
                gameOverRewardCoin3.SetActive(true);
                rewardCoinAmount = nowGainCoin * 2;
                rewardGetCoinAmount.text = rewardCoinAmount.ToString();
                rewardGetCoinAmount.gameObject.SetActive(true);
                break;
        }
        
        
        int tmpIndex = UnityEngine.Random.Range(0, 3);
        Transform shownButtonGroup = gameOver3ButtonList[tmpIndex];

        int tmpBestStage = M_DataManager.Instance.dbUser.bestStage;

        
        if ((nowStage - 1) > tmpBestStage)
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BEST_STAGE, this, nowStage - 1);
        }

        gameOverDoubleCoinText.SetActive(M_DataManager.Instance.dbUser.isBuyDoubleCoin);
        
        gameOverCoinText.text = "+" + nowGainCoin;
        gameOverBestText.text = M_DataManager.Instance.dbUser.bestStage.ToString();
        gameOverScoreValueText.text = nowStage.ToString();
        
        gameOverPanel.gameObject.SetActive(true);
        
        gameOverPanel.DOFade(0.95f, 0.2f);

        if (isTutorial)
        {
            tutorialGameOverPanel.gameObject.SetActive(true);
        }
        
        yield return new WaitForSeconds(0.5f);
        
        GameOverCreditButton.DOScale(1, 0.4f).SetEase(Ease.OutBack);
        gameOverScoreText.transform.DOLocalMove(gameOverScoreTextPos.localPosition, 0.4f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.05f);
        gameOverScoreValueText.transform.DOLocalMove(gameOverScoreValueTextPos.localPosition, 0.4f).SetEase(Ease.OutBack);
        // The upgrade hint is compared with the best captured before this run's update. It shows
        // when the run ended below that best, or while the tutorial is unfinished.
        if (nowStage < tmpBestStage || !M_DataManager.Instance.dbUser.isCompleTutorial)
        {
            gameOverBetterUpgrade.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        }
        
        yield return new WaitForSeconds(0.1f);
        
        gameOverLine.DOScaleX(1, 0.2f);
        
        yield return new WaitForSeconds(0.1f);
        soundManager.end.Play();
        gameOverBestText.transform.DOLocalMove(gameOverBestTextPos.localPosition, 0.4f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.05f);
        gameOverCoinText.transform.DOLocalMove(gameOverCoinTextPos.localPosition, 0.4f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(0.1f);

        // The reward button pops in and then loops a punch, except in tutorial. The home, replay
        // and gacha buttons follow 0.1 s apart, then the first child of the randomly chosen button
        // group.
        gameOverRewardButton.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.2f);
        if (!isTutorial)
        {
            gameOverRewardButton.DOPunchScale(Vector3.one * 0.1f, 0.8f, 1).SetLoops(-1, LoopType.Yoyo);
        }
        gameOverHomeButton.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        gameOverReplayButton.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);
        gameOverGachaButton.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(0.2f);
        
        shownButtonGroup.GetChild(0).DOScale(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSecondsRealtime(0.1f);
        if (isTutorial)
        {
            tutorialGameOverPanel.DOFade(0.9f, 0.2f);
            tutorialGameOverHandObject.SetActive(true);
            tutorialGameOverHand.DOPunchScale(Vector3.one * 0.2f, 1.5f, 1).SetLoops(-1);
        }
        
    }

    /// <summary>
    /// A READY_SHOT with false restarts the return countdown for the new shot and clears
    /// isClickReturn. A value of true does nothing here.
    /// </summary>
    private void OnReadyShot(bool param)
    {
        if (!param)
        {
            isClickReturn = false;
            
            if (activeReturnCor != null)
            {
                StopCoroutine(activeReturnCor);
            }

            if (executeReturnCor != null)
            {
                StopCoroutine(executeReturnCor);
            }

            activeReturnCor = StartCoroutine(ActiveReturnButtonCor());
        }
    }
    
    /// <summary>
    /// Freezes the game for 0.6 s of real time while the button punch runs on unscaled time through
    /// SetUpdate(true); a scaled tween would not advance at timeScale 0. Time then resumes for one
    /// frame before the button shrinks and RETURN_BALL is posted. The button is hidden 0.1 s later.
    /// </summary>
    public IEnumerator ExecuteReturnCor()
    {
        if (!isClickReturn)
        {
            isClickReturn = true;
        
            if (activeReturnCor != null)
            {
                StopCoroutine(activeReturnCor);
            }
        }

        Time.timeScale = 0;
        
        soundManager.click.Play();
        returnButton.DOPunchScale(Vector3.one * 0.3f, 0.4f, 2).SetUpdate(true);
        
        yield return new WaitForSecondsRealtime(0.6f);
        
        Time.timeScale = 1;
        
        yield return null;
        
        returnButton.DOScale(0, 0.1f).SetEase(Ease.InBack) .SetUpdate(true);
        
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RETURN_BALL, this);
        
        yield return new WaitForSecondsRealtime(0.1f);
        
        returnButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops any return effect already running before starting a new one, so repeated taps restart
    /// the effect rather than running it twice at once.
    /// </summary>
    public void ClickReturnButton()
    {
        if (executeReturnCor != null)
        {
            StopCoroutine(executeReturnCor);
        }

        executeReturnCor = StartCoroutine(ExecuteReturnCor());
    }

    public void ActiveReturnButton()
    {
        returnButton.gameObject.SetActive(true);
        returnButton.DOScale(1, 0.1f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Waits VarList.activeReturnButtonTime in scaled time, shows the button and counts returnTimer
    /// down one second per tick. Colours start white because an earlier run may have left them red.
    /// With a timer of 10 the label runs 9 down to 0, and values 5 through 0 turn red and punch.
    /// When it reaches 0 the return effect starts on its own.
    /// </summary>
    public IEnumerator ActiveReturnButtonCor()
    {
        returnTimerText.DOColor(Color.white, 0);
        returnTimerImage.DOColor(Color.white, 0);
        yield return new WaitForSeconds(VarList.activeReturnButtonTime);
        ActiveReturnButton();
        var returnTimerSecond = new WaitForSeconds(1);
        returnTimer = VarList.returnTimer;
        returnTimerText.text = returnTimer.ToString();
        yield return new WaitForSeconds(0.1f);
        while (returnTimer > 0)
        {
            yield return returnTimerSecond;
            returnTimer--;
            returnTimerText.text = returnTimer.ToString();
            if (returnTimer <= 5)
            {
                returnTimerText.DOColor(Color.red, 0);
                returnTimerText.transform.DOPunchScale(Vector3.one * 0.3f, 0.1f, 10);
                
                returnTimerImage.DOColor(Color.red, 0);
                returnTimerImage.transform.DOPunchScale(Vector3.one * 0.3f, 0.1f, 10);
            }
            else
            {
                returnTimerText.DOColor(Color.white, 0);
                returnTimerImage.DOColor(Color.white, 0);
            }
        }
        
        if (executeReturnCor != null)
        {
            StopCoroutine(executeReturnCor);
        }

        executeReturnCor = StartCoroutine(ExecuteReturnCor());
    }

    /// <summary>
    /// Same reverse slide as InactiveUpgradeUi, but it also returns the legendary panel and the
    /// coin panel to their resting spots, since the scene changes without a run. About 1.27 s of
    /// waits pass before the panel is deactivated.
    /// </summary>
    public IEnumerator InactiveUpgradeUiGoGacha()
    {
        legendaryBuyPanel.DOLocalMove(legendaryBuyPanelFirstPos, 0.5f).SetEase(Ease.InBack);
        // 스크롤 턴
        upgradeBackButton.DOLocalMove(upgradeBackButtonFirstPos, 0.5f).SetEase(Ease.InBack);
        upgradeBallText.DOLocalMove(upgradeBallTextFirstPos, 0.5f).SetEase(Ease.InBack);
        coinPanel.DOLocalMove(coinPanelFirstPos, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeDeck.DOLocalMove(upgradeDeckFirstPos, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeBallInfoPanel.DOLocalMove(upgradeBallInfoPanelFirstPos, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeScroll.DOLocalMove(upgradeScrollFirstPos, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.2f);

        // 버튼 턴
        upgradeHomeButton.DOLocalMove(upgradeHomeButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeStartButton.DOLocalMove(upgradeStartButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        upgradeInAppButton.DOLocalMove(upgradeInAppButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.07f);
        if (isWayPointStartOpen)
        {
            upgradeWayPointStartButton.DOLocalMove(upgradeWayPointStartButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        }
        else
        {
            upgradeWayPointStartButtonLock.DOLocalMove(upgradeWayPointStartButtonFirstPos, 0.3f).SetEase(Ease.InBack);
        }

        yield return new WaitForSeconds(0.5f);
        upgradePanel.SetActive(false);
    }
    
    public void ClickGachaGameOver()
    {
        soundManager.click.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 3);
    }

    public void ClickGachaInAppPanel()
    {
        Manager.Client.SendEventHit(VarList.nowVer + newOrUpdateString, "인앱패널사이드갓차", "인앱패널사이드갓차", -1, false);
        soundManager.click.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 3);
    }
    
    /// <summary>
    /// Gacha from the upgrade page is locked in tutorial and once a run has started. It slides the
    /// UI away before switching scenes.
    /// </summary>
    public void ClickGacha()
    {
        if (!isTutorial)
        {
            if (isPossibleChangePanel)
            {
                soundManager.click.Play();
                StartCoroutine(GoGacha());
            }
        }
    }

    /// <summary>
    /// Yielding the nested coroutine waits for the whole slide-out to finish before scene 3 is
    /// requested.
    /// </summary>
    public IEnumerator GoGacha()
    {
        yield return InactiveUpgradeUiGoGacha();
        
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 3);
    }

    /// <summary>
    /// Scene 1 is requested through CHANGE_SCENE.
    /// </summary>
    public void ClickTitle()
    {
        soundManager.click.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 1);
    }

    /// <summary>
    /// Flips the effect mute flag, posts the new value and swaps the on and off buttons, using the
    /// same button mapping Start applies.
    /// </summary>
    public void SetSound()
    {
        if (isSoundMute)
        {
            isSoundMute = false;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, isSoundMute);
            pauseSoundOnButton.gameObject.SetActive(true);
            pauseSoundOffButton.gameObject.SetActive(false);
        }
        else
        {
            isSoundMute = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, isSoundMute);
            pauseSoundOnButton.gameObject.SetActive(false);
            pauseSoundOffButton.gameObject.SetActive(true);
        }
    }
    
    public void ClickCreditControl(bool isActive)
    {
        StartCoroutine(CreditPanelActive(isActive));
    }
    
    /// <summary>
    /// Opening fades in the backdrop and pops each child 0.05 s apart in scaled time. Closing hides
    /// the panel and zeroes every child's scale at once, so the next opening pops them in from 0.
    /// </summary>
    public IEnumerator CreditPanelActive(bool isActive)
    {
        if (isActive)
        {
            creditPanel.gameObject.SetActive(true);
            creditPanel.GetComponent<Image>().DOFade(0.95f, 0.1f);
            for (int i = 0; i < creditPanel.childCount; i++)
            {
                creditPanel.GetChild(i).DOScale(1, 0.1f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.05f);
            }
        }
        else
        {
            creditPanel.gameObject.SetActive(false);
            for (int i = 0; i < creditPanel.childCount; i++)
            {
                creditPanel.GetChild(i).DOScale(0, 0);
            }
        }
        
        yield return null;
    }

    public void ClickPauseControl()
    {
        if (!isPause)
        {
            StartCoroutine(PausePanelActive(true));
        }
        else
        {
            StartCoroutine(PausePanelActive(false));
        }
    }

    /// <summary>
    /// Opening resets every element to zero scale, picks one of the first three button groups at
    /// random and freezes time. Every tween uses SetUpdate(true) and every wait uses real time,
    /// because scaled tweens and WaitForSeconds would not advance at timeScale 0. Resuming hides
    /// the panel at once and restores normal time.
    /// </summary>
    public IEnumerator PausePanelActive(bool isActive)
    {
        if (isActive)
        {
            pauseBestText.text = M_DataManager.Instance.dbUser.bestStage.ToString();
            
            pausePanel.DOFade(0, 0);
            pauseBestText.transform.DOScale(0, 0);
            pauseSoundText.DOScale(0, 0);
            pauseHomeButton.DOScale(0, 0);
            pausePlayButton.DOScale(0, 0);

            foreach (var buttonGroup in pause3ButtonList)
            {
                for (int i = 0; i < buttonGroup.childCount; i++)
                {
                    buttonGroup.GetChild(i).DOScale(0, 0);
                }
            }
            
            int tmpIndex = UnityEngine.Random.Range(0, 3);
            
            Transform shownButtonGroup = pause3ButtonList[tmpIndex];
            
            isPause = true;
            Time.timeScale = 0;
            
            pausePanel.gameObject.SetActive(true);
            
            pausePanel.DOFade(0.95f, 0.1f).SetUpdate(true);
            pauseBestText.transform.DOScale(1, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.04f);
            pauseSoundText.DOScale(1, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);
            pauseSoundOnButton.DOScale(1, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);
            pauseSoundOffButton.DOScale(1, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.04f);
            pauseHomeButton.DOScale(1, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.04f);
            pausePlayButton.DOScale(1, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);
            
            yield return new WaitForSecondsRealtime(0.04f);
            
            for (int i = 0; i < shownButtonGroup.childCount; i++)
            {
                shownButtonGroup.GetChild(i).DOScale(1, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);
                yield return new WaitForSecondsRealtime(0.04f);
            }
        }
        else
        {
            isPause = false;
            pausePanel.gameObject.SetActive(false);
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Requests scene 2, the same scene the reward index -1 case asks for.
    /// </summary>
    public void ClickRestart()
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 2);
    }

    public IEnumerator ActiveControlLoading()
    {
        yield return new WaitForSeconds(10);
    }

    public void ClickBuyNoAds()
    {
        soundManager.click.Play();
    }
    
    /// <summary>
    /// Forwards the product id to M_ThirdPartyManager for purchase. Purchase results arrive back as
    /// BUY_* events handled above.
    /// </summary>
    public void ClickBuyInApp(string id)
    {
        soundManager.click.Play();
        M_ThirdPartyManager.Instance.PurchaseItem(id);
    }
    
    /// <summary>
    /// Asks M_ThirdPartyManager to restore earlier purchases after the click sound.
    /// </summary>
    public void ClickRestore()
    {
        soundManager.click.Play();
        M_ThirdPartyManager.Instance.RestoreItem();
    }
    
    /// <summary>
    /// These link and leaderboard buttons forward straight to M_ThirdPartyManager without playing
    /// the click sound.
    /// </summary>
    public void ClickRate()
    {
        M_ThirdPartyManager.Instance.ClickRate();
    }

    public void ClickFacebook()
    {
        M_ThirdPartyManager.Instance.ClickFacebookAfterGameOver();
    }

    public void ClickMoreGames()
    {
        M_ThirdPartyManager.Instance.ClickMoreGame();
    }

    public void ClickYoutube()
    {
        M_ThirdPartyManager.Instance.ClickYoutubeAfterGameOver();
    }

    public void ClickLeaderboard()
    {
        M_ThirdPartyManager.Instance.ShowLeaderBoard();
    }

    public void ClickAchievement()
    {
        soundManager.click.Play();
    }

    /// <summary>
    /// Plays the click sound and quits at once, without the exit popup that Escape opens.
    /// </summary>
    public void ClickQuit()
    {
        soundManager.click.Play();
        Application.Quit();
    }

    public void ClickRewardAd()
    {
        soundManager.click.Play();
    }
}
