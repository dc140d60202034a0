/*
 * Shows the hidden title on a leftward swipe: the press position is stored, and a release more
 * than 100 pixels further left calls ShowHiddenTitle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class O_HiddenTitle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	private Vector2 touchPos;
	public M_TitleUIManager titleManager;

	public void OnPointerUp(PointerEventData eventData){
		if (touchPos.x - eventData.position.x > 100) {
			titleManager.ShowHiddenTitle ();
		}
	}

	public void OnPointerDown(PointerEventData eventData){
		touchPos = eventData.position;
	}
}
