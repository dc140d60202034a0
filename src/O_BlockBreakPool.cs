/*
 * Plays a pooled block-break effect at each position posted with BLOCK_BREAK_PARTICLE and
 * deactivates it after 3 seconds. Start takes the pool from the same GameObject, replacing any
 * inspector value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZObjectPools;
using ZennoVia.EnumList;

public class O_BlockBreakPool : MonoBehaviour {

	public EZObjectPool blockBreakParticleParent;

	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		case EVENT_TYPE.BLOCK_BREAK_PARTICLE:
			OnBlockBreakParticle ((Vector3)param);
			break;
		default:
			break;
		}
	}

	void OnBlockBreakParticle(Vector3 param){
		GameObject tmpObj;
		// Returns false when no pooled object is free, and then nothing is scheduled.
		if (blockBreakParticleParent.TryGetNextObject (param, Quaternion.identity, out tmpObj))
			StartCoroutine (BlockBreakParticle (tmpObj));
	}

	public IEnumerator BlockBreakParticle(GameObject param){
		yield return new WaitForSeconds (3);
		param.SetActive (false);
	}

	private void InitEventListener(){

		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.BLOCK_BREAK_PARTICLE, OnEvent);

	}

	void Start () {

		blockBreakParticleParent = GetComponent<EZObjectPool> ();

		InitEventListener ();
	}
	

}
