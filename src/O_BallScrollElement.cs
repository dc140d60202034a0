/*
 * Shows one ball in a list that the player can click, dimmed until the ball is owned. Awake finds
 * the image, the "new" marker and the level label by child order. One frame after Start, the level
 * stored in M_DataManager decides between the owned look (full alpha, "lv. N", and a looping pulse
 * on the marker the first time it is seen) and the locked look (alpha 0.2, label and marker
 * hidden). The BUY_IN_APP_BALL_ACTIVE and UPGRADE_BALL events refresh only the element whose
 * ballIndex matches the payload. Clicks pass ballIndex to ballDeck.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZennoVia.EnumList;

public class O_BallScrollElement : MonoBehaviour , IPointerClickHandler{

	private Text lvText;
	private Transform newText;

	public int ballIndex;

	public O_BallDeck ballDeck;
	private Image ballImage;

	private void InitEventListener(){
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.UPGRADE_BALL, OnEvent);
	}

	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		case EVENT_TYPE.BUY_IN_APP_BALL_ACTIVE:
			OnBuyInAppBallActive((int)param);
			break;
		case EVENT_TYPE.UPGRADE_BALL:
			OnUpgradeBall((int)param);
			break;
		default:
			break;
		}
	}

	void OnBuyInAppBallActive(int param){
		if (ballIndex == param) {
			ActiveBall ();
		}
	}

	void Awake(){
		// Relies on the child order image, marker, level text; child 3 is also toggled for balls
		// 10 and 11.
		ballImage = transform.GetChild (0).GetComponent<Image> ();
		newText = transform.GetChild (1).GetComponent<Transform> ();
		lvText = transform.GetChild (2).GetComponent<Text> ();
	}

	public void OnPointerClick(PointerEventData param){

		ballDeck.ClickBallElement (ballIndex);

	}

	public IEnumerator Start(){

		InitEventListener ();

		// The data is read one frame after the listeners are registered, not during Start's first
		// frame.
		yield return null;
		var ballLv = M_DataManager.Instance.dbUser.ballLevel [ballIndex];

		if (ballLv > 0) {

			lvText.text = "lv. " + ballLv;
			lvText.gameObject.SetActive (true);

			// A zero-length fade sets the alpha at once.
			ballImage.DOFade (1, 0);

			if (!M_DataManager.Instance.dbUser.isShowNewBall [ballIndex]) {

				// Posts the index so the "seen" flag can be recorded, meaning the marker pulses
				// only while that flag was still false.
				M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.UPDATE_DB_IS_SHOW_NEW_BALL, this, ballIndex);

				newText.gameObject.SetActive (true);

				// SetLoops(-1) repeats the punch until the tween is killed.
				newText.DOPunchScale(Vector3.one * 0.2f, 0.8f, 1, 1).SetLoops(-1);

			} else {
				
				newText.gameObject.SetActive (false);

			}	

			// Child 3 is hidden once ball 10 or 11 has a level and shown while it has none.
			if (ballIndex == 10 || ballIndex == 11) {
				transform.GetChild (3).gameObject.SetActive (false);
			}

		} else {

			if (ballIndex == 10 || ballIndex == 11) {
				transform.GetChild (3).gameObject.SetActive (true);
			}

			lvText.gameObject.SetActive (false);

			ballImage.DOFade (0.2f, 0);

			newText.gameObject.SetActive (false);
		}
	}

	void OnUpgradeBall(int param){
		if (param == ballIndex) {
			var tmpLv = M_DataManager.Instance.dbUser.ballLevel [ballIndex];
			lvText.text = "lv. " + tmpLv;
			lvText.gameObject.SetActive (true);

			if (ballIndex == 10 || ballIndex == 11) {
				transform.GetChild (3).gameObject.SetActive (false);
			}

		}
	}

	/// <summary>
	/// Reached through the purchase event; it reads the stored level, so that level must already be
	/// set when the event is posted.
	/// </summary>
	public void ActiveBall(){

		ballImage.DOFade (1, 0);
		var ballLv = M_DataManager.Instance.dbUser.ballLevel [ballIndex];
		lvText.text = "lv. " + ballLv;

		if (!M_DataManager.Instance.dbUser.isShowNewBall [ballIndex]) {
			lvText.gameObject.SetActive (true);

			M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.UPDATE_DB_IS_SHOW_NEW_BALL, this, ballIndex);

			newText.gameObject.SetActive (true);

			newText.DOPunchScale(Vector3.one * 0.2f, 0.8f, 1, 1).SetLoops(-1);

			if (ballIndex == 10 || ballIndex == 11) {
				transform.GetChild (3).gameObject.SetActive (false);
			}
		}	
	}

}
