/*
 * Tracks whether the pointer is over this object through EventSystem enter and exit callbacks,
 * exposing that flag and an Inspector-set event name for callers to poll.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonHighlightCheck : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	private bool 	isHighlighted;
	public string 	eventTriggerName; // Name set in the Event Trigger Component in Editor

	public void OnPointerEnter(PointerEventData eventData) {
		isHighlighted = true;
	}
	
	public void OnPointerExit(PointerEventData eventData) {
		isHighlighted = false;
	}

	public bool GetHighlightState() {
		return isHighlighted;
	}

	public string GetEventName() {
		return eventTriggerName;
	}

}
