/*
 * On contact with a PlayerBall it plays a sound and multiplies the ball's velocity by bouncePower,
 * so 1.5 turns a speed of 4 into 6.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class O_BlockPump : MonoBehaviour {

	private M_SoundManager soundManager;

	public float bouncePower;

	void Start(){
		soundManager = M_SoundManager.Instance;
	}

	public void OnCollisionEnter2D(Collision2D col){
		if (col.collider.tag.Equals ("PlayerBall")) {

			soundManager.slowCircle.Play ();

			col.rigidbody.velocity *= bouncePower;

		}
	}

	public IEnumerator SetVelocity(Collision2D col){
		yield return null;

		if (col.rigidbody.velocity.magnitude > VarList.ballMaxSpeed) {
			col.rigidbody.velocity = col.rigidbody.velocity.normalized * VarList.ballMaxSpeed;
		}
	}

}
