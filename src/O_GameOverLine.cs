/*
 * When a collider tagged PlayerBall enters this trigger, posts DIE_BALL with whether that ball's
 * layer is REVIVE_BALL, then deactivates the ball.
 */
using UnityEngine;
using ZennoVia;
using UnityEngine.SceneManagement;

public class O_GameOverLine : MonoBehaviour {
	public void OnTriggerEnter2D(Collider2D col){
		if(col.tag.Equals("PlayerBall")){
			M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.DIE_BALL, this, col.gameObject.layer == (int)EnumList.LAYER_NAME.REVIVE_BALL);

			col.gameObject.SetActive (false);		
		}
	}

}
