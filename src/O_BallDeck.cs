/*
 * Runs the ball-deck screen: a row of deck slots held in nowBallDeck, where -1 marks an empty
 * slot, plus a ball list and an info and upgrade panel for the selected ball. ClickBallElement
 * selects a ball, stores nowSelectBallIndex and refreshes the panel. BeginDrag, BeginDragInfo and
 * PointerDownInDeck start a drag, Update follows it each frame and ends it on mouse release, and
 * DropDrag writes a ball into a slot. Most deck edits end in UpdateDeck, which redraws the slots,
 * enables or dims the start buttons and posts the deck back to the data layer. Coin, level and
 * purchase changes go out as event-manager notifications.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZennoVia;

/// <summary>
/// Expects Start to run before any selection or drag, because it fills nowBallDeck and dataManager,
/// which nearly every other method reads.
/// </summary>
public class O_BallDeck : MonoBehaviour {
    /// <summary>
    /// Holds one of two suffixes chosen in Start from dbUser.isNewUser. It is appended to the
    /// version string in every analytics event this class sends.
    /// </summary>
    private string newOrUpdateString;
    public Image[] ballImageElement;
    public Transform[] deckArea;
    /// <summary>
    /// True from the start of a drag until Update sees the mouse button released. PointerEnterDeck
    /// and PointerExitDeck ignore slot hovers while it is false.
    /// </summary>
    private bool isDrag = false;
    public Transform upgradeSelectDragBallTrans;
    public Image upgradeSelectDragBallImage;

    public Image facebookBallImage;

    public Image youtubeBallImage;

    public Button wayPointStartButton;
    public Image wayPointStartButtonBack;
    public Image wayPointStartButtonPlayIcon;
    public Image wayPointStartButtonVideoIcon;
    public Text wayPointStartButtonStartText;
    public Text wayPointStartButtonStageText;

    public Button startButton;
    public Image startButtonBack;
    public Image startButtonIcon;

    public Transform upgradeBallInfoDamageTextNoSkillPos;
    public Transform upgradeBallInfoBounceTextNoSkillPos;
    public Transform upgradeBallInfoDamageTextSkillPos;
    public Transform upgradeBallInfoBounceTextSkillPos;
    public GameObject upgradeBallSelectBallText;
    public GameObject upgradeBallInfoPanelBallBackImage;
    public GameObject upgradeBallInfoLvBackImage;
    public GameObject upgradeBallInfoNameBackImage;
    public GameObject upgradeBallInfoBallImage;
    public GameObject upgradeBallInfoGetButton;
    public GameObject upgradeBallInfoEquipButton;
    public GameObject upgradeBallInfoUnequipButton;
    public GameObject upgradeBallInfoGetFacebookButton;
    public GameObject upgradeBallInfoGetYoutubeButton;
    public GameObject upgradeBallInfoUpgradeButton;
    public GameObject upgradeBallInfoDamageText;
    public GameObject upgradeBallInfoBounceText;
    public GameObject upgradeBallInfoSkillText;
    public GameObject upgradeBallInfoLvText;
    public GameObject upgradeBallInfoNameText;
    public Image upgradeBallInfoBallImageSprite;
    public Text upgradeBallInfoDamageRiseText;
    public Text upgradeBallInfoDamageValueText;
    public Text upgradeBallInfoBounceValueText;
    public Text upgradeBallInfoSkillValueText;
    public Text upgradeBallInfoLvValueText;
    public Text upgradeBallInfoNameValueText;
    public Text upgradeBallInfoUpgradeButtonCoinText;
    public Image upgradeButtonElement1;
    public Text upgradeButtonElement2;
    public Image upgradeButtonElement3;
    public Text upgradeButtonElement4;
    public Image upgradeButtonElement5;
    public Sprite[] ballSpriteList;

    /// <summary>
    /// Deck slot under the pointer during a drag, or -1. It is written one frame late by the
    /// pointer coroutines, and Update reads it on release to tell a drop on a slot from a drop
    /// outside.
    /// </summary>
    private int isPointerEnterInDeckIndex = -1;
    /// <summary>
    /// Slot that a drag started from, set only by PointerDownInDeck. It is -1 when the drag began
    /// in the ball list or the info panel.
    /// </summary>
    private int nowSelectDeckIndex = -1;
    /// <summary>
    /// Ball being dragged, or -1 once DropDrag has placed it.
    /// </summary>
    private int nowSelectDragBallIndex = -1;
    /// <summary>
    /// Ball shown in the info panel. ClickUpgradeBall, BeginDragInfo, ClickBallDragEquip and the
    /// in-app purchase all act on it.
    /// </summary>
    private int nowSelectBallIndex = -1;
    /// <summary>
    /// Holds one ball index per deck slot, with -1 for an empty slot. Slots are replaced in place
    /// with RemoveAt followed by Insert, so Count stays the same and the other slots keep their
    /// positions.
    /// </summary>
    public List<int> nowBallDeck = new List<int>();
    public Image[] ballImage;
    /// <summary>
    /// Stays true only during Start, so the initial automatic selection plays no equip sound.
    /// </summary>
    private bool isFirst = true;
    private M_DataManager dataManager;

    public Transform upgradLegendaryInAppButton;
    public Transform upgradLegendaryInAppButtonPos;
    /// <summary>
    /// Resting local position of the in-app button, recorded in Start before any tween moves it.
    /// ClickBallElement slides the button back here for balls whose grade is not 1.
    /// </summary>
    private Vector3 upgradLegendaryInAppButtonFirstPos;

    public GameObject ballInfoSkillTextTrans;
    public GameObject ballInfoDamageTextTrans;
    public GameObject ballInfoBounceTextTrans;
    public Text ballInfoDamageText;
    public Text ballInfoBounceText;
    public Text ballInfoSkillText;
    public Text ballInfoLvText;
    public Image ballInfoBallImageSprite;
    public Transform ballInfoDamageTextSkillPos;
    public Transform ballInfoBounceTextSkillPos;
    public Transform ballInfoDamageTextNoSkillPos;
    public Transform ballInfoBounceTextNoSkillPos;

    /// <summary>
    /// Handle of the running rise-text coroutine, kept so that a fast second upgrade stops the
    /// first animation before starting its own.
    /// </summary>
    private Coroutine upgradeRiseTextShow;

    private void InitEventListener() {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CONVERT_BALL_DECK_LIST, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SET_BALL_INFO, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, OnEvent);
    }
    /// <summary>
    /// SET_BALL_INFO and BUY_IN_APP_BALL_ACTIVE unbox param as an int, so those events must be
    /// posted with a ball index. A null or non-int param throws here.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case EnumList.EVENT_TYPE.CONVERT_BALL_DECK_LIST:
                OnConvertBallDeckList();
                break;
            case EnumList.EVENT_TYPE.SET_BALL_INFO:
                OnSetBallInfo((int)param);
                break;
            case EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE:
                OnBuyInAppBallActive((int)param);
                break;
        }
    }
    public GameObject coinPanelText;
    public GameObject getText;
    /// <summary>
    /// Unlike ClickBallElement, which sets these two texts only for grade-1 balls, this sets them
    /// for any ball. It runs after the selection so that its choice is the one left on screen.
    /// </summary>
    private void OnBuyInAppBallActive(int param) {
        ClickBallElement(param);
        if (dataManager.dbUser.ballLevel[param] == 0) {
            getText.SetActive(true);
            coinPanelText.SetActive(false);
        } else {
            getText.SetActive(false);
            coinPanelText.SetActive(true);
        }
    }

    private void Start() {
        // The position is captured first because ClickBallElement, called below, can start moving
        // the button.
        upgradLegendaryInAppButtonFirstPos = upgradLegendaryInAppButton.localPosition;
        InitEventListener();
        dataManager = M_DataManager.Instance;
        //BallDeck 볼 이미지 숨기기
        for (int i = 0; i < ballImage.Length; i++) {
            ballImage[i].gameObject.SetActive(false);
        }
        // Copies exactly ballDeckMaxCount slots from the saved deck, so the saved list must hold
        // at least that many entries.
        for (int i = 0; i < VarList.ballDeckMaxCount; i++) {
            nowBallDeck.Add(dataManager.dbUser.nowBallDeck[i]);
        }
        for (int i = 0; i < VarList.ballDeckMaxCount; i++) {
            int tempIndex = dataManager.dbUser.nowBallDeck[i];
            if (tempIndex != -1)
                ballImageElement[tempIndex].enabled = true;
        }

        // UpdateDeck also recomputes every ballImageElement marker, and then posts the deck, which
        // writes the just-loaded deck back unchanged.
        UpdateDeck();
        // Selects the first occupied slot so the info panel starts filled. If every slot is -1,
        // the panel keeps its initial state.
        for (int i = 0; i < VarList.ballDeckMaxCount; i++) {
            if (nowBallDeck[i] >= 0) {
                ClickBallElement(nowBallDeck[i]);
                break;
            }
        }
        isFirst = false;

        if(M_DataManager.Instance.dbUser.isNewUser) {
            newOrUpdateString = " 신규";
        }else {
            newOrUpdateString = " 기존";
        }
    }

    /// <summary>
    /// Fills the separate ballInfo panel using the same damage formula as UpdateUpgradeButton,
    /// beginDamage plus riseDamage times (level - 1).
    /// </summary>
    private void OnSetBallInfo(int param) {
        int tempDamage = dataManager.dbUser.ballInfo[param].beginDamage;
        int riseDamage = dataManager.dbUser.ballInfo[param].riseDamage * (dataManager.dbUser.ballLevel[param] - 1);
        // The bonus is added only when it is positive. At level 0 the product is negative and is
        // skipped, so an unowned ball shows its base damage. For example, base 10, rise 3 and
        // level 4 give 10 + 9 = 19.
        if (riseDamage > 0) {
            tempDamage += riseDamage;
        }
        ballInfoDamageText.text = tempDamage + "";
        ballInfoBounceText.text = dataManager.dbUser.ballInfo[param].bounce+ "";
        ballInfoSkillText.text = dataManager.dbUser.ballInfo[param].skill;
        ballInfoLvText.text = "LV " + dataManager.dbUser.ballLevel[param];

        ballInfoBallImageSprite.sprite = ballSpriteList[param];
        ballInfoBallImageSprite.SetNativeSize();

        // Grade-1 balls show a skill line, so their damage and bounce texts move to the skill
        // layout positions. Other grades hide the skill line and use the no-skill positions.
        if (dataManager.dbUser.ballInfo[param].grade == 1) {
            ballInfoDamageTextTrans.transform.position = ballInfoDamageTextSkillPos.position;
            ballInfoBounceTextTrans.transform.position = ballInfoBounceTextSkillPos.position;

            ballInfoSkillTextTrans.gameObject.SetActive(true);
        } else {
            ballInfoDamageTextTrans.transform.position = ballInfoDamageTextNoSkillPos.position;
            ballInfoBounceTextTrans.transform.position = ballInfoBounceTextNoSkillPos.position;

            ballInfoSkillTextTrans.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Maps a selected ball index from 18 to 23 onto one of six purchase IDs. Any other selection
    /// does nothing beyond the click sound.
    /// </summary>
    public void ClickUpgradeLegendaryInApp() {
        M_SoundManager.Instance.click.Play();
        switch (nowSelectBallIndex) {
            case 18:
                M_ThirdPartyManager.Instance.PurchaseItem("IITAN_LEGENDARY_BALL_1");
                break;
            case 19:
                M_ThirdPartyManager.Instance.PurchaseItem("IITAN_LEGENDARY_BALL_2");
                break;
            case 20:
                M_ThirdPartyManager.Instance.PurchaseItem("IITAN_LEGENDARY_BALL_3");
                break;
            case 21:
                M_ThirdPartyManager.Instance.PurchaseItem("IITAN_LEGENDARY_BALL_4");
                break;
            case 22:
                M_ThirdPartyManager.Instance.PurchaseItem("IITAN_LEGENDARY_BALL_5");
                break;
            case 23:
                M_ThirdPartyManager.Instance.PurchaseItem("IITAN_LEGENDARY_BALL_6");
                break;
        }
    }


    /// <summary>
    /// Makes only the first grade-1 selection use the slow 0.8 s slide of the in-app button. Later
    /// grade-1 selections slide it in 0.1 s.
    /// </summary>
    private bool isLegendaryClickFirst = true;

    /// <summary>
    /// Removes the empty -1 slots, which shifts the remaining balls toward index 0 and can make
    /// Count smaller than ballDeckMaxCount. No UpdateDeck call follows here.
    /// </summary>
    private void OnConvertBallDeckList() {
        int[] tempBall = nowBallDeck.ToArray();
        nowBallDeck.Clear();
        for (int i = 0; i < tempBall.Length; i++) {
            if(tempBall[i] != -1) {
                nowBallDeck.Add(tempBall[i]);
            }
        }
    }

    /// <summary>
    /// The shown increment depends on grade: 1 gives "+3", 2 gives "+2" and 3 gives "+1". Any other
    /// grade keeps the previous text. The text pops in at full alpha, holds for 0.95 s, fades over
    /// 0.2 s and is then hidden.
    /// </summary>
    public IEnumerator UpgradeRiseTextShow(int param) {
        switch (param) {
            case 1:
                upgradeBallInfoDamageRiseText.text = "+3";
                break;
            case 2:
                upgradeBallInfoDamageRiseText.text = "+2";
                break;
            case 3:
                upgradeBallInfoDamageRiseText.text = "+1";
                break;
        }
        upgradeBallInfoDamageRiseText.gameObject.SetActive(true);
        // Resets alpha right away, since an earlier run that was stopped mid-fade may have left
        // the text partly transparent.
        upgradeBallInfoDamageRiseText.DOFade(1f, 0f);
        upgradeBallInfoDamageRiseText.transform.localScale = Vector3.one * 1.5f;
        upgradeBallInfoDamageRiseText.transform.DOPunchScale(Vector3.one * 0.5f, 0.08f, 1, 1f);
        yield return new WaitForSeconds(0.15f);
        yield return new WaitForSeconds(0.8f);
        upgradeBallInfoDamageRiseText.DOFade(0f, 0.2f);
        yield return new WaitForSeconds(0.2f);
        upgradeBallInfoDamageRiseText.gameObject.SetActive(false);
    }

    /// <summary>
    /// The only coin check shown is in UpdateUpgradeButton, which disables the Button component
    /// when nowCoin is below the cost. This handler itself charges without checking.
    /// </summary>
    public void ClickUpgradeBall() {
        if (upgradeRiseTextShow != null) {
            StopCoroutine(upgradeRiseTextShow);
        }
        upgradeRiseTextShow = StartCoroutine(UpgradeRiseTextShow(dataManager.dbUser.ballInfo[nowSelectBallIndex].grade));

        M_SoundManager.Instance.upgrade.Play();
        // The cost is computed before the level-update notification, so it is the price for the
        // current level. For example, a grade-3 ball at level 2 costs startUpgradeCoin + 50.
        int upgradeCoin = GetUpgradeCoin(nowSelectBallIndex);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAIN_COIN, this, -upgradeCoin);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, nowSelectBallIndex);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPGRADE_BALL, this, nowSelectBallIndex);

        switch (dataManager.dbUser.ballInfo[nowSelectBallIndex].grade) {
            case 3:
                SA.Analytics.Google.Manager.Client.SendEventHit(VarList.nowVer.ToString() + newOrUpdateString, "업그레이드", "노말", -1);
                break;
            case 2:
                SA.Analytics.Google.Manager.Client.SendEventHit(VarList.nowVer.ToString() + newOrUpdateString, "업그레이드", "유니크", -1);
                break;
            case 1:
                SA.Analytics.Google.Manager.Client.SendEventHit(VarList.nowVer.ToString() + newOrUpdateString, "업그레이드", "레전더리", -1);
                break;
        }
        // Refreshes damage, level, cost and affordability from whatever level and coin values the
        // data manager holds after the notifications above.
        UpdateUpgradeButton(nowSelectBallIndex);
    }
    /// <summary>
    /// Ball 10 is granted by posting a level update, selected so the panel shows it, and marked
    /// active in its list element.
    /// </summary>
    public void ClickGetFacebook() {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, 10);
        ClickBallElement(10);
        facebookBallImage.transform.parent.GetComponent<O_BallScrollElement>().ActiveBall();
        M_ThirdPartyManager.Instance.ClickExtraFacebook();
    }
    public void ClickGetYoutube() {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_BALL_LEVEL, this, 11);
        ClickBallElement(11);
        youtubeBallImage.transform.parent.GetComponent<O_BallScrollElement>().ActiveBall();
        M_ThirdPartyManager.Instance.ClickExtraYoutube();
    }

    /// <summary>
    /// Recomputes the shown damage, level and next upgrade cost for a ball. It then enables the
    /// upgrade button at full alpha when nowCoin covers the cost, and otherwise disables it at half
    /// alpha.
    /// </summary>
    private void UpdateUpgradeButton(int param) {
        int tempDamage = dataManager.dbUser.ballInfo[param].beginDamage;
        int riseDamage = dataManager.dbUser.ballInfo[param].riseDamage * (dataManager.dbUser.ballLevel[param] - 1);
        if (riseDamage > 0) {
            tempDamage += riseDamage;
        }
        upgradeBallInfoDamageValueText.text = tempDamage + "";

        int upgradeCoin = GetUpgradeCoin(param);
        upgradeBallInfoLvValueText.text = "LV " + dataManager.dbUser.ballLevel[param];
        upgradeBallInfoUpgradeButtonCoinText.text = upgradeCoin + "";

        // Disabling only the Button component leaves the object visible but unclickable. The half
        // alpha gives the disabled look.
        if (dataManager.dbUser.nowCoin >= upgradeCoin) {
            upgradeBallInfoUpgradeButton.GetComponent<Button>().enabled = true;
            upgradeButtonElement1.DOFade(1, 0f);
            upgradeButtonElement2.DOFade(1, 0f);
            upgradeButtonElement3.DOFade(1, 0f);
            upgradeButtonElement4.DOFade(1, 0f);
            upgradeButtonElement5.DOFade(1, 0f);
        } else {
            upgradeBallInfoUpgradeButton.GetComponent<Button>().enabled = false;
            upgradeButtonElement1.DOFade(0.5f, 0f);
            upgradeButtonElement2.DOFade(0.5f, 0f);
            upgradeButtonElement3.DOFade(0.5f, 0f);
            upgradeButtonElement4.DOFade(0.5f, 0f);
            upgradeButtonElement5.DOFade(0.5f, 0f);
        }
    }
    /// <summary>
    /// While a drag is active, the drag image follows the mouse converted to world space, with z
    /// forced to 0 so it stays on the UI plane.
    /// </summary>
    private void Update() {
        if (isDrag) {
            Vector3 screenToWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            upgradeSelectDragBallTrans.position = new Vector3(screenToWorldPosition.x, screenToWorldPosition.y, 0);
            if (Input.GetMouseButtonUp(0)) {
                isDrag = false;
                upgradeSelectDragBallTrans.gameObject.SetActive(false);
                // A drag that started in a deck slot and is released outside every slot empties
                // that slot, which is how a ball is unequipped by dragging.
                if (nowSelectDeckIndex != -1 && isPointerEnterInDeckIndex == -1) {
                    nowBallDeck.RemoveAt(nowSelectDeckIndex);
                    nowBallDeck.Insert(nowSelectDeckIndex, -1);
                } else if (isPointerEnterInDeckIndex != -1) {
                    DropDragInDragDeck(isPointerEnterInDeckIndex);
                }
                // Both indices are reset on every release so the next drag starts clean.
                // InitDeckArea then returns every slot to scale 1, including any slot left at 1.2
                // by a hover.
                nowSelectDeckIndex = -1;
                isPointerEnterInDeckIndex = -1;
                UpdateDeck();
                InitDeckArea();
            }
        }
    }
    /// <summary>
    /// Sets up the info panel for one ball and makes it the current selection. A grade-1 ball also
    /// slides in the in-app button and chooses between the get text and the coin text by ownership.
    /// </summary>
    public void ClickBallElement(int param) {
        if (!isFirst)
            M_SoundManager.Instance.equip.Play();
        if (dataManager.dbUser.ballInfo[param].grade == 1) {
            if (dataManager.dbUser.ballLevel[param] == 0) {
                getText.SetActive(true);
                coinPanelText.SetActive(false);
            } else {
                getText.SetActive(false);
                coinPanelText.SetActive(true);
            }
            if (isLegendaryClickFirst) {
                isLegendaryClickFirst = false;
                upgradLegendaryInAppButton.DOLocalMoveX(upgradLegendaryInAppButtonPos.localPosition.x, 0.8f, false).SetEase(Ease.OutBack);
            } else {
                upgradLegendaryInAppButton.DOLocalMoveX(upgradLegendaryInAppButtonPos.localPosition.x, 0.1f, false).SetEase(Ease.OutBack);
            }
        } else {
            upgradLegendaryInAppButton.DOLocalMoveX(upgradLegendaryInAppButtonFirstPos.x, 0.1f, false).SetEase(Ease.InBack);
        }
        upgradeBallSelectBallText.SetActive(false);
        upgradeBallInfoPanelBallBackImage.SetActive(true);
        upgradeBallInfoNameBackImage.SetActive(true);
        upgradeBallInfoLvBackImage.SetActive(true);

        upgradeBallInfoBounceValueText.text = dataManager.dbUser.ballInfo[param].bounce + "";
        upgradeBallInfoSkillValueText.text = dataManager.dbUser.ballInfo[param].skill;
        upgradeBallInfoLvValueText.text = "LV " + dataManager.dbUser.ballLevel[param];
        upgradeBallInfoNameValueText.text = dataManager.dbUser.ballInfo[param].name;

        upgradeBallInfoBallImage.SetActive(true);
        // The get buttons show only for a ball that is not equipped and not owned (level 0). Balls
        // whose info index is 10 or 11 get their own dedicated get button, and every other unowned
        // ball gets the generic one.
        if (nowBallDeck.Contains(param)) {
            upgradeBallInfoGetYoutubeButton.SetActive(false);
            upgradeBallInfoGetFacebookButton.SetActive(false);
            upgradeBallInfoGetButton.SetActive(false);
        }else if (dataManager.dbUser.ballLevel[param] > 0) {
            upgradeBallInfoGetYoutubeButton.SetActive(false);
            upgradeBallInfoGetFacebookButton.SetActive(false);
            upgradeBallInfoGetButton.SetActive(false);
        } 
        else if (dataManager.dbUser.ballInfo[param].index == 10) {
            upgradeBallInfoGetYoutubeButton.SetActive(false);
            upgradeBallInfoGetFacebookButton.SetActive(true);
            upgradeBallInfoGetButton.SetActive(false);
        } else if (dataManager.dbUser.ballInfo[param].index == 11) {
            upgradeBallInfoGetYoutubeButton.SetActive(true);
            upgradeBallInfoGetFacebookButton.SetActive(false);
            upgradeBallInfoGetButton.SetActive(false);
        } else {
            upgradeBallInfoGetYoutubeButton.SetActive(false);
            upgradeBallInfoGetFacebookButton.SetActive(false);
            upgradeBallInfoGetButton.SetActive(true);
        }

        // Only owned balls can be upgraded, so level 0 hides the upgrade button.
        if (dataManager.dbUser.ballLevel[param] > 0) {
            upgradeBallInfoUpgradeButton.SetActive(true);
            upgradeBallInfoUpgradeButtonCoinText.text = GetUpgradeCoin(param) + "";
        } else {
            upgradeBallInfoUpgradeButton.SetActive(false);
        }

        if (dataManager.dbUser.ballInfo[param].grade == 1) {
            upgradeBallInfoDamageText.transform.position = upgradeBallInfoDamageTextSkillPos.position;
            upgradeBallInfoBounceText.transform.position = upgradeBallInfoBounceTextSkillPos.position;
            upgradeBallInfoSkillText.SetActive(true);
        } else {
            upgradeBallInfoDamageText.transform.position = upgradeBallInfoDamageTextNoSkillPos.position;
            upgradeBallInfoBounceText.transform.position = upgradeBallInfoBounceTextNoSkillPos.position;
            upgradeBallInfoSkillText.SetActive(false);
        }

        upgradeBallInfoNameText.SetActive(true);
        upgradeBallInfoLvText.SetActive(true);
        upgradeBallInfoDamageText.SetActive(true);
        upgradeBallInfoBounceText.SetActive(true);

        upgradeBallInfoBallImageSprite.sprite = ballSpriteList[param];
        upgradeBallInfoBallImageSprite.SetNativeSize();

        // Stored just before UpdateUpgradeButton so that later handlers such as ClickUpgradeBall
        // and DropDrag act on this ball.
        nowSelectBallIndex = param;
        UpdateUpgradeButton(param);
    }
    /// <summary>
    /// Redraws each deck slot from nowBallDeck. Any slot index at or beyond Count, or holding -1,
    /// is hidden, so a list shrunk by OnConvertBallDeckList still draws.
    /// </summary>
    private void UpdateDeck() {
        for (int i = 0; i < ballImage.Length; i++) {
            if (i < nowBallDeck.Count && nowBallDeck[i] != -1) {
                ballImage[i].gameObject.SetActive(true);

                ballImage[i].sprite = ballSpriteList[nowBallDeck[i]];
                ballImage[i].SetNativeSize();
            } else {
                ballImage[i].gameObject.SetActive(false);
            }
        }
        // Sets the in-deck marker of every one of allBallCount balls from scratch, which clears
        // markers left over from earlier deck states.
        for (int i = 0; i < VarList.allBallCount; i++) {
            if (nowBallDeck.Contains(i)) {
                ballImageElement[i].enabled = true;
            } else {
                ballImageElement[i].enabled = false;
            }
        }
        // The deck counts as empty when every entry is -1, and also when the list has no entries.
        // In that case both start buttons are dimmed to 0.2 alpha and made non-interactable.
        bool isEmptyDeck = true;
        foreach (int nowDeckIndex in nowBallDeck) {
            if (nowDeckIndex != -1) {
                isEmptyDeck = false;
                break;
            }
        }
        if (!isEmptyDeck) {
            wayPointStartButton.interactable = true;
            wayPointStartButtonBack.DOFade(1, 0);
            wayPointStartButtonPlayIcon.DOFade(1, 0);
            wayPointStartButtonVideoIcon.DOFade(1, 0);
            wayPointStartButtonStartText.DOFade(1, 0);
            wayPointStartButtonStageText.DOFade(1, 0);
            wayPointStartButton.GetComponent<O_ClickEffect>().enabled = true;

            startButton.interactable = true;
            startButtonBack.DOFade(1, 0);
            startButtonIcon.DOFade(1, 0);
            startButton.GetComponent<O_ClickEffect>().enabled = true;
        } else {
            wayPointStartButton.interactable = false;
            wayPointStartButtonBack.DOFade(0.2f, 0);
            wayPointStartButtonPlayIcon.DOFade(0.2f, 0);
            wayPointStartButtonVideoIcon.DOFade(0.2f, 0);
            wayPointStartButtonStartText.DOFade(0.2f, 0);
            wayPointStartButtonStageText.DOFade(0.2f, 0);
            wayPointStartButton.GetComponent<O_ClickEffect>().enabled = false;

            startButton.interactable = false;
            startButtonBack.DOFade(0.2f, 0);
            startButtonIcon.DOFade(0.2f, 0);
            startButton.GetComponent<O_ClickEffect>().enabled = false;
        }
        // Passes the live list to the data layer on every redraw, so each deck edit that ends here
        // is also saved.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_NOW_BALL_DECK, this, nowBallDeck);
    }
    /// <summary>
    /// Cost is startUpgradeCoin plus a step that grows each level: step × (1 + 2 + … + (level -
    /// 1)). The step is 50, 100 or 500 for grades 3, 2 and 1, and 0 for any other grade. For
    /// example, grade 3 at level 3 adds 50 and then 100, giving startUpgradeCoin + 150. Level 0 or
    /// 1 runs no loop and returns startUpgradeCoin.
    /// </summary>
    public int GetUpgradeCoin(int param) {
        int upgradeStep = 0;
        int riseCoin = 0;

        switch (dataManager.dbUser.ballInfo[param].grade) {
            case 3:
                upgradeStep = 50;
                break;
            case 2:
                upgradeStep = 100;
                break;
            case 1:
                upgradeStep = 500;
                break;
        }
        int upgradeCoin = dataManager.dbUser.ballInfo[param].startUpgradeCoin;
        int nowLv = dataManager.dbUser.ballLevel[param];
        for (int j = 0; j < nowLv - 1; j++) {
            riseCoin += upgradeStep;
            upgradeCoin += riseCoin;
        }
        return upgradeCoin;
    }

    /// <summary>
    /// Starts a drag out of an occupied deck slot and ignores empty (-1) slots. The slot's own
    /// image is hidden while the drag image stands in for it.
    /// </summary>
    public void PointerDownInDeck(int deckIndex) {
        if (nowBallDeck[deckIndex] != -1) {
            upgradeBallInfoGetFacebookButton.gameObject.SetActive(false);
            upgradeBallInfoGetYoutubeButton.gameObject.SetActive(false);
            ClickBallElement(nowBallDeck[deckIndex]);
            // Marking the pointer as already inside the origin slot means that an immediate
            // release is treated as a drop back onto this slot, not as an unequip.
            isPointerEnterInDeckIndex = deckIndex;
            nowSelectDeckIndex = deckIndex;
            ballImage[deckIndex].gameObject.SetActive(false);
            Vector3 screenToWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            upgradeSelectDragBallTrans.position = new Vector3(screenToWorldPosition.x, screenToWorldPosition.y, 0);
            upgradeSelectDragBallTrans.gameObject.SetActive(true);
            upgradeSelectDragBallImage.sprite = ballSpriteList[nowBallDeck[deckIndex]];
            upgradeSelectDragBallImage.SetNativeSize();
            nowSelectDragBallIndex = nowBallDeck[deckIndex];
            isDrag = true;
            PointerEnterDeck(deckIndex);
        }
    }
    public void BeginDrag(int ballIndex) {
        ClickBallElement(ballIndex);
        // Unowned balls (level 0) are still selected, but they cannot be dragged.
        if (dataManager.dbUser.ballLevel[ballIndex] > 0) {
            Vector3 screenToWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            upgradeSelectDragBallTrans.position = new Vector3(screenToWorldPosition.x, screenToWorldPosition.y, 0);
            upgradeSelectDragBallTrans.gameObject.SetActive(true);
            upgradeSelectDragBallImage.sprite = ballSpriteList[ballIndex];
            upgradeSelectDragBallImage.SetNativeSize();
            nowSelectDragBallIndex = ballIndex;
            isDrag = true;
        }
    }
    public void BeginDragInfo() {
        if (dataManager.dbUser.ballLevel[nowSelectBallIndex] > 0) {
            M_SoundManager.Instance.equip.Play();
            Vector3 screenToWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            upgradeSelectDragBallTrans.position = new Vector3(screenToWorldPosition.x, screenToWorldPosition.y, 0);
            upgradeSelectDragBallTrans.gameObject.SetActive(true);
            upgradeSelectDragBallImage.sprite = ballSpriteList[nowSelectBallIndex];
            upgradeSelectDragBallImage.SetNativeSize();
            nowSelectDragBallIndex = nowSelectBallIndex;
            isDrag = true;
        }
    }
    /// <summary>
    /// Restores a slot after a drop onto it by showing its image, stopping its hover tween and
    /// scaling it back to 1.
    /// </summary>
    public void DropDragInDragDeck(int deckIndex) {
        M_SoundManager.Instance.equip.Play();
        ballImage[deckIndex].gameObject.SetActive(true);
        deckArea[deckIndex].DOKill();
        deckArea[deckIndex].DOScale(1, 0.1f);
        UpdateDeck();
    }
    /// <summary>
    /// The guard checks ownership of nowSelectBallIndex but places nowSelectDragBallIndex. In the
    /// shown drag starts these are the same ball, because each start selects the dragged ball
    /// first.
    /// </summary>
    public void DropDrag(int deckIndex) {
        if (nowSelectBallIndex != -1 && nowSelectDragBallIndex != -1 && dataManager.dbUser.ballLevel[nowSelectBallIndex] > 0) {
            M_SoundManager.Instance.equip.Play();
            if(deckIndex == 1 && nowSelectBallIndex == 1) {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.TUTORIAL_READY_1_2, this, null);
            }else if(deckIndex == 0 && nowSelectBallIndex == 0) {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.TUTORIAL_READY_1, this, null);
            }
            // A ball already in another slot is moved, not copied. For example, with deck [3, -1,
            // 5], dropping ball 5 on slot 0 gives [5, -1, -1]: its old slot becomes -1 and ball 3
            // in the target slot is replaced.
            if (nowBallDeck.Contains(nowSelectDragBallIndex)) {
                int tempIndex = nowBallDeck.IndexOf(nowSelectDragBallIndex);
                if (deckIndex != tempIndex) {
                    nowBallDeck.RemoveAt(tempIndex);
                    nowBallDeck.Insert(tempIndex, -1);
                }
            }
            // Replaces the target slot in place. Whatever ball was there leaves the deck.
            nowBallDeck.RemoveAt(deckIndex);
            nowBallDeck.Insert(deckIndex, nowSelectDragBallIndex);

            UpdateDeck();
            nowSelectDeckIndex = -1;
            nowSelectDragBallIndex = -1;
            deckArea[deckIndex].DOKill();
            deckArea[deckIndex].DOScale(1, 0.1f);

            // The full-deck notification and the analytics event fire once, on the first drop that
            // leaves every one of the ballDeckMaxCount slots holding a ball. After that the stored
            // flag stops further checks.
            if (!dataManager.dbUser.isComplate5BallDeck) {
                int ballCount = 0;
                for (int i = 0; i < VarList.ballDeckMaxCount; i++) {
                    if (nowBallDeck[i] >= 0) {
                        ballCount++;
                    }
                }
                if (ballCount >= VarList.ballDeckMaxCount) {
                    SA.Analytics.Google.Manager.Client.SendEventHit(VarList.nowVer.ToString() + newOrUpdateString, "공5개", "공5개", -1);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_COMPLATE_5_BALL_DECK, this, null);
                }
            }
        }
    }
    /// <summary>
    /// Appends only when the ball is not equipped and the list has fewer than ballDeckMaxCount
    /// entries. Since Start fills the list to that size, this can add a ball only after
    /// OnConvertBallDeckList has removed empty slots.
    /// </summary>
    public void ClickBallDragEquip() {
        if (!nowBallDeck.Contains(nowSelectBallIndex) && nowBallDeck.Count < VarList.ballDeckMaxCount) {
            nowBallDeck.Add(nowSelectBallIndex);
            UpdateDeck();
        }
    }
    /// <summary>
    /// Does nothing while isPointerEnterInDeckIndex holds a slot, for example during a drag that
    /// started in a slot, so a click that begins a drag does not also unequip the ball.
    /// </summary>
    public void ClickDeckBallUnequip(int deckIndex) {
        if (isPointerEnterInDeckIndex == -1) {
            nowBallDeck.RemoveAt(deckIndex);
            nowBallDeck.Insert(deckIndex, -1);
            UpdateDeck();
        }
    }
    public void PointerEnterDeck(int deckIndex) {
        if (isDrag) {
            StartCoroutine(PointerEnterDeckCor(deckIndex));
        }
    }
    /// <summary>
    /// Waits one frame before recording the hovered slot. SetAsLastSibling draws the slot above its
    /// neighbours while it scales to 1.2.
    /// </summary>
    public IEnumerator PointerEnterDeckCor(int deckIndex) {
        yield return null;
        isPointerEnterInDeckIndex = deckIndex;
        deckArea[deckIndex].SetAsLastSibling();
        deckArea[deckIndex].DOKill();
        deckArea[deckIndex].DOScale(1.2f, 0.1f);
    }
    public void PointerExitDeck(int deckIndex) {
        if (isDrag) {
            StartCoroutine(PointerExitDeckCor(deckIndex));
        }
    }
    /// <summary>
    /// Also waits one frame, so an exit and an enter fired together when moving between slots are
    /// applied in the order they came and the new slot wins. DOKill stops a pending grow tween
    /// before scaling back to 1.
    /// </summary>
    public IEnumerator PointerExitDeckCor(int deckIndex) {
        yield return null;
        isPointerEnterInDeckIndex = -1;
        deckArea[deckIndex].DOKill();
        deckArea[deckIndex].DOScale(1, 0.1f);
    }
    /// <summary>
    /// Stops any running tween on every slot and scales each back to 1, which clears hover
    /// enlargement whose exit event never arrived.
    /// </summary>
    private void InitDeckArea() {
        for (int i = 0; i < deckArea.Length; i++) {
            deckArea[i].DOKill();
            deckArea[i].DOScale(1, 0.1f);
        }
    }
}
