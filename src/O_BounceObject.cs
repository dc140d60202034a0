/*
 * Gives a collider a base bounciness chosen by bounceType in Start, then rescales the bounciness
 * of its sharedMaterial whenever INIT_BALL_BOUNCE_TO_OBJECT carries 1, 2 or 3. Other payloads
 * leave it unchanged.
 */
using UnityEngine;
using ZennoVia.EnumList;

public class O_BounceObject : MonoBehaviour {

	public int bounceType;
	// (-1) = block

	private Collider2D col;
	private float firstBounce;

	private void InitEventListener(){
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.INIT_BALL_BOUNCE_TO_OBJECT, OnEvent);
	}

	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		case EVENT_TYPE.INIT_BALL_BOUNCE_TO_OBJECT:
			OnInitBallBounceToObject ((int)param);
			break;
		default:
			break;
		}
	}

	void OnInitBallBounceToObject(int param){
		switch (param)
		{
		case 1:
			// Each result is computed from firstBounce, so repeated events do not compound.
			// Because sharedMaterial is the shared asset, every collider using it changes.
			col.sharedMaterial.bounciness = firstBounce * VarList.ballBounce1ToMap;
			break;
		case 2:
			col.sharedMaterial.bounciness = firstBounce * VarList.ballBounce2ToMap;
			break;
		case 3:
			col.sharedMaterial.bounciness = firstBounce * VarList.ballBounce3ToMap;
			break;
		default:
			break;
		}
	}

	void Start () {

		InitEventListener ();

		col = GetComponent<Collider2D> ();

		switch (bounceType)
		{
		case -1:
			firstBounce = VarList.objectBlockBounce;
			break;
		case 0:
			firstBounce = VarList.objectBounce0;
			break;
		case 1:
			firstBounce = VarList.objectBounce1;
			break;
		case 2:
			firstBounce = VarList.objectBounce2;
			break;
		case 3:
			firstBounce = VarList.objectBounce3;
			break;
		default:
			break;
		}
	}

}
