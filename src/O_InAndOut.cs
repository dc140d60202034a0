/*
 * Swallows a player ball and hands it on through the event manager. One frame after Start it
 * announces itself with ADD_IN_AND_OUT and its index, and it posts REMOVE_IN_AND_OUT when
 * disabled. A ball entering while its inAndOutTrans is null is pulled to the center with gravity
 * and velocity zeroed and its sprite shrunk. After 0.2 seconds, PLAY_IN_AND_OUT carries an
 * InAndOutInfo to the receiver. CLEAR_STAGE and RETURN_BALL stop the InBall coroutines that are
 * still pending.
 */
using UnityEngine;
using System.Collections;
using ZennoVia;
using DG.Tweening;
using System.Collections.Generic;

public class O_InAndOut : MonoBehaviour {
	/// <summary>
	/// Holds each InBall coroutine started here so that CLEAR_STAGE and RETURN_BALL can stop them.
	/// </summary>
	private List<Coroutine> corList = new List<Coroutine> (); 
	public CircleCollider2D circleCol;
	/// <summary>
	/// Cached and reused for every pull; the 0.2 seconds match the DOMove and DOScale durations in
	/// InBall.
	/// </summary>
	private WaitForSeconds inBallSecond = new WaitForSeconds (0.2f);
	private M_SoundManager soundManager;
	private Transform colorCircle;
	private Vector3 firstScale;
	private Transform trans;
	public int index;

	#region 이벤트 핸들러 관련
	public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null){
		switch (eventType) {
		case EnumList.EVENT_TYPE.CLEAR_STAGE:
			OnClear ();
			break;
		case EnumList.EVENT_TYPE.RETURN_BALL:
			OnReturnBall ();
			break;
		}
	}

	/// <summary>
	/// Stopping the pending InBall coroutines keeps a ball still being pulled from being handed on
	/// with PLAY_IN_AND_OUT; this is skipped while the object is inactive.
	/// </summary>
	private void OnReturnBall(){
		if (gameObject.activeSelf) {
			foreach (Coroutine cor in corList) {
				StopCoroutine (cor);
			}
		}
	}

	private void OnClear(){
		if (gameObject.activeSelf) {
			foreach (Coroutine cor in corList) {
				StopCoroutine (cor);
			}
		}
	}

	private void InitEventListener(){
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.CLEAR_STAGE, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.RETURN_BALL, OnEvent);
	}
	#endregion

	private void Awake(){
		trans = transform;
		circleCol = GetComponent<CircleCollider2D> ();
		colorCircle = trans.GetChild (0);
		// Base scale of the colored child. It is restored before each punch so that overlapping
		// punches do not add up.
		firstScale = colorCircle.localScale;
	}

	private IEnumerator Start(){
		InitEventListener ();

		soundManager = M_SoundManager.Instance;

		yield return null;//Flyweight Index Set 시간차(코루틴이기때문)
		// Listeners receive this instance as sender and index as the parameter.
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.ADD_IN_AND_OUT, this, index);
	}

	private void OnDisable(){
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.REMOVE_IN_AND_OUT, this, index);
	}

	public void ShowAction(){
		colorCircle.DOKill (false);

		colorCircle.localScale = firstScale;
		colorCircle.DOPunchScale (Vector3.one * 0.5f, 0.2f, 1, 1);

		// Unlike entry and exit, trans tweens are not killed here, so this 1500-degree world-axis
		// spin adds onto any spin already running.
		trans.DORotate (new Vector3(0, 0, 1500), 0.9f, RotateMode.WorldAxisAdd).SetEase (Ease.OutExpo);
	}

	public void OnTriggerEnter2D(Collider2D col){
		if (col.tag.Equals ("PlayerBall")) {
			O_Ball tmpBall = col.GetComponent<O_Ball> ();


			// Only balls with a null inAndOutTrans are taken in; AfterMove is where the shown code
			// sets it back to null.
			if (tmpBall.inAndOutTrans == null) {
				soundManager.inAndOut.Play ();
				Coroutine cor = StartCoroutine (InBall (tmpBall));
				corList.Add (cor);
			} else {
				return;
			}
		}
	}

	public IEnumerator InBall(O_Ball tmpBall){
		colorCircle.DOKill (false);

		colorCircle.localScale = firstScale;
		colorCircle.DOPunchScale (Vector3.one * 0.5f, 0.2f, 1, 1);

		trans.DOKill (false);
		trans.DORotate (new Vector3(0, 0, 1500), 0.9f, RotateMode.WorldAxisAdd).SetEase (Ease.OutExpo);

		Rigidbody2D tmpRigid = tmpBall.GetComponent<Rigidbody2D> ();
		// Captured per ball before the velocity is zeroed and passed on inside InAndOutInfo.
		Vector2 beforeVelocity = tmpRigid.velocity;
		// With gravity and velocity zeroed, the 0.2-second DOMove alone carries the ball to the
		// center; gravity is not restored in this class.
		tmpRigid.gravityScale = 0;
		tmpRigid.velocity = Vector2.zero;
		tmpRigid.transform.DOMove (trans.position, 0.2f);
		tmpBall.spriteTrans.DOScale (0, 0.2f);

		yield return inBallSecond;

		// The receiver gets index, the ball transform, the pre-entry velocity, this transform, the
		// ball's firstScale and the ball itself.
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.PLAY_IN_AND_OUT, this, new InAndOutInfo(index, tmpBall.transform, beforeVelocity, transform, tmpBall.firstScale, tmpBall));
	}

	/// <summary>
	/// Exit replays the same punch and spin as entry, restarting both from the base scale.
	/// </summary>
	public void OnTriggerExit2D(Collider2D col){
		if (col.tag.Equals ("PlayerBall")) {
			colorCircle.DOKill (false);

			colorCircle.localScale = firstScale;
			colorCircle.DOPunchScale (Vector3.one * 0.5f, 0.2f, 1, 1);

			trans.DOKill (false);
			trans.DORotate (new Vector3(0, 0, 1500), 0.9f, RotateMode.WorldAxisAdd).SetEase (Ease.OutExpo);
		}
	}

	/// <summary>
	/// The ball's inAndOutTrans is cleared one frame after the coroutine starts, so for the rest of
	/// that frame OnTriggerEnter2D still ignores the ball.
	/// </summary>
	public IEnumerator AfterMove(O_Ball param){
		yield return null;

		param.inAndOutTrans = null;
	}
} 
