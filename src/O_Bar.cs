using UnityEngine;
using DG.Tweening;

/// <summary>
/// Optional back-and-forth mover that runs only while the object is enabled.
/// </summary>
public class O_Bar : MonoBehaviour {

	public bool isMove;
	public float moveDist;
	public float duringTime;
	public bool isVertical;
	private Vector3 firstLocalPosition;

	void Awake(){
		firstLocalPosition = transform.localPosition;
	}

	/// <summary>
	/// Travels moveDist from the position at enable time and back, taking duringTime each way,
	/// endlessly.
	/// </summary>
	void OnEnable(){

		if (isMove) {
			
			if (!isVertical) {
				transform.DOLocalMoveX (transform.localPosition.x + moveDist, duringTime).SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);
			} else {
				transform.DOLocalMoveY (transform.localPosition.y + moveDist, duringTime).SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);
			}

		}

	}

	/// <summary>
	/// Kills the loop and puts the bar back where it started, so re-enabling neither stacks a
	/// second tween nor starts from a shifted position.
	/// </summary>
	void OnDisable(){
		transform.DOKill ();
		transform.localPosition = firstLocalPosition;
	}

}
