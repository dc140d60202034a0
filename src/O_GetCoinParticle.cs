/*
 * Each time the object is enabled, it plays a short coin pickup effect. The sprite snaps opaque,
 * punches in scale and rises 1.5 units, then fades out and deactivates itself after 0.4 seconds.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class O_GetCoinParticle : MonoBehaviour {
	private SpriteRenderer render;

	private void Awake(){
		render = GetComponent<SpriteRenderer> ();
	}

	private void OnEnable(){
		StartCoroutine (GetCoinParticle ());
	}

	public IEnumerator GetCoinParticle(){
		render.DOFade (1, 0);

		// Killing running tweens first lets a quickly re-enabled object restart from unit scale
		// instead of mid-animation.
		transform.DOKill();
		transform.DOScale (Vector3.one, 0);
		transform.DOPunchScale (Vector3.one * 1.0f, 0.2f, 1, 1);
		transform.DOMoveY (transform.position.y + 1.5f, 0.4f);


		yield return new WaitForSeconds (0.2f);
		render.DOFade (0, 0.2f);

		yield return new WaitForSeconds (0.2f);
		gameObject.SetActive (false);
	}
}
