/*
 * Runs a coin-operated capsule draw screen. On start it slides its panels in. A draw spends coins
 * or a free reward turn, rolls grades and balls, and posts each result to M_EventManager, then
 * plays coin, shake and capsule animations before revealing the drawn balls one at a time. Results
 * are rolled and posted up front in GachaInsert or ClickGachaFree, queued in two parallel lists,
 * and consumed by GainBall, first from ShakeGachaBox and then from each ClickGachaOk.
 * beforeGachaBallLevel holds pre-draw levels so reveals can count up, and an Escape-key popup
 * pauses time and can quit the app.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ZennoVia.EnumList;

public class M_GachaUIManager : MonoBehaviour {

    /// <summary>
    /// Suffix appended to the app version in the analytics events, picked in Start from
    /// dbUser.isNewUser.
    /// </summary>
    string newOrUpdateString;

    public Image tutorialGachaPanel;
    public Image tutorialGachaPanel2;
    public GameObject tutorialGachaHandObject;
    public Transform tutorialGachaHand;
    public GameObject tutorialEndPanel;
    public Button gacha1Button;
    public Button gacha10Button;
    public Image Gacha1ButtonCoinImage;
    public Image Gacha10ButtonCoinImage;
    public Text Gacha1ButtonCoinText;
    public Text Gacha10ButtonCoinText;
    public Text Gacha1ButtonX1Text;
    public Text Gacha10ButtonX10Text;

    /// <summary>
    /// Per-ball levels copied from dbUser.ballLevel just before a draw is posted. GainBall
    /// increments its own copy on each reveal, so labels show the level each duplicate reaches
    /// rather than the final stored level.
    /// </summary>
    private int[] beforeGachaBallLevel;

    /// <summary>
    /// Captured in Start before the panels move, then used by LastMove to slide the panels back.
    /// </summary>
    private Vector3 backButtonFirstPos;
    private Vector3 coinPanelFirstPos;
    private Vector3 drawPanelFirstPos;
    private Vector3 gachaBoxFirstPos;
    private Vector3 ballPoolFirstPos;
    
    public Image[] gainBallList;

    public GameObject newLabel;
    public GameObject levelLabel;
    /// <summary>
    /// Background colors by grade: element 0 for grade 3, 1 for grade 2, 2 for grade 1.
    /// </summary>
    public Color[] gainBackColor;
    /// <summary>
    /// Indexed by ball index, the same index used for dbUser.ballLevel and beforeGachaBallLevel.
    /// </summary>
    public Sprite[] ballSprite;


    public Image gachaBallImage;
    public Image backColorImage;
    public Text gacha10NameText;
    public Text gacha1NameText;
    public Text nowLevelLabelText;


    public GameObject normalText10;
    public GameObject uniqueText10;
    public GameObject legendaryText10;

    public GameObject normalText1;
    public GameObject uniqueText1;
    public GameObject legendaryText1;

    public Transform backEffect;
    public GameObject Gacha10NameImage;
    public GameObject Gacha1NameImage;

    public Image whiteEffect;
    public GameObject gainCanvas;


    public Transform backButtonPos;
    public Transform coinPanelPos;
    public Transform drawPanelPos;
    public Transform gachaBoxPos;


    public Transform backButton;
    public Transform coinPanel;
    public Transform drawPanel;
    public Transform gachaBox;
    public Transform gachaButton1;
    public Transform gachaButton10;

    public Transform gachaFreeButton;

    public O_GachaBallPool ballPool;

    public Text gacha1CoinAmount;
    public Text gacha10CoinAmount;

    public Text coinText;
    /// <summary>
    /// realCoin is the true balance; markCoin is the number shown, eased toward realCoin each frame
    /// in Update.
    /// </summary>
    int realCoin;
    int markCoin;
    public Transform capsuleInitPos;

    public Image gachaPlayImage;

    public Transform gachaButtonCoin1;
    public Transform gachaButtonCoin10;
    public Transform coinInsertBeforePos;
    public Transform coinInsertAfterPos;
    public EZObjectPools.EZObjectPool insertCoinPool;


    /// <summary>
    /// Seconds between color rotations. ColorChange reads it once when it starts, so later changes
    /// have no effect.
    /// </summary>
    public float colorCoolTime;
    public Color[] textColorList;
    /// <summary>
    /// Needs at least as many entries as textColorList, since ColorChange indexes both up to
    /// textColorList.Length.
    /// </summary>
    public Text[] topText;


    public EZObjectPools.EZObjectPool BallNormalCapsulePool;
    public EZObjectPools.EZObjectPool BallUniqueCapsulePool;
    public EZObjectPools.EZObjectPool BallLegendaryCapsulePool;

    /// <summary>
    /// Set from dbUser.isCompleTutorial. While true, it shows the tutorial overlays and forces the
    /// first paid draw to a fixed ball.
    /// </summary>
    bool isTutorial;

    public Button tutorialEndValue;

    /// <summary>
    /// Parallel queues of drawn ball indices and grades. Entry 0 is the next to reveal, and
    /// GainBall removes it after showing it.
    /// </summary>
    List<int> gainBallIndexList = new List<int>();
    List<int> gainBallGradeList = new List<int>();

    /// <summary>
    /// Draw pools per grade, filled once in Start from dbUser.ballInfo.
    /// </summary>
    List<int> ballNormalList = new List<int>();
    List<int> ballUniqueList = new List<int>();
    List<int> ballLegendaryList = new List<int>();

    public GameObject gameExitPanel;
    /// <summary>
    /// Whether the exit popup is open; ActiveGameExitControl flips it together with Time.timeScale.
    /// </summary>
    bool isExitPopUp;

    /// <summary>
    /// A positive param adds coins and a negative one spends them, and the new total is posted so
    /// the stored coin count follows. The balance is not checked here; UpdateBuyGachaButton gates
    /// the buy buttons instead.
    /// </summary>
    void GainCoin(int param)
    {


        realCoin += param;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, this, realCoin);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ActiveGameExitControl();
        }

        if (markCoin != realCoin)
        {
            // With realCoin 1000, markCoin 0 and a 0.016 s frame, t is 0.32, so markCoin becomes
            // 320. The int cast truncates, so late steps can stall: from 998, the lerp gives
            // 998.64, which casts back to 998.
            markCoin  = (int)Mathf.Lerp(markCoin, realCoin, Time.deltaTime * 20f);
            // Snapping once within 5 keeps that truncation from leaving the shown number stuck a
            // few short of realCoin.
            if(Mathf.Abs(realCoin-markCoin) < 5)
            {
                markCoin = realCoin;
            }
            coinText.text = markCoin.ToString();
        }
    }

    /// <summary>
    /// When realCoin is below a button's price, dims its coin image and texts to 0.3 alpha and
    /// disables it; otherwise restores full alpha and enables it. The zero-duration fades apply the
    /// alpha without animating.
    /// </summary>
    void UpdateBuyGachaButton()
    {
         if(realCoin >= VarList.gacha1Coin)
        {
            
            Gacha1ButtonCoinImage.DOFade(1,0);
            Gacha1ButtonCoinText.DOFade(1, 0);
            Gacha1ButtonX1Text.DOFade(1, 0);

            gacha1Button.interactable = true;
            
        }
        else
        {
            
            Gacha1ButtonCoinImage.DOFade(0.3f , 0);
            Gacha1ButtonCoinText.DOFade(0.3f, 0);
            Gacha1ButtonX1Text.DOFade(0.3f, 0);

            gacha1Button.interactable = false;
        }

        if (realCoin >= VarList.gacha10Coin)
        {
            
            Gacha10ButtonCoinImage.DOFade(1, 0);
            Gacha10ButtonCoinText.DOFade(1, 0);
            Gacha10ButtonX10Text.DOFade(1, 0);

            gacha10Button.interactable = true;
            
        }
        else
        {
            
            Gacha10ButtonCoinImage.DOFade(0.3f, 0);
            Gacha10ButtonCoinText.DOFade(0.3f, 0);
            Gacha10ButtonX10Text.DOFade(0.3f, 0);

            gacha10Button.interactable = false;
        }
    }

    /// <summary>
    /// Captures start positions, shows the prices and balance, and fills the grade pools. It then
    /// sets the tutorial flag and analytics suffix one frame later.
    /// </summary>
    public IEnumerator Start()
    {
        // Data is read one frame after the screen starts rather than in its first frame.
        yield return null;

       
        // Sized to the number of balls so the before-draw snapshot can copy every level.
        beforeGachaBallLevel = new int[M_DataManager.Instance.dbUser.ballInfo.Length];
        backButtonFirstPos = backButton.transform.position;
        coinPanelFirstPos = coinPanel.position;
        drawPanelFirstPos = drawPanel.position;
        gachaBoxFirstPos = gachaBox.position;
        ballPoolFirstPos = ballPool.transform.position;
        
        // Started before isTutorial is assigned below; FirstMove first reads it only after its 0.2
        // s wait.
        StartCoroutine(FirstMove());

        gacha1CoinAmount.text = VarList.gacha1Coin.ToString();
        gacha10CoinAmount.text = VarList.gacha10Coin.ToString();

        realCoin = M_DataManager.Instance.dbUser.nowCoin;
        markCoin = realCoin;
        coinText.text = realCoin.ToString();

        StartCoroutine(ColorChange());
        M_DataManager tmpDataManager = M_DataManager.Instance;
        foreach (BallInfo tmpBall in tmpDataManager.dbUser.ballInfo)
        {
            // Grade 3 goes to the normal pool, 2 to unique and 1 to legendary, matching
            // FixBallIndex.
            switch (tmpBall.grade)
            {
                case 3:
                    ballNormalList.Add(tmpBall.index);
                    break;
                case 2:
                    // Balls 10 and 11 enter the unique pool only when their level is not 0, so
                    // they cannot be drawn until already owned.
                    if (tmpBall.index == 10 && tmpDataManager.dbUser.ballLevel[tmpBall.index] == 0) continue;
                    if (tmpBall.index == 11 && tmpDataManager.dbUser.ballLevel[tmpBall.index] == 0) continue;
                    ballUniqueList.Add(tmpBall.index);
                    break;
                case 1:
                    ballLegendaryList.Add(tmpBall.index);
                    break;
            }
        }

        UpdateBuyGachaButton();

        yield return null;

        isTutorial = !M_DataManager.Instance.dbUser.isCompleTutorial;

        if (M_DataManager.Instance.dbUser.isNewUser)
            newOrUpdateString = " 신규";
        else
            newOrUpdateString = " 기존";
        
    }


    /// <summary>
    /// Slides in the back button and coin panel, then the draw panel, then the box and ball pool,
    /// staggered by short waits. Only one of the free and paid single buttons is scaled up,
    /// depending on isRewardGachaActive.
    /// </summary>
    public IEnumerator FirstMove()
    {
        backButton.DOMoveX(backButtonPos.position.x, 0.4f).SetEase(Ease.OutBack);
        coinPanel.DOMoveX(coinPanelPos.position.x, 0.4f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.2f);

        if (isTutorial)
        {
            tutorialGachaPanel.gameObject.SetActive(true);
            tutorialGachaPanel2.gameObject.SetActive(true);
        }

        drawPanel.DOMoveX(drawPanelPos.position.x, 0.4f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.1f);

        gachaBox.DOMoveX(gachaBoxPos.position.x, 0.4f).SetEase(Ease.OutBack);
        // The ball pool moves to the box's target x so it arrives together with the box.
        ballPool.transform.DOMoveX(gachaBoxPos.position.x, 0.4f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.2f);

        if (M_GameManager.Instance.isRewardGachaActive)
        {
            gachaFreeButton.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        }
        else
        {
            gachaButton1.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        }

        yield return new WaitForSeconds(0.1f);
        gachaButton10.DOScale(1, 0.3f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.3f);

        if (isTutorial)
        {
            tutorialGachaPanel.DOFade(0.8f, 0.2f);
            tutorialGachaPanel2.DOFade(0.8f, 0.2f);
            tutorialGachaHandObject.SetActive(true);
            // With -1 loops the punch-scale repeats until ClickGachaInsert1 hides the hand.
            tutorialGachaHand.DOPunchScale(Vector3.one * 0.2f, 1.5f, 1, 1).SetLoops(-1);
        }
    }

    /// <summary>
    /// Reverses FirstMove with InBack easing back to the positions saved in Start. The scene change
    /// is posted 0.9 s after the start, once the last button scale-down has ended.
    /// </summary>
    public IEnumerator LastMove()
    {
        backButton.DOMoveX(backButtonFirstPos.x, 0.4f).SetEase(Ease.InBack);
        coinPanel.DOMoveX(coinPanelFirstPos.x, 0.4f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.2f);

        drawPanel.DOMoveX(drawPanelFirstPos.x, 0.4f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);

        gachaBox.DOMoveX(gachaBoxFirstPos.x, 0.4f).SetEase(Ease.InBack);
        ballPool.transform.DOMoveX(ballPoolFirstPos.x, 0.4f).SetEase(Ease.InBack);


        yield return new WaitForSeconds(0.2f);
        if (M_GameManager.Instance.isRewardGachaActive)
        {
            gachaFreeButton.DOScale(0, 0.3f).SetEase(Ease.InBack);
        }
        else
        {
            gachaButton1.DOScale(0, 0.3f).SetEase(Ease.InBack);
        }

        yield return new WaitForSeconds(0.1f);
        gachaButton10.DOScale(0, 0.3f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(0.3f);

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 2);
    }
    /// <summary>
    /// Every colorCoolTime seconds, shifts textColorList one place across topText. With three
    /// colors, the first pass gives texts 0, 1, 2 the colors 0, 1, 2, and the next gives 1, 2, 0.
    /// The offset wraps to 0 after the last color, and the loop ends only when Unity stops the
    /// coroutine.
    /// </summary>
    public IEnumerator ColorChange()
    {
        WaitForSeconds colorChangeSecond = new WaitForSeconds(colorCoolTime);
        int colorOffset = 0;
        while (true)
        {
            for (int i = 0; i < textColorList.Length; i++)
            {
                int tmpIndex = i + colorOffset;
                if (tmpIndex >= textColorList.Length)
                {
                    tmpIndex -= textColorList.Length;
                }
                topText[i].color = textColorList[tmpIndex];

            }

            colorOffset++;
            if (colorOffset >= textColorList.Length)
                colorOffset = 0;
            yield return colorChangeSecond;
        }
    }

    public void ClickHome()
    {
        M_SoundManager.Instance.click.Play();
        StartCoroutine(LastMove());

    }

    public void TutorialEnd()
    {
        M_SoundManager.Instance.click.Play();
        // Disabled before the 0.1 s wait so a second click cannot start another scene change.
        tutorialEndValue.interactable = false;
        StartCoroutine(TutorialEndCor());

    }

    public IEnumerator TutorialEndCor()
    {
        yield return new WaitForSeconds(0.1f);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 2);


    }

    /// <summary>
    /// Shows the overlay at 0.6 alpha while a draw animates. GachaFinish fades it out and
    /// deactivates it once the fade completes.
    /// </summary>
    private void GachaPlay()
    {
        gachaPlayImage.gameObject.SetActive(true);
        gachaPlayImage.DOFade(0.6f, 0.1f);
    }
    
    private void GachaFinish()
    {
        gachaPlayImage.DOFade(0, 0.1f).OnComplete(() => { gachaPlayImage.gameObject.SetActive(false); return; });
    }


    public void ClickGachaInsert1()
    {
        // Analytics event labelled with the app version plus the suffix chosen in Start.
        SA.Analytics.Google.Manager.Client.SendEventHit(VarList.nowVer.ToString()+ newOrUpdateString, "갓차", "1", -1, false);
        if (isTutorial)
        {
            tutorialGachaHandObject.SetActive(false);
            tutorialGachaPanel.gameObject.SetActive(false);
            tutorialGachaPanel2.gameObject.SetActive(false);
        }
        M_SoundManager.Instance.click.Play();
        // Coins are spent before the animation begins, and UpdateBuyGachaButton runs afterward so
        // the buttons reflect the reduced balance.
        GainCoin(-VarList.gacha1Coin);
        
        GachaPlay();
        StartCoroutine(GachaInsert(1, gachaButtonCoin1));
        
        UpdateBuyGachaButton();
    }

    public void ClickGachaInsert10()
    {
        SA.Analytics.Google.Manager.Client.SendEventHit(VarList.nowVer.ToString()+ newOrUpdateString, "갓차", "10", -1, false);
        M_SoundManager.Instance.click.Play();
        GainCoin(-VarList.gacha10Coin);

        GachaPlay();
        StartCoroutine(GachaInsert(10, gachaButtonCoin10));
        
        UpdateBuyGachaButton();
    }

    /// <summary>
    /// Snapshots levels, rolls one ball and posts it at once, then skips the coin animation and
    /// goes straight to ShakeGachaBox. Clearing the reward flag makes later reveals and LastMove
    /// treat the single button as the paid one.
    /// </summary>
    public void ClickGachaFree()
    {
        M_DataManager tmpDataManager = M_DataManager.Instance;
        for (int i = 0; i < beforeGachaBallLevel.Length; i++)
        {
            beforeGachaBallLevel[i] = tmpDataManager.dbUser.ballLevel[i];
        }
        gainBallGradeList.Clear();
        gainBallIndexList.Clear();
        int tmpGrade = FixBallGrade();
        gainBallGradeList.Add(tmpGrade);
        int tmpIndex = FixBallIndex(tmpGrade);
        gainBallIndexList.Add(tmpIndex);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, tmpIndex);
        
        
        
            
        


        GachaPlay();
        StartCoroutine(ShakeGachaBox(1, true));

        if (M_GameManager.Instance.isRewardGachaActive)
        {
            M_GameManager.Instance.isRewardGachaActive = false;
        }
        
    }

    /// <summary>
    /// Picks uniformly from the pool of the given grade. That pool must not be empty, since
    /// Random.Range(0, 0) returns 0 and indexing an empty list throws. -1 comes back only for a
    /// grade outside 1 to 3.
    /// </summary>
    int FixBallIndex(int tmpGrade)
    {
        switch (tmpGrade)
        {
            case 3:
                return ballNormalList[Random.Range(0, ballNormalList.Count)];
            case 2:
                return ballUniqueList[Random.Range(0, ballUniqueList.Count)];
            case 1:
                return ballLegendaryList[Random.Range(0, ballLegendaryList.Count)];
        }

        return -1;
    }

    /// <summary>
    /// Weighted roll in which the legendary weight gains 1 for each of balls 18 to 23 still at
    /// level 0. Take weights 70, 25 and 1 with two of those six owned: legendary becomes 5 and the
    /// total 100. Random.Range(0, 100) gives 0 to 99, so 0–69 returns 3, 70–94 returns 2 and 95–99
    /// returns 1.
    /// </summary>
    int FixBallGrade()
    {
        int tmpLegendary = VarList.gachaLegendaryProb;
        int tmpBallCount = 0;
        for (int index = 18; index < 24; index++)
        {
            if (M_DataManager.Instance.dbUser.ballLevel[index] > 0) tmpBallCount++;
        }
        tmpLegendary += (6-tmpBallCount);


        int tmpMaxProb = VarList.gachaNormalProb + VarList.gachaUniqueProb + tmpLegendary;
        int tmpRandom = Random.Range(0, tmpMaxProb);

        if (tmpRandom < VarList.gachaNormalProb)
            return 3;
        else if (tmpRandom < VarList.gachaNormalProb + VarList.gachaUniqueProb)
            return 2;
        else
            return 1;
    }

    /// <summary>
    /// Shakes the box for 1 s and pushes the pool balls. It then releases one capsule per queued
    /// grade, 0.1 s apart, waits 1 s and reveals the first queued ball; a 10-draw takes about 3 s.
    /// param 1 selects the single-draw layout in GainBall.
    /// </summary>
    public IEnumerator ShakeGachaBox(int param, bool isFree)
    {
        gachaBox.transform.DOShakePosition(1, 1.2f, 30, 45f).SetEase(Ease.Linear);
        gachaBox.transform.DOShakeRotation(1, 30, 20, 45f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(1);

        ballPool.AddForceBall();

        for(int i =0; i < gainBallGradeList.Count; i++)
        {
            switch (gainBallGradeList[i])
            {
                case 3:
                    BallNormalCapsulePool.TryGetNextObject(capsuleInitPos.position, Quaternion.identity);
                    break;
                case 2:
                    BallUniqueCapsulePool.TryGetNextObject(capsuleInitPos.position, Quaternion.identity);
                    break;
                case 1:
                    BallLegendaryCapsulePool.TryGetNextObject(capsuleInitPos.position, Quaternion.identity);
                    break;
            }
            yield return new WaitForSeconds(0.1f);
        }


        yield return new WaitForSeconds(1);

        
        GachaFinish();
        M_SoundManager.Instance.gainBall.Play();
        if (param == 1)
        {
            GainBall(true, isFree);
        }
        else
        {
            GainBall(false, isFree);
        }
    }



    /// <summary>
    /// Snapshots levels and fills the queues before any animation, so the results are already
    /// posted when the coins start moving.
    /// </summary>
    public IEnumerator GachaInsert(int param, Transform coinFirstPos)
    {
        M_DataManager tmpDataManager = M_DataManager.Instance;

        for(int i =0; i < beforeGachaBallLevel.Length; i++)
        {
            beforeGachaBallLevel[i] = tmpDataManager.dbUser.ballLevel[i];
        }
        gainBallGradeList.Clear();
        gainBallIndexList.Clear();
        
        
        
        // The tutorial draw always yields grade 1 ball 19 as the only queued entry and marks the
        // tutorial done, while param still sets the coin count.
        if (isTutorial)
        {
            int tmpGrade = 1;
            gainBallGradeList.Add(tmpGrade);
            int tmpIndex = 19;
            gainBallIndexList.Add(tmpIndex);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, tmpIndex);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_COMPLATE_TUTORIAL, this, true);
            M_GameManager.Instance.isHolyDragTutorial = true;
        }
        else
        {
            // Each roll is posted on its own, so a ball drawn twice gets two level updates.
            for (int i = 0; i < param; i++)
            {
                int tmpGrade = FixBallGrade();
                gainBallGradeList.Add(tmpGrade);
                int tmpIndex = FixBallIndex(tmpGrade);
                gainBallIndexList.Add(tmpIndex);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, tmpIndex);
            }
        }



        // All but the last coin launch 0.14 s apart without waiting for each other. The last is
        // awaited so the shake starts only after it lands. For 10 draws that is 9 × 0.14 = 1.26 s
        // plus 0.5 s for the last coin, about 1.76 s; a single draw takes 0.7 s.
        for (int i = 0; i < param - 1; i++)
        {
            GameObject tmpObject;
            insertCoinPool.TryGetNextObject(coinFirstPos.position, Quaternion.identity, out tmpObject);
            StartCoroutine(InsertCoin(tmpObject.transform, param));

            yield return new WaitForSeconds(0.14f);
        }

        GameObject lastCoinObject;
        insertCoinPool.TryGetNextObject(coinFirstPos.position, Quaternion.identity, out lastCoinObject);
        yield return StartCoroutine(InsertCoin(lastCoinObject.transform, param));
        StartCoroutine(ShakeGachaBox(param, false));
    }

    /// <summary>
    /// Moves a coin to the slot and holds it 0.5 s for a single draw or 0.3 s otherwise. It then
    /// drops the coin in, plays the insert sound halfway through the drop, and deactivates the
    /// coin.
    /// </summary>
    public IEnumerator InsertCoin(Transform param, int count)
    {
        param.DOMove(coinInsertBeforePos.position, 0.3f);
        if (count == 1)
        {
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
        }
        
        param.DOMove(coinInsertAfterPos.position, 0.2f);
        yield return new WaitForSeconds(0.1f);
        M_SoundManager.Instance.insertCoin.Play();
        yield return new WaitForSeconds(0.1f);
        param.gameObject.SetActive(false);
    }

    private void GainBall(bool isOnce, bool isFree)
    {
        // After a free draw the paid single button returns. Otherwise the free button shows only
        // while a reward draw is still available.
        if (isFree)
        {
            gachaFreeButton.gameObject.SetActive(false);
            gachaButton1.gameObject.SetActive(true);
        }
        else
        {
            if (M_GameManager.Instance.isRewardGachaActive)
            {
                gachaFreeButton.gameObject.SetActive(true);
                gachaButton1.gameObject.SetActive(false);
            }
            else
            {
                gachaFreeButton.gameObject.SetActive(false);
                gachaButton1.gameObject.SetActive(true);
            }
        }

        // FirstMove scales up only one of the two single buttons, so gachaButton1 is set to full
        // scale in case it is the one being swapped in.
        gachaButton1.DOScale(1, 0);

        // The flash starts fully white and is faded over 1 s at the end of this method.
        whiteEffect.color = Color.white;

        // ballInfo is looked up by the queued index, and that entry's own index then picks the
        // sprite and the level slot.
        BallInfo tmpGainBall = M_DataManager.Instance.dbUser.ballInfo[gainBallIndexList[0]];

        gachaBallImage.sprite = ballSprite[tmpGainBall.index];

        gachaBallImage.SetNativeSize();

        // Counting up on the snapshot means a ball at level 2 drawn twice in one 10-draw shows LV
        // 3, then LV 4.
        beforeGachaBallLevel[tmpGainBall.index]++;
        nowLevelLabelText.text = "LV "  + beforeGachaBallLevel[tmpGainBall.index].ToString();

        normalText1.SetActive(false);
        uniqueText1.SetActive(false);
        legendaryText1.SetActive(false);

        normalText10.SetActive(false);
        uniqueText10.SetActive(false);
        legendaryText10.SetActive(false);

        // Grade picks the background color and the rarity text, and isOnce picks the 1 or 10
        // variant. All six texts were hidden just above, so only one stays visible.
        switch (gainBallGradeList[0])
        {
            case 3:
                backColorImage.color = gainBackColor[0];
                if (isOnce)
                {
                    normalText1.SetActive(true);
                }
                else
                {
                    normalText10.SetActive(true);
                }
                
                break;
            case 2:
                backColorImage.color = gainBackColor[1];
                if (isOnce)
                {
                    uniqueText1.SetActive(true);
                }
                else
                {
                    uniqueText10.SetActive(true);
                }
                break;
            case 1:
                backColorImage.color = gainBackColor[2];
                if (isOnce)
                {
                    legendaryText1.SetActive(true);
                }
                else
                {
                    legendaryText10.SetActive(true);
                }
                
                break;
        }

        // NEW is decided from the snapshot level shown at this reveal, so a ball drawn twice on its
        // first ever pull shows NEW first and the level label after.
        if (beforeGachaBallLevel[tmpGainBall.index] == 1)
        {
            levelLabel.SetActive(false);
            newLabel.SetActive(true);
        }
        else
        {
            levelLabel.SetActive(true);
            newLabel.SetActive(false);
        }


        if (isOnce)
        {
            gacha1NameText.text = tmpGainBall.name.ToString();
            Gacha10NameImage.SetActive(false);
            Gacha1NameImage.SetActive(true);

        }
        else
        {
            // Slots fill in draw order: the shown ball is removed only at the end of this call, so
            // the first of 10 queued gets slot 0 and the last ball shown gets slot 9.
            int slotIndex = 10 - gainBallIndexList.Count;
            gainBallList[slotIndex].transform.gameObject.SetActive(true);


            gainBallList[slotIndex].sprite = ballSprite[tmpGainBall.index];
            gainBallList[slotIndex].SetNativeSize();

            gacha10NameText.text = tmpGainBall.name.ToString();
            Gacha10NameImage.SetActive(true);
            Gacha1NameImage.SetActive(false);
        }

        if (!gainCanvas.activeSelf)
        {
            gainCanvas.SetActive(true);
        }

        // Removing entry 0 here is what lets ClickGachaOk tell whether more balls remain.
        gainBallGradeList.RemoveAt(0);
        gainBallIndexList.RemoveAt(0);
        // Kills a flash fade still running from a quick previous OK, so the new one restarts from
        // white.
        whiteEffect.DOKill();
        whiteEffect.DOFade(0, 1);
    }


    /// <summary>
    /// Each OK shows the next queued ball. When the queue is empty, it hides all 10 slots and the
    /// result canvas, so gainBallList must hold at least 10 images.
    /// </summary>
    public void ClickGachaOk()
    {
        if (isTutorial)
        {
            // isTutorial is not cleared on this screen, so the end panel opens on every OK here
            // while it is set.
            tutorialEndPanel.SetActive(true);
        }
        M_SoundManager.Instance.click.Play();

        if (gainBallIndexList.Count > 0)
        {
            GainBall(false, false);
        }
        else
        {
            for(int i =0; i < 10; i++)
            {
                gainBallList[i].transform.gameObject.SetActive(false);
            }
            gainCanvas.SetActive(false);
        }
        
    }

    /// <summary>
    /// Toggles the exit popup. Time.timeScale 0 pauses WaitForSeconds-based coroutines and makes
    /// Time.deltaTime 0, so the coin counter stops easing. Update still runs, so Escape closes the
    /// popup again.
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
            Time.timeScale = 1;
            isExitPopUp = false;
        }
        
    }

    /// <summary>
    /// false closes the popup through ActiveGameExitControl, which restores time; true quits the
    /// application, which does nothing inside the Unity editor.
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


}
