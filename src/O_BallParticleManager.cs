/*
 * Spawns a pooled particle effect wherever a BALL_PARTICLE event says, and turns it off again half
 * a second later. OnEvent unpacks the BallParticle payload, OnBallParticle picks the pool that
 * matches its ballIndex, and BallParticle waits and then deactivates the spawned object. Indices
 * 10 to 23 each have their own pool, and any other index falls back to ballNormalParticleParent.
 * Start registers the listener, so events posted before then are not received.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZObjectPools;
using ZennoVia.EnumList;

public class O_BallParticleManager : MonoBehaviour {

	/// <summary>
	/// Fallback pool for every index without its own case, for example 0 or 24.
	/// </summary>
	public EZObjectPool ballNormalParticleParent;

	public EZObjectPool ball10ParticleParent;
	public EZObjectPool ball11ParticleParent;
	public EZObjectPool ball12ParticleParent;
	public EZObjectPool ball13ParticleParent;
	public EZObjectPool ball14ParticleParent;
	public EZObjectPool ball15ParticleParent;
	public EZObjectPool ball16ParticleParent;
	public EZObjectPool ball17ParticleParent;
	public EZObjectPool ball18ParticleParent;
	public EZObjectPool ball19ParticleParent;
	public EZObjectPool ball20ParticleParent;
	public EZObjectPool ball21ParticleParent;
	public EZObjectPool ball22ParticleParent;
	public EZObjectPool ball23ParticleParent;

	/// <summary>
	/// One cached wait shared by every running BallParticle coroutine, so no new WaitForSeconds is
	/// allocated per spawn.
	/// </summary>
	private WaitForSeconds ballParticleSecond = new WaitForSeconds (0.5f);

	/// <summary>
	/// Handles only BALL_PARTICLE; any other event type falls through to the empty default.
	/// </summary>
	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		case EVENT_TYPE.BALL_PARTICLE:
			// The payload must be a BallParticle, or this cast throws.
			OnBallParticle ((BallParticle)param);
			break;
		default:
			break;
		}
	}

	private void OnBallParticle(BallParticle param){
		GameObject tmpObj;

		// Example: ballIndex 15 spawns from ball15ParticleParent at param.pos with no rotation,
		// while ballIndex 3 has no case and lands in the default branch.
		switch (param.ballIndex)
		{
		case 10:
			ball10ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 11:
			ball11ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 12:
			ball12ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 13:
			ball13ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 14:
			ball14ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 15:
			ball15ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 16:
			ball16ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 17:
			ball17ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 18:
			ball18ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 19:
			ball19ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 20:
			ball20ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 21:
			ball21ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 22:
			ball22ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		case 23:
			ball23ParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		default:
			ballNormalParticleParent.TryGetNextObject (param.pos, Quaternion.identity, out tmpObj);
			break;
		}

		// tmpObj is whatever TryGetNextObject handed out, or null when the pool had none free; the
		// coroutine deactivates it, which returns it to the pool for reuse.
		if (tmpObj != null)
			StartCoroutine (BallParticle (tmpObj));
	}

	/// <summary>
	/// Deactivating after 0.5 s hands the object back to its pool, so it must not be used after
	/// this runs.
	/// </summary>
	public IEnumerator BallParticle(GameObject param){
		yield return ballParticleSecond;
		param.SetActive (false);
	}

	private void InitEventListener(){

		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.BALL_PARTICLE, OnEvent);

	}

	void Start () {
		InitEventListener ();

	}
}
