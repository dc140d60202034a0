/*
 * Loops a staggered fade over the Image of each child. The images fade in fadeCoolTime apart, all
 * of them hold for coolTime, then they fade out in the same order and hold again. The loop starts
 * in Start, stops on disable and restarts on re-enable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class O_InAppUniquePakage : MonoBehaviour {
	public float coolTime;
	public float fadeTime;
	public float fadeCoolTime;

	private Image[] childList;
	private Coroutine cor;

	private void Start () {
		childList = new Image[transform.childCount];
		for (int i = 0; i < childList.Length; i++) {
			childList [i] = transform.GetChild (i).GetComponent<Image> ();
		}

		cor = StartCoroutine (Show ());
	}

	/// <summary>
	/// Restarts the loop that OnDisable stopped; the first start is left to Start.
	/// </summary>
	private void OnEnable () {
		if (cor != null) {
			cor = StartCoroutine (Show ());
		}
	}

	public IEnumerator Show(){
		while (true) {
			for (int i = 0; i < childList.Length; i++) {
				childList [i].DOFade (1, fadeTime);
				// One full cycle lasts 2 × (children × fadeCoolTime + coolTime); for example, 3
				// children, 0.1 and 1 give 2.6 seconds.
				yield return new WaitForSeconds (fadeCoolTime);
			}

			yield return new WaitForSeconds (coolTime);

			for (int i = 0; i < childList.Length; i++) {
				childList [i].DOFade (0, fadeTime);
				yield return new WaitForSeconds (fadeCoolTime);
			}

			yield return new WaitForSeconds (coolTime);
		}
	}
		
	private void OnDisable(){
		if (cor != null) {
			StopCoroutine (cor);
		}
	}
}
