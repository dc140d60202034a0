/*
 * Plays a small scale punch when the UI element is clicked. Optionally, the first click also
 * disables the button for good.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class O_ClickEffect : MonoBehaviour, IPointerClickHandler
{

    public bool isStart;
    public float firstScale;
    public bool isOnce;
    public bool isActive = true;
    public float effectTime = 0.1f;
    public float effectAmount = 0.06f;
    public void OnPointerClick(PointerEventData param)
    {
        if (isActive)
        {
            // While isStart is true, clicks give no effect.
            if (!isStart)
            {
                transform.DOKill();
                // Resetting to the base scale first keeps rapid clicks from compounding the punch.
                transform.localScale = Vector3.one * firstScale;
                transform.DOPunchScale(Vector3.one * effectAmount * firstScale, effectTime, 1, 1);
                // A one-shot button blocks further effects and also needs a Button component on
                // the same object.
                if (isOnce)
                {
                    isActive = false;
                    GetComponent<Button>().interactable = false;
                }
            }
        }
    }
}
