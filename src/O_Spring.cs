/*
 * Launches a player ball that lands on it, unless the ball is on layer 11. The ball's velocity is
 * zeroed and the spring child compresses over 1.2 seconds. At 1.4 seconds it springs back, plays a
 * sound and enables the AreaEffector2D, set to springPower, for 0.15 seconds. isPossibleTrigger
 * blocks new launches until the effector is off again.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class O_Spring : MonoBehaviour
{
	private AreaEffector2D area;
	public float springPower;
	public Collider2D coll;
	private Transform springTrans;
	private bool isPossibleTrigger = true;

	
	private void Awake ()
	{
		area = GetComponent<AreaEffector2D> ();
		coll = GetComponent<Collider2D> ();
		springTrans = transform.GetChild (0);

		area.forceMagnitude = springPower;
		// The effector stays off except during the 0.15-second window in ShotBall.
		area.enabled = false;
	}

	public void OnTriggerEnter2D (Collider2D col)
	{
		if (col.tag.Equals ("PlayerBall") && col.gameObject.layer != 11 && isPossibleTrigger) {
			Rigidbody2D tmpBallRigid = col.GetComponent<Rigidbody2D>();
			tmpBallRigid.velocity = Vector2.zero;

			StartCoroutine (ShotBall (tmpBallRigid, col));
		}
	}

	public IEnumerator ShotBall (Rigidbody2D param, Collider2D col)
	{
		isPossibleTrigger = false;

		param.velocity = Vector2.zero;

		springTrans.DOScaleY (0.1f, 1.2f).SetEase (Ease.OutCubic);
		yield return new WaitForSeconds (1.4f);
		springTrans.DOScaleY (1f, 0.1f).SetEase (Ease.OutBack);


		M_SoundManager.Instance.spring.Play();
		area.enabled = true;
		yield return new WaitForSeconds(0.15f);
		isPossibleTrigger = true;
		area.enabled = false;
	}
}
