/*
 * Exposes an element's first two children as TopLeft and BottomRight; O_TopBallList uses their x
 * difference as the element's width.
 */
using UnityEngine;

public class O_TopBallListElement : MonoBehaviour {
	private Transform topLeft;
	private Transform bottomRight;

	public Transform TopLeft{
		get{ return topLeft; }
	}

	public Transform BottomRight{
		get{ return bottomRight; }
	}

	private void Awake(){
		topLeft = transform.GetChild (0);
		bottomRight = transform.GetChild (1);
	}
}
