using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableHandle : MonoBehaviour, IDragHandler
{
	RectTransform drag;
	Canvas canvas;
	RectTransform canvasRect;

	public void Drag (RectTransform newDrag)
	{
		drag = newDrag;
		// The canvas is cached here, so a handle moved under another canvas needs Drag called
		// again.
		canvas = Util.FindCanvas (transform).GetComponent<Canvas> ();
		canvasRect = canvas.GetComponent<RectTransform> ();
	}

	// Event listener on the drag object
	public void OnDrag (PointerEventData eventData)
	{
		// Moves the panel by the pointer's travel since the last event, mapped into canvas space,
		// so it never jumps to the pointer.
		drag.localPosition += FixPosition (eventData.position) - FixPosition (eventData.position - eventData.delta);
	}

	// Calculate position uniformly for any type of canvas
	Vector3 FixPosition (Vector3 screenPosition)
	{
		Vector3 result ;
		Vector2 min = canvasRect.sizeDelta;
		Vector2 max = Vector2.zero;
		Vector2 size = min;
		bool overlay = canvas.renderMode == RenderMode.ScreenSpaceOverlay;
		bool invalidCamera = canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null;
		// Overlay canvases, and camera canvases with no camera, use screen pixels directly.
		// Otherwise the pointer ray is projected onto the canvas plane in canvas-local space.
		if (overlay || invalidCamera) {
			result = screenPosition;
		}
		else {
			var screenRay = canvas.worldCamera.ScreenPointToRay (screenPosition);
			var canvasPlane = new Plane (canvasRect.forward, canvasRect.position);
			float distance;
			canvasPlane.Raycast (screenRay, out distance);
			result = canvasRect.InverseTransformPoint (screenRay.origin + screenRay.direction * distance);
			max = -Vector2.Scale (size, canvasRect.pivot);
			size = min + max;
		}

		result.x = Mathf.Clamp (result.x, max.x, size.x);
		result.y = Mathf.Clamp (result.y, max.y, size.y);
		return result;
	}
}
