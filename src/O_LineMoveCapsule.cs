/*
 * While isRotate is set, spins the object about Z at rotateSpeed degrees per second, scaled by
 * Time.deltaTime.
 */
using UnityEngine;
using DG.Tweening;

public class O_LineMoveCapsule : MonoBehaviour {
	private Transform trans;

	//회전 코드
	public bool isRotate;
	private Coroutine rotateCor;
	public float rotateSpeed;

	private void Awake(){
		trans = transform;
	}

	private void Update(){
		if (isRotate) {
			trans.Rotate (0, 0, Time.deltaTime * rotateSpeed);
		}
	}
}
