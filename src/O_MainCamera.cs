/*
 * Places the camera at its start position and shakes it briefly on CAMERA_SHAKE. After each shake
 * it returns to the rest position recorded by the latest SET_CAMERA_RANGE. A shake runs only while
 * the game manager's isShot is set.
 */
using UnityEngine;
using ZennoVia;
using DG.Tweening;

public class O_MainCamera : MonoBehaviour {
	private Camera mainCamera;

	private Vector3 firstPos;
	private M_GameManager gameManager;

	public void OnEvent (EnumList.EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType) {
		case EnumList.EVENT_TYPE.CAMERA_SHAKE:
			OnCameraShake ((float)param);
			break;
		case EnumList.EVENT_TYPE.SET_CAMERA_RANGE:
			OnSetCameraRange ();
			break;
		}
	}

	private void OnCameraShake(float param){
		if (gameManager.isShot) {
			transform.DOKill ();
			// Snapping to firstPos before shaking keeps an interrupted shake from leaving an
			// offset; OnComplete resets the position again once the shake ends.
			transform.position = firstPos;
			transform.DOShakePosition (0.1f, new Vector3 (0.05f, 0.05f, 0), 3, 90f, false, true).OnComplete (() => {
				transform.position = firstPos;
			});
		}
	}

	private void InitEventListener(){
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.CAMERA_SHAKE, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.SET_CAMERA_RANGE, OnEvent);
	}

	private void OnSetCameraRange(){
		// firstPos is the rest point for shakes; until SET_CAMERA_RANGE arrives, it stays
		// Vector3.zero.
		firstPos = transform.position;
	}

	private void Start(){
		gameManager = M_GameManager.Instance;
		// Start position; it becomes the shake rest point only after SET_CAMERA_RANGE records it.
		transform.position = new Vector3 (0, -25f, -10);
		InitEventListener ();
		mainCamera = GetComponent<Camera> ();
	}
}
