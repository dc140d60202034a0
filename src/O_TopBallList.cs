/*
 * Shows the stage's queued balls as a horizontal UI strip driven by the event manager.
 * INIT_BALL_LIST instantiates one element per prefab index up to the first -1. SET_BALL_LIST lays
 * the elements out left to right and slides the strip in. Each NEXT_BALL_UI shows the info panel
 * for the current ball, shifts the elements left and then posts NEXT_BALL_GAME_FLOW. CLEAR_STAGE
 * slides the strip back out and INACTIVE_BALL_INFO hides the panel. moveBallIndex, the next
 * element to consume, is shared by the layout, MoveBall and the info panel.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ZennoVia;

public class O_TopBallList : MonoBehaviour {
	/// <summary>
	/// A copy of the whole INIT_BALL_LIST array, including any -1 entries; MoveBallInfoPanel reads
	/// it at moveBallIndex.
	/// </summary>
	private int[] ballIndexList;

	public GameObject[] topBallPrf;

	private int moveBallIndex;

	public Transform beforeBallPack;
	public Transform afterBallPack;

	public float leftPadding;
	public float rightPadding;
	public float topBottomPadding;
	public float ballGap;
	public Transform ballPackLeft;
	public Transform moveBallPos;
	public O_TopBallListElement[] ballList;
	public GameObject ballListObject;

	public Transform ballInfoPanel;
	public Transform ballInfoPanelPos;
	private Vector3 ballInfoFirstPos;
	private Coroutine ballInfoCor;

	public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null){
		switch (eventType) {
		case EnumList.EVENT_TYPE.NEXT_BALL_UI:
			OnNextBallUi ();
			break;
		case EnumList.EVENT_TYPE.INIT_BALL_LIST:
			OnInitBallList ((int[])param);
			break;
		case EnumList.EVENT_TYPE.CLEAR_STAGE:
			OnClearStage ();
			break;
		case EnumList.EVENT_TYPE.SET_BALL_LIST:
			OnSetBallList ();
			break;
		case EnumList.EVENT_TYPE.INACTIVE_BALL_INFO:
			OnInactiveBallInfo ();
			break;
		}
	}

	#region 이벤트 핸들러
	/// <summary>
	/// Slides the panel back to its local position from Start, then deactivates it when the slide
	/// ends.
	/// </summary>
	private void OnInactiveBallInfo(){
		ballInfoPanel.DOKill (false);
		ballInfoPanel.DOLocalMoveX (ballInfoFirstPos.x, 0.2f).SetEase (Ease.InBack).OnComplete (() => {
			ballInfoPanel.gameObject.SetActive (false);
		});
	}

	private void OnSetBallList(){
		for (int i = 0; i < ballList.Length; i++) {
			ballList [i].gameObject.SetActive (false);
		}

		moveBallIndex = 0;
		for (int i = 0; i < ballList.Length; i++) {
			ballList [i].gameObject.SetActive (true);
		}

		// The layout is computed with the strip at afterBallPack. The strip then jumps to
		// beforeBallPack and tweens back over 0.7 seconds, so the elements arrive at the computed
		// spots.
		transform.position = afterBallPack.position;

		// The first center sits leftPadding plus half its width right of ballPackLeft; an
		// element's width is BottomRight.x minus TopLeft.x.
		ballList [moveBallIndex].transform.position = ballPackLeft.position + new Vector3 (leftPadding + ((ballList [moveBallIndex].BottomRight.position.x - ballList [moveBallIndex].TopLeft.position.x) * 0.5f), 0, 0);
		for (int i = moveBallIndex + 1; i < ballList.Length; i++) {
			// Example: a previous center x of 2 and width 1, a gap of 0.2 and this width of 0.6
			// give 2 + 0.5 + 0.2 + 0.3 = 3.0; every element takes the first one's y and z.
			ballList [i].transform.position = new Vector3 (
				ballList [i - 1].transform.position.x +
				((ballList [i - 1].BottomRight.position.x - ballList [i - 1].TopLeft.position.x) * 0.5f) +
				ballGap +
				((ballList [i].BottomRight.position.x - ballList [i].TopLeft.position.x) * 0.5f),
				ballList [0].transform.position.y,
				ballList [0].transform.position.z);
		}

		transform.position = beforeBallPack.position;
		transform.DOKill (false);
		transform.DOMoveX (afterBallPack.position.x, 0.7f);
	}

	private void OnClearStage(){
		transform.DOMoveX (beforeBallPack.position.x, 0.7f);
	}

	/// <summary>
	/// Entries before the first -1 become elements, and each picks a prefab from topBallPrf by
	/// index; for example, {2,0,-1,1} builds two elements from prefabs 2 and 0.
	/// </summary>
	private void OnInitBallList(int[] param){
		ballIndexList = new int[param.Length];
		for (int i = 0; i < param.Length; i++) {
			ballIndexList [i] = param [i];
		}

		int len = 0;
		for (int i = 0; i < param.Length; i++) {
			if (param [i] == -1) {
				break;
			}
			++len;
		}

		ballList = new O_TopBallListElement[len];

		for (int i = 0; i < len; i++) {
			// Parented to the strip, so moving the strip moves every element.
			ballList [i] = Instantiate (topBallPrf [param [i]], Vector3.zero, Quaternion.identity, transform).GetComponent<O_TopBallListElement>();
		}

		transform.position = beforeBallPack.position;
	}

	private void OnNextBallUi(){
		StartCoroutine (MoveBall ());
	}
	#endregion

	#region 이벤트 등록
	private void InitEventListener(){
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.NEXT_BALL_UI, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.INIT_BALL_LIST, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.CLEAR_STAGE, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.SET_BALL_LIST, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.INACTIVE_BALL_INFO, OnEvent);
	}
	#endregion

	private void Start(){
		transform.position = beforeBallPack.position;
		// This is the local position OnInactiveBallInfo returns the panel to.
		ballInfoFirstPos = ballInfoPanel.localPosition;

		InitEventListener ();
	}

	/// <summary>
	/// The consumed ball and every one after it move left by the consumed ball's width plus the gap
	/// to its right neighbour, so the next ball takes its place.
	/// </summary>
	public IEnumerator MoveBall(){
		MoveBallInfoPanel ();
		O_TopBallListElement moveBall = ballList [moveBallIndex];

		float tmpBallGap = 0;
		if(moveBallIndex < ballList.Length - 1){
			O_TopBallListElement nextBall = ballList [moveBallIndex + 1];
			// The spacing is recovered from current positions: center distance minus both half
			// widths. The last ball falls back to ballGap.
			tmpBallGap = nextBall.transform.position.x - moveBall.transform.position.x - (((nextBall.BottomRight.position.x - nextBall.TopLeft.position.x) * 0.5f) + ((moveBall.BottomRight.position.x - moveBall.TopLeft.position.x) * 0.5f));
		}else{
			tmpBallGap = ballGap;
		}
			
		for(int i = moveBallIndex; i<ballList.Length; i++){
			ballList [i].transform.DOMoveX (ballList [i].transform.position.x - (moveBall.BottomRight.position.x - moveBall.TopLeft.position.x + tmpBallGap), 0.5f).SetEase(Ease.InBack);
		}
		// Advanced before the wait, so the next call's MoveBallInfoPanel reads the following
		// entry.
		moveBallIndex++;

		yield return new WaitForSeconds (0.5f);

		// After the shared shift, the consumed ball alone moves further left by its width plus
		// leftPadding.
		moveBall.transform.DOMoveX (moveBall.transform.position.x - (moveBall.BottomRight.position.x - moveBall.TopLeft.position.x + leftPadding), 0.5f).SetEase(Ease.OutExpo);

		// Game flow continues only after the 0.5-second shift.
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.NEXT_BALL_GAME_FLOW, this, null);
	}

	public void MoveBallInfoPanel(){
		ballInfoPanel.gameObject.SetActive (true);
		// Posted before MoveBall increments moveBallIndex, so the info describes the ball being
		// consumed.
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.SET_BALL_INFO, this, ballIndexList[moveBallIndex]);

		ballInfoPanel.DOKill (false);
		ballInfoPanel.DOLocalMoveX (ballInfoPanelPos.localPosition.x, 0.2f).SetEase (Ease.OutBack);
	}
}
