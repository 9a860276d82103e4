/*
 * Moves a target RectTransform by the pointer drags received on the object this sits on. Drag must
 * run before any drag event, because it stores the target and caches the enclosing canvas. OnDrag
 * maps the current and previous pointer positions into canvas space and adds their difference to
 * the target's local position.
 */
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
		canvas = Util.FindCanvas (transform).GetComponent<Canvas> ();
		canvasRect = canvas.GetComponent<RectTransform> ();
	}

	// Event listener on the drag object
	public void OnDrag (PointerEventData eventData)
	{
		drag.localPosition += FixPosition (eventData.position) - FixPosition (eventData.position - eventData.delta);
	}

	// Calculate position uniformly for any type of canvas
	Vector3 FixPosition (Vector3 screenPosition)
	{
		Vector3 result ;
		Vector2 canvasSize = canvasRect.sizeDelta;
		Vector2 min = Vector2.zero;
		Vector2 max = canvasSize;
		bool overlay = canvas.renderMode == RenderMode.ScreenSpaceOverlay;
		bool invalidCamera = canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null;
		// Overlay canvases, and camera canvases without a camera, use screen pixels clamped to
		// 0..canvas size. All others hit the pointer ray against the canvas plane.
		if (overlay || invalidCamera) {
			result = screenPosition;
		}
		else {
			var screenRay = canvas.worldCamera.ScreenPointToRay (screenPosition);
			var canvasPlane = new Plane (canvasRect.forward, canvasRect.position);
			float distance;
			canvasPlane.Raycast (screenRay, out distance);
			result = canvasRect.InverseTransformPoint (screenRay.origin + screenRay.direction * distance);
			// The bounds sit around the pivot. For an 800x600 canvas with pivot (0.5, 0.5), min is
			// (-400, -300) and max is (400, 300).
			min = -Vector2.Scale (canvasSize, canvasRect.pivot);
			max = canvasSize + min;
		}

		result.x = Mathf.Clamp (result.x, min.x, max.x);
		result.y = Mathf.Clamp (result.y, min.y, max.y);
		return result;
	}
}
