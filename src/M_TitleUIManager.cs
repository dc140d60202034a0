/*
 * Runs the title screen. Start registers for the BUY_NO_ADS event, resets the time scale and
 * launches the TitleShow intro sequence, which starts the looping hair, ball and wink animations.
 * A frame later, Start posts the effect-mute and visit-count notifications. Data changes are never
 * written directly: coin, hidden-coin and visit updates go out as M_EventManager notifications.
 * The start button plays StartGameCor, which slides the controls back to their cached positions
 * before posting CHANGE_SCENE. Escape or the exit buttons toggle an exit panel that pauses scaled
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using ZennoVia;

public class M_TitleUIManager : MonoBehaviour, IEventListener {
	public Transform hiddenBallSpeak;
	public Text warningText1;
	public Text warningText2;
	public Text warningText3;
	public GameObject cover;
	public Transform coinButton;
	public Transform hiddenMoreGamesButton;
	public Transform hiddenMoreGamesButtonSub;
	public Transform gotCoinButton;
	public Transform tanObject;
	public Transform tanObjectPos;
	public GameObject wink;
	public GameObject happy;
	public GameObject love;
	public Transform head;
	public Transform hair1;
	public Transform hair2;
	public Transform title;
	public Transform noAdsButton;
	public Transform noAdsButtonSub;
	public Transform percentBadge;
	public Transform startButton;
	public Transform rankingButton;
	public Transform rateButton;
	public Transform bestSub;
	public Text bestText;
	public Transform startButtonPos;
	public Transform rankingButtonPos;
	public Transform rateButtonPos;
	public Transform bestSubPos;
	public Transform headPos;
	public Transform hair1Pos;
	public Transform hair2Pos;
	public Transform headBall;
	public Transform headBallBeforePos;
	public Transform headBallAfterPos;
	/// <summary>
	/// Filled in Awake from the buttons' starting places, so StartGameCor can send them back there
	/// when the game starts.
	/// </summary>
	private Vector3 bestSubFirstPos;
	private Vector3 startButtonFirstPos;
	private Vector3 rankingButtonFirstPos;
	private Vector3 rateButtonFirstPos;
	public Transform hiddenTitleMovePos;
	/// <summary>
	/// Kept so ShowHiddenTitle can stop the endless wink loop started by TitleShow.
	/// </summary>
	private Coroutine winkCor;
	/// <summary>
	/// Set by StartGame; TitleShow reads it so the endless hint punch is not started once the
	/// player has already pressed start.
	/// </summary>
	private bool isClickStart;
	public PaperPlaneTools.RateBoxPrefabScript rateBox;
	public GameObject rateUsPanel;
	public GameObject rateUsPopUp;

	public GameObject gameExitPanel;
	/// <summary>
	/// Tracks whether the exit panel is open, so one method can both open and close it.
	/// </summary>
	private bool isExitPopUp;

	// For Test
	public void Reset () {
		M_DataManager.Instance.DataClear ();
		M_DataManager.Instance.InitData ();
	}

	public void Money () {
		// Adds 99999 to the current coins and posts the total; the listener of UPDATE_DB_NOW_COIN
		// stores it.
		int nowCoin = M_DataManager.Instance.dbUser.nowCoin + 99999;
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN, this, nowCoin);
	}

	void Awake () {
		// Awake runs before Start, so these are the positions before TitleShow moves anything.
		bestSubFirstPos = bestSub.localPosition;
		startButtonFirstPos = startButton.localPosition;
		rankingButtonFirstPos = rankingButton.localPosition;
		rateButtonFirstPos = rateButton.localPosition;
	}

	public IEnumerator TitleShow () {
		warningText1.DOFade (1f, 0.2f);
		warningText2.DOFade (1f, 0.2f);
		warningText3.DOFade (1f, 0.2f);

		// Two blinks of 0.2s steps plus a 0.8s pause: the warnings fade out and the head drops
		// 1.6s after TitleShow starts.
		yield return new WaitForSeconds (0.2f);
		wink.SetActive (true);
		yield return new WaitForSeconds (0.2f);
		wink.SetActive (false);
		yield return new WaitForSeconds (0.2f);
		wink.SetActive (true);
		yield return new WaitForSeconds (0.2f);
		wink.SetActive (false);

		yield return new WaitForSeconds (0.8f);

		warningText1.DOFade (0f, 0.2f);
		warningText2.DOFade (0f, 0.2f);
		warningText3.DOFade (0f, 0.2f);
		head.DOLocalMoveY (headPos.localPosition.y, 0.2f).SetEase (Ease.OutBack);
		hair1.DOLocalMoveY (hair1Pos.localPosition.y, 0.2f).SetEase (Ease.OutBack);
		hair2.DOLocalMoveY (hair2Pos.localPosition.y, 0.2f).SetEase (Ease.OutBack);
		yield return new WaitForSeconds (0.2f);
		StartCoroutine (RotateHair ());
		StartCoroutine (BounceBall ());
		winkCor = StartCoroutine (Wink ());
		title.DOScaleX (1f, 0.3f).SetEase (Ease.OutBack);
		M_SoundManager.Instance.intro.Play ();
		yield return new WaitForSeconds (0.05f);
		M_ThirdPartyManager.Instance.ShowCrossMarketing ();
		// The no-ads button is shown only to players who have not bought it; its sub button
		// appears only from the fifth visit on.
		if (M_DataManager.Instance.dbUser.isBuyNoAds == false) {
			noAdsButton.DOScale (1f, 0.1f).SetEase (Ease.OutBack);
			yield return new WaitForSeconds (0.05f);
			if (M_DataManager.Instance.dbUser.visitCount >= 5) {
				noAdsButtonSub.DOScale (1f, 0.1f).SetEase (Ease.OutBack);
			}
		}
		yield return new WaitForSeconds (0.05f);
		bestSub.DOLocalMoveX (bestSubPos.localPosition.x, 0.2f).SetEase (Ease.OutBack);
		yield return new WaitForSeconds (0.1f);
		rankingButton.DOLocalMoveY (rankingButtonPos.localPosition.y, 0.2f).SetEase (Ease.OutBack);
		yield return new WaitForSeconds (0.1f);
		startButton.DOLocalMoveY (startButtonPos.localPosition.y, 0.2f).SetEase (Ease.OutBack);
		yield return new WaitForSeconds (0.1f);
		rateButton.DOLocalMoveY (rateButtonPos.localPosition.y, 0.2f).SetEase (Ease.OutBack);
		yield return new WaitForSeconds (0.1f);
		percentBadge.DOScale (1f, 0.1f).SetEase (Ease.OutBack);
		if (!M_DataManager.Instance.dbUser.isGotHiddenCoin) {
			hiddenBallSpeak.DOScale (1f, 0.1f).SetEase (Ease.OutBack);
		}
		yield return new WaitForSeconds (0.1f);
		if (!M_DataManager.Instance.dbUser.isGotHiddenCoin && !isClickStart) {
			// SetLoops(-1) repeats forever; StartGameCor ends it with DOKill.
			hiddenBallSpeak.DOPunchScale (Vector3.one * 0.2f, 1f, 1).SetLoops (-1);
		}
	}

	/// <summary>
	/// Each tween lasts exactly as long as the wait after it, so the drop and the rise never
	/// overlap; one bounce takes 1s.
	/// </summary>
	public IEnumerator BounceBall () {
		while (true) {
			headBall.DOLocalMoveY (headBallBeforePos.localPosition.y, 0.5f).SetEase (Ease.InExpo);
			yield return new WaitForSeconds (0.5f);
			headBall.DOLocalMoveY (headBallAfterPos.localPosition.y, 0.5f).SetEase (Ease.OutExpo);
			yield return new WaitForSeconds (0.5f);
		}
	}

	public IEnumerator Wink () {
		while (true) {
			wink.SetActive (true);
			yield return new WaitForSeconds (0.2f);
			wink.SetActive (false);
			// The wink shows for 0.2s in every 3.2s cycle.
			yield return new WaitForSeconds (3f);
		}
	}

	public IEnumerator RotateHair () {
		while (true) {
			// Four yoyo loops of a 20-degree relative turn swing out and back twice in 0.8s, an
			// even count that leaves the hair at its start angle; the swing repeats every 2s.
			hair1.DORotate (new Vector3 (0f, 0f, 20f), 0.2f, RotateMode.WorldAxisAdd).SetLoops (4, LoopType.Yoyo);
			hair2.DORotate (new Vector3 (0f, 0f, -20f), 0.2f, RotateMode.WorldAxisAdd).SetLoops (4, LoopType.Yoyo);
			yield return new WaitForSeconds (2f);
		}
	}

	private void InitEventListener () {
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.BUY_NO_ADS, OnEvent);
	}

	/// <summary>
	/// Only BUY_NO_ADS is registered in InitEventListener, so it is the only case handled.
	/// </summary>
	public void OnEvent (EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
		switch (eventType) {
			case EnumList.EVENT_TYPE.BUY_NO_ADS:
				OnBuyNoAds ();
				break;
		}
	}

	private void OnBuyNoAds () {
		// A zero duration hides the button at once.
		noAdsButton.DOScale (0f, 0f);
	}

	public IEnumerator Start () {
		InitEventListener ();
		M_GameManager.Instance.isPossibleOneMore = true;
		bestText.text = M_DataManager.Instance.dbUser.bestStage.ToString ();
		// The exit panel sets timeScale to 0, and WaitForSeconds runs on scaled time, so without
		// this reset the intro sequence would stall.
		Time.timeScale = 1f;
		StartCoroutine (TitleShow ());

		yield return null;
		bool isSoundMute = M_DataManager.Instance.dbUser.isEffectMute;
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, isSoundMute);
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.UPDATE_DB_VISIT_COUNT, this);
		// Compared for equality, so the rate panel opens only at a count of exactly 5, unlike the
		// no-ads sub button, which stays from 5 up.
		if (M_DataManager.Instance.dbUser.visitCount == 5) {
			ActiveRateUsControl (true);
		}
	}

	public void StartGame () {
		isClickStart = true;
		M_SoundManager.Instance.click.Play ();
		cover.SetActive (true);
		StartCoroutine (StartGameCor ());
	}

	public IEnumerator StartGameCor () {
		// The hint may still run its endless punch loop; killing it first keeps that loop from
		// fighting the shrink tween.
		hiddenBallSpeak.DOKill ();
		hiddenBallSpeak.DOScale (0f, 0.2f).SetEase (Ease.InBack);

		if (M_DataManager.Instance.dbUser.isBuyNoAds == false) {
			noAdsButton.DOScale (0f, 0.2f).SetEase (Ease.InBack);
		}
		yield return new WaitForSeconds (0.05f);
		bestSub.DOLocalMoveX (bestSubFirstPos.x, 0.2f).SetEase (Ease.InBack);
		yield return new WaitForSeconds (0.1f);
		rankingButton.DOLocalMoveY (rankingButtonFirstPos.y, 0.2f).SetEase (Ease.InBack);
		yield return new WaitForSeconds (0.1f);
		startButton.DOLocalMoveY (startButtonFirstPos.y, 0.2f).SetEase (Ease.InBack);
		yield return new WaitForSeconds (0.1f);
		rateButton.DOLocalMoveY (rateButtonFirstPos.y, 0.2f).SetEase (Ease.InBack);
		yield return new WaitForSeconds (0.1f);
		tanObject.DOLocalMoveX (tanObjectPos.localPosition.x, 0.2f).SetEase (Ease.InBack);
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.REMOVE_TITLE_BACK_BALL, this);
		yield return new WaitForSeconds (0.2f);
		percentBadge.DOScale (0f, 0.2f).SetEase (Ease.InBack);
		yield return new WaitForSeconds (0.2f);
		// The scene change is posted 0.85s after StartGameCor begins (0.05 + 4×0.1 + 0.2 + 0.2),
		// after the controls have left the screen.
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.CHANGE_SCENE, this, 2);
	}

	public void ShowHiddenTitle () {
		StopCoroutine (winkCor);

		// Random.Range with int arguments excludes the maximum, so it returns 0 or 1, an even
		// chance of love or happy.
		if (Random.Range (0, 2) == 0) {
			love.SetActive (true);
		} else {
			happy.SetActive (true);
		}
		// Before the hidden coin is claimed this shows the coin button; after ClickHiddenCoin it
		// shows the more-games buttons instead.
		if (!M_DataManager.Instance.dbUser.isGotHiddenCoin) {
			coinButton.gameObject.SetActive (true);
		} else {
			hiddenMoreGamesButton.gameObject.SetActive (true);
			hiddenMoreGamesButtonSub.gameObject.SetActive (true);
			hiddenMoreGamesButtonSub.DOPunchScale (Vector3.one * 0.2f, 0.4f, 1).SetLoops (-1);
		}
		// The title is turned off only when its slide completes, so it stays visible while it
		// moves.
		title.DOMoveX (hiddenTitleMovePos.position.x, 0.2f).OnComplete (() => {
			title.gameObject.SetActive (false);
		});
	}

	public void ActiveRateUsControl(bool isActive) {
		if (isActive) {
			rateUsPanel.SetActive(true);
		} else {
			rateUsPanel.SetActive(false);
		}
	}

	public void ActiveGameExitControl() {
		if (!isExitPopUp) {
			gameExitPanel.SetActive(true);
			// With timeScale 0, scaled-time waits and tweens are frozen until the panel closes
			// again.
			Time.timeScale = 0f;
			isExitPopUp = true;
		} else {
			gameExitPanel.SetActive(false);
			Time.timeScale = 1f;
			isExitPopUp = false;
		}
	}

	public void ClickExit(bool isExit) {
		// The panel is open when its buttons are pressed, so false toggles it closed and restores
		// the time scale.
		if (!isExit) {
			ActiveGameExitControl();
		} else {
			Application.Quit();
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			ActiveGameExitControl();
		}
	}

	public void ClickHiddenCoin () {
		M_SoundManager.Instance.manayCoin.Play ();
		// Posts the current coins plus VarList.hiddenCoin, then marks the hidden coin as taken,
		// which changes what ShowHiddenTitle shows next time.
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN, this, M_DataManager.Instance.dbUser.nowCoin + VarList.hiddenCoin);
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.UPDATE_DB_IS_GOT_HIDDEN_COIN, this);
		coinButton.gameObject.SetActive (false);
		gotCoinButton.gameObject.SetActive (true);
		gotCoinButton.DOScale (1f, 0.1f);
	}

	public void ClickHiddenLink () {
		M_ThirdPartyManager.Instance.ClickExtraHidden ();
	}

	public void ClickMoreGames () {
		M_ThirdPartyManager.Instance.ClickMoreGame ();
	}

	public void ClickRate () {
		M_SoundManager.Instance.click.Play();
		M_ThirdPartyManager.Instance.ClickRate ();
	}

	public void ClickLeaderboard () {
		M_SoundManager.Instance.click.Play();
		M_ThirdPartyManager.Instance.ShowLeaderBoard ();
	}

	public void ClickBuyInApp (string id) {
		M_SoundManager.Instance.click.Play();
		M_ThirdPartyManager.Instance.PurchaseItem (id);
	}
}
