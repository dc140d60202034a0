/*
 * Deactivates its object when it enters a trigger tagged CapsuleRemove.
 */
using UnityEngine;

public class O_Capsule : MonoBehaviour {

	public void OnTriggerEnter2D(Collider2D col){
		if (col.tag.Equals ("CapsuleRemove")) {
			gameObject.SetActive (false);
		}
	}

}
