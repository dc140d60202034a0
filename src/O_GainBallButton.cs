/*
 * Pulses the button's scale in an endless loop while it is enabled.
 */
using DG.Tweening;
using UnityEngine;

public class O_GainBallButton : MonoBehaviour
{
    private float firstScale;

    private void Awake()
    {
        firstScale = transform.localScale.x;
    }

    private void OnEnable()
    {
        // Restores the base scale before the loop starts, so a tween killed partway through cannot
        // shift the pulse.
        transform.localScale = Vector3.one * firstScale;

        transform.DOPunchScale(Vector3.one * firstScale * 0.1f, 1f, 1, 1).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnDisable()
    {
        // Killing the tween here keeps loops from stacking up when the object is enabled again.
        transform.DOKill();
    }
}
