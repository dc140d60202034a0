/*
 * Shows a short-lived pooled particle wherever a CLEAR_BALL_PARTICLE event points, then returns it
 * to the pool after half a second by deactivating it.
 */
using UnityEngine;
using System.Collections;
using ZennoVia.EnumList;
using ZennoVia.EventManager;

public class O_ClearParticlePool : MonoBehaviour
{

    public EZObjectPools.EZObjectPool ballParticleParent;

    /// <summary>
    /// One cached wait object is reused by every particle coroutine.
    /// </summary>
    WaitForSeconds ballParticleSecond = new WaitForSeconds(0.5f);

    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {

        if (eventType == EVENT_TYPE.CLEAR_BALL_PARTICLE)
        {
            // The event parameter must be a boxed Vector3. The copy ball posts its position in
            // this form.
            OnClearBallParticle((Vector3)param);
        }
    }

    private void OnClearBallParticle(Vector3 param)
    {
        GameObject tmpObj = null;
        // If the pool is exhausted, no particle is shown.
        if (ballParticleParent.TryGetNextObject(param, Quaternion.identity,out tmpObj))
            StartCoroutine(BallParticle(tmpObj));
    }

    public IEnumerator BallParticle(GameObject param)
    {
        yield return ballParticleSecond;
        param.SetActive(false);
    }

    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BALL_PARTICLE, OnEvent);
    }

    private void Start()
    {
        // Replaces any pool assigned in the inspector with the pool component on this same object.
        ballParticleParent = GetComponent<EZObjectPools.EZObjectPool>();
        InitEventListener();
    }
}
