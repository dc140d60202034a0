using UnityEngine;

public class O_SideImage : MonoBehaviour {
	private void Start () {
		float tmpRate = Screen.width * VarList.screenHeightAdjust;

		if (tmpRate > VarList.screenWidthStandard) {
			RectTransform tmpRect = GetComponent<RectTransform> ();
			// Width is half the overflow past the standard width, the share of one side; height
			// stays fixed at the standard height.
			tmpRect.sizeDelta = new Vector2 ((tmpRate - VarList.screenWidthStandard) * 0.5f, VarList.screenHeightStandard);
		} else {
			gameObject.SetActive (false);
		}
	}
}
