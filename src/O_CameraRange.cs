/*
 * Turns an EdgeCollider2D into one side of the rectangle spanned by two corner transforms, with
 * dir choosing the side. Each SET_CAMERA_RANGE event rebuilds the two points from the corners'
 * current world positions.
 */
using UnityEngine;
using ZennoVia.EnumList;

public class O_CameraRange : MonoBehaviour {

	public Transform cameraRangeTopLeft;
	public Transform cameraRangeBottomRight;
	private EdgeCollider2D edge;

	// 1 is top
	// 2 is right
	// 3 is bottom
	// 4 is left
	public int dir;

	/// <summary>
	/// The same two-element array is refilled and reassigned to edge.points on each event.
	/// </summary>
	private Vector2[] edgePoints = new Vector2[2]; 

	private void InitEventListener(){
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.SET_CAMERA_RANGE, OnEvent);
	}

	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		case EVENT_TYPE.SET_CAMERA_RANGE:
			OnSetCameraRange ();
			break;
		default:
			break;
		}
	}

	void OnSetCameraRange(){

		switch (dir)
		{
		case 1:

			// Example: with top-left (-3, 5) and bottom-right (3, -5), dir 1 gives (-3, 5)-(3, 5)
			// and dir 2 gives (3, 5)-(3, -5).
			edgePoints [0] = new Vector2 (cameraRangeTopLeft.position.x, cameraRangeTopLeft.position.y);
			edgePoints [1] = new Vector2 (cameraRangeBottomRight.position.x, cameraRangeTopLeft.position.y);

			edge.points = edgePoints;
			
			break;
		case 2:

			edgePoints [0] = new Vector2 (cameraRangeBottomRight.position.x, cameraRangeTopLeft.position.y);
			edgePoints [1] = new Vector2 (cameraRangeBottomRight.position.x, cameraRangeBottomRight.position.y);

			edge.points = edgePoints;

			break;
		case 3:

			edgePoints [0] = new Vector2 (cameraRangeTopLeft.position.x, cameraRangeBottomRight.position.y);
			edgePoints [1] = new Vector2 (cameraRangeBottomRight.position.x, cameraRangeBottomRight.position.y);

			edge.points = edgePoints;

			break;

		case 4:

			edgePoints [0] = new Vector2 (cameraRangeTopLeft.position.x, cameraRangeTopLeft.position.y);
			edgePoints [1] = new Vector2 (cameraRangeTopLeft.position.x, cameraRangeBottomRight.position.y);

			edge.points = edgePoints;

			break;
		}

	}

	void Start () {
		edge = GetComponent<EdgeCollider2D> ();
		InitEventListener ();
	}

}
