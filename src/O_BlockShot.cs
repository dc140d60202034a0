/*
 * On a PlayerBall hit it plays a sound, shakes the camera, posts a BALL_PARTICLE with index 0 (the
 * fallback pool), and pushes the ball along minus the contact normal with force bouncePower × 1.2.
 * It can also punch-scale itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ZennoVia.EnumList;

public class O_BlockShot : MonoBehaviour {

	private Transform trans;
	private Vector3 firstScale;

	public bool isPunchScaleEffect;
	
	public float bouncePower;
	private M_SoundManager soundManager;

	void Start(){
		soundManager = M_SoundManager.Instance;
	}

	void Awake(){
		trans = transform;
		firstScale = transform.localScale;
	}

	public void OnCollisionEnter2D(Collision2D col){
		if (col.collider.tag.Equals ("PlayerBall")) {

			soundManager.shotCircle.Play ();

			M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.CAMERA_SHAKE, this, 0.1f);

			Vector3 dir;
			bool isContact = false;
			// With no contact points dir stays zero, so AddForce adds nothing and the particle
			// appears at the ball.
			if (col.contacts.Length > 0) {
				isContact = true;
			}

			if (isContact) {
				ContactPoint2D cont = col.contacts [0];
				dir = cont.normal;
				M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.BALL_PARTICLE, this, new BallParticle(0 , cont.point));
			} else {
				dir = Vector3.zero;
				M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.BALL_PARTICLE, this, new BallParticle(0 , col.transform.position));
			}

			col.rigidbody.AddForce (-dir * bouncePower * 1.2f);
				
			if (isPunchScaleEffect) {
				// Killing and resetting the scale first stops overlapping punches from
				// compounding.
				trans.DOKill ();
				trans.localScale = firstScale;
				transform.DOPunchScale (Vector3.one * 0.2f, 0.2f, 1, 1);
			}

		}
	}

	public IEnumerator SetVelocity(Collision2D col){
		yield return null;

		if (col.rigidbody.velocity.magnitude > VarList.ballMaxSpeed) {
			col.rigidbody.velocity = col.rigidbody.velocity.normalized * VarList.ballMaxSpeed;
		}
	}
}
