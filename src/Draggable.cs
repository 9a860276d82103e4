/*
 * Makes this RectTransform draggable by attaching a DraggableHandle to a handle object, which
 * defaults at Start to this object itself.
 */
using UnityEngine;

[RequireComponent (typeof (RectTransform))]
public class Draggable : MonoBehaviour
{
	[SerializeField]
	GameObject handle;

	DraggableHandle handleScript;

	public GameObject Handle {
		get {
			return handle;
		}

		set {
			if (handle) {
				Destroy (handleScript);
			}
			handle = value;
			handleScript = handle.AddComponent<DraggableHandle> ();
			handleScript.Drag (gameObject.GetComponent<RectTransform> ());
		}
	}

	void Start ()
	{
		Handle = Handle == null ? gameObject : handle;
	}
}
