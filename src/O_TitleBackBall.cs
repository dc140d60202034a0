/*
 * Repeatedly drops a faint ball from a random x between the two create points. ActiveBall resets
 * it at the top with a random alpha and size, then turns gravity on. Update restarts the drop once
 * the ball falls below deadLine. REMOVE_TITLE_BACK_BALL shrinks it away and stops further
 * restarts.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ZennoVia;

public class O_TitleBackBall : MonoBehaviour {
	private bool isDownEnd;

	private Rigidbody2D rigid;
	private Transform trans;
	private SpriteRenderer image;
	public Transform createLeftPos;
	public Transform createRightPos;
	public Transform deadLine;
	/// <summary>
	/// Set when Update starts a restart and cleared one second after gravity returns; this keeps
	/// Update from starting ActiveBall twice for the same fall.
	/// </summary>
	private bool isComple;
	#region 이벤트 리스너

	private void InitEventListener(){
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.REMOVE_TITLE_BACK_BALL, OnEvent);
	}

	public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null){
		switch (eventType) {
		case EnumList.EVENT_TYPE.REMOVE_TITLE_BACK_BALL:
			OnRemoveTitleBackBall ();
			break;
		}
	}
	#endregion

	private void Awake(){
		rigid = GetComponent<Rigidbody2D> ();
		image = GetComponent<SpriteRenderer> ();

		trans = transform;
	}

	private void OnRemoveTitleBackBall(){
		trans.DOScale (0, 0.2f).SetEase(Ease.InBack);

		isDownEnd = true;
	}

	private void Start(){
		InitEventListener ();

		StartCoroutine (ActiveBall (true));
	}

	public IEnumerator ActiveBall(bool isFirst){
		rigid.velocity = Vector2.zero;
		rigid.gravityScale = 0;
		// Zero-duration tweens apply the random alpha and scale immediately.
		image.DOFade(Random.Range(0.05f, 0.1f), 0);
		transform.DOScale(Random.Range(2f, 5f), 0);
		transform.position = new Vector3 (Random.Range (createLeftPos.position.x, createRightPos.position.x), createLeftPos.position.y, createLeftPos.position.z);
		if (isFirst) {
			// Only the first drop waits 2 to 5 seconds, which staggers its start.
			yield return new WaitForSeconds (Random.Range (2.0f, 5.0f));
		}
		rigid.gravityScale = 1;

		yield return new WaitForSeconds (1.0f);
		isComple = false;
	}

	private void Update(){
		if (!isComple) {
			// Once isDownEnd is set, no restart happens and the ball keeps falling while it
			// shrinks.
			if (trans.position.y < deadLine.position.y && !isDownEnd) {
				isComple = true;
				StartCoroutine (ActiveBall (false));
			}
		}
	}
}
