/*
 * Init finds three pivot children under the first child and stores half the vertical distance
 * between the top-left and bottom-right pivots.
 */
using UnityEngine;

public class O_Map : MonoBehaviour {
	public float cameraSize;
	private Transform topLeftPivot;
	private Transform bottomRightPivot;
	public Transform cameraPivot;

	public float gapHeightHalf;

	public void Init(){
		topLeftPivot = transform.GetChild (0).GetChild (0);
		bottomRightPivot = transform.GetChild (0).GetChild (1);
		cameraPivot = transform.GetChild (0).GetChild (2);
		// For example, a top y of 10 and a bottom y of -6 give 8.
		gapHeightHalf = (topLeftPivot.transform.position.y - bottomRightPivot.transform.position.y) * 0.5f;
	}
}
