/*
 * Reflects the velocity of anything on layer 11 entering the trigger about a normal chosen from
 * dirType, keeping its speed.
 */
using UnityEngine;
using ZennoVia;

public class O_RangeForGhost : MonoBehaviour {
	public int dirType;
	private Vector2 normalVec;

	/// <summary>
	/// A dirType matching none of LEFT, TOP or RIGHT leaves normalVec at zero, so Reflect returns
	/// the direction unchanged.
	/// </summary>
	private void Awake(){
		if (dirType == (int)(EnumList.GHOST_TYPE.LEFT)) {
			normalVec = new Vector2(1, 0);
		} else if(dirType == (int)(EnumList.GHOST_TYPE.TOP)){
			normalVec = new Vector2(0, -1);
		} else if(dirType == (int)(EnumList.GHOST_TYPE.RIGHT)){
			normalVec = new Vector2(-1, 0);
		}
	}

	public void OnTriggerEnter2D(Collider2D col){
		if (col.gameObject.layer == 11) {
			Rigidbody2D tmpRigid = col.GetComponent<Rigidbody2D> ();

			float tmpMagnitude = tmpRigid.velocity.magnitude;
			Vector2 tmpDirection = tmpRigid.velocity.normalized;

			// Example with LEFT: velocity (-3,-4) has direction (-0.6,-0.8); reflected about (1,0)
			// it becomes (0.6,-0.8), and times 5 this gives (3,-4).
			Vector2 tmpVelocity = Vector2.Reflect (tmpDirection, normalVec);
			tmpRigid.velocity = tmpVelocity * tmpMagnitude;
		}
	}
} 
