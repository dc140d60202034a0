/*
 * Catches player balls, holds them at the arrow child and fires them in the arrow's direction.
 * Entering the trigger starts ShotBall, which removes gravity and velocity, tweens the ball to the
 * arrow in 0.2 s, waits 0.7 s, restores gravity and adds force along arrow.up times power.
 * containBallCount counts the held balls. While it is above zero, ShowColor cycles the palette
 * with a looping punch, and the visuals reset when the last ball leaves. CLEAR_STAGE and
 * RETURN_BALL stop the latest ShotBall and reset the visuals, and RETURN_BALL also zeroes the
 * count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ZennoVia.EnumList;

public class O_ChangAngle : MonoBehaviour {

	/// <summary>
	/// Holds only the most recently started ShotBall, so the event handlers can stop that one
	/// alone.
	/// </summary>
	private Coroutine cor;
	private Vector3 firstScale;

	private int containBallCount;

	private Color[] showColor;
	private int showColorCount;

	public float power;
	private Transform arrow;
	private SpriteRenderer showImage;
	private Color firstShowColor;

	/// <summary>
	/// Cached waits shared by every flash step and every hold.
	/// </summary>
	private WaitForSeconds showColorSecond = new WaitForSeconds(0.08f);
	private WaitForSeconds shotBallSecond = new WaitForSeconds(0.7f);

	private M_SoundManager soundManager;

	private bool isNowShow;

	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		case EVENT_TYPE.CLEAR_STAGE:
			OnClear();
			break;
		case EVENT_TYPE.RETURN_BALL:
			OnReturnBall ();
			break;
		default:
			break;
		}
	}

	void OnReturnBall(){
		if (cor != null && gameObject.activeSelf) {
			containBallCount = 0;
			StopCoroutine (cor);

			isNowShow = false;
			// isNowShow being false lets ShowColor's loop exit after its current wait.
			transform.DOKill ();

			transform.localScale = firstScale;
			showImage.color = firstShowColor;
			
		}
	}

	void OnClear(){
		if (cor != null && gameObject.activeSelf) {
			StopCoroutine (cor);

			isNowShow = false;
			transform.DOKill ();

			transform.localScale = firstScale;
			showImage.color = firstShowColor;

		}
	}

	private void InitEventListener(){
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.CLEAR_STAGE, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.RETURN_BALL, OnEvent);
	}

	void Start(){
		InitEventListener ();

		soundManager = M_SoundManager.Instance;
	}

	void Awake(){
		firstScale = transform.localScale;

		containBallCount = 0;

		arrow = transform.GetChild (0);
		showImage = transform.GetChild (1).GetComponent<SpriteRenderer> ();
		firstShowColor = showImage.color;
		showColor = VarList.changeAngleShowColor;
		// Cached length used to wrap the palette index in ShowColor.
		showColorCount = showColor.Length;
	}

	/// <summary>
	/// Started only when not already flashing; every held ball adds to containBallCount in
	/// ShotBall.
	/// </summary>
	public IEnumerator ShowColor(){

		transform.DOKill ();
		transform.DOPunchScale (Vector3.one * 0.2f, 0.05f, 1, 1).SetLoops (-1);

		isNowShow = true;

		var tmpColorIndex = 0;

		while (isNowShow) {

			showImage.color = showColor [tmpColorIndex];
			tmpColorIndex++;
			// Wraps the index, so a three-colour palette shows 0, 1, 2, 0, and so on.
			if (tmpColorIndex >= showColorCount) {
				tmpColorIndex = 0;
			}

			yield return showColorSecond;
		}
	}

	public void OnTriggerEnter2D(Collider2D col){
		if (col.tag.Equals ("PlayerBall")) {

			soundManager.changeAngleReady.Play ();

			var tmpBall = col.GetComponent<O_Ball> ();
			cor = StartCoroutine (ShotBall (tmpBall));
		}
	}

	public IEnumerator ShotBall(O_Ball tmpBall){
		containBallCount++;
		// Starts ShowColor only if no flash is running, so only one flash runs at a time.
		if (!isNowShow) {
			StartCoroutine (ShowColor ());
		}

		var rigid = tmpBall.GetComponent<Rigidbody2D> ();

		rigid.gravityScale = 0;
		rigid.velocity = Vector2.zero;

		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.CAMERA_SHAKE, this, 0.1f);

		// The tween moves the ball directly, and zero gravity and velocity keep physics from
		// pulling it off course.
		tmpBall.transform.DOMove (arrow.transform.position, 0.2f).OnStepComplete (() => {
			rigid.gravityScale = 0;
		}).OnComplete (() => {
			rigid.velocity = Vector2.zero;
		});

		yield return shotBallSecond;

		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.CAMERA_SHAKE, this, 0.1f);

		rigid.gravityScale = VarList.gravityScale;
		// The force follows the arrow child's up axis, so rotating the arrow aims the shot.
		rigid.AddForce (arrow.up.normalized * power);

		soundManager.changeAngleShot.Play ();

		containBallCount--;
		// The reset uses <= because the count can fall below zero when a return zeroed it while
		// another held ball was still waiting.
		if (containBallCount <= 0) {

			isNowShow = false;
			transform.DOKill ();

			transform.localScale = firstScale;
			showImage.color = firstShowColor;
		}

	}

	public IEnumerator SetVelocity(Rigidbody2D col){
		yield return null;

		if (col.velocity.magnitude > VarList.ballMaxSpeed) {
			col.velocity = col.velocity.normalized * VarList.ballMaxSpeed;
		}
	}

}
