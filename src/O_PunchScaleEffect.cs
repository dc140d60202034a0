/*
 * On collision with a PlayerBall, pauses this transform's tweens, resets the scale and plays a
 * punch of punchPower, then resumes the paused tweens.
 */
using UnityEngine;
using DG.Tweening;

public class O_PunchScaleEffect : MonoBehaviour {
	public float punchPower;
	private Transform trans;
	private Vector3 firstScale;

	private void Awake(){
		trans = transform;

		firstScale = transform.localScale;
	}

	public void OnCollisionEnter2D(Collision2D col){
		if (col.collider.tag.Equals ("PlayerBall")) {
			// Pausing rather than killing lets a running tween continue once the punch completes.
			trans.DOPause ();
			trans.localScale = firstScale;
			trans.DOPunchScale (Vector3.one * punchPower, 0.2f, 1, 1).OnComplete (()=>{
				trans.DOPlay ();
			});
		}
	}
}
