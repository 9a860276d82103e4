/*
 * Draws a solid frame over its rect with a hole that follows HollowRect, and lets raycasts through
 * inside the hole. Update copies HollowRect's anchored position and size into pos and size. When
 * either changes, it marks the mesh dirty, and OnPopulateMesh then builds four quads around the
 * hole. OnPopulateMesh adds no quads while HollowRect is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class HollowImage :MaskableGraphic,ICanvasRaycastFilter {

	public Vector2 pos = Vector2.zero;
	public Vector2 size = new Vector2(100,100);
	
	public RectTransform HollowRect;

	
	void Update(){
		if(!HollowRect){
			return;
		}
		if (HollowRect && (pos != HollowRect.anchoredPosition || size != HollowRect.sizeDelta)) {
			pos = HollowRect.anchoredPosition;
			size = HollowRect.sizeDelta;
			this.SetVerticesDirty ();
			this.SetLayoutDirty ();
		}
	}

	/// <summary>
	/// Appends vertices in the order min-min, min-max, max-max, max-min, then two triangles that
	/// share the diagonal from the first to the third. The indices are offset by the vertices
	/// already present.
	/// </summary>
	static void AddQuad (VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color)
	{
		int startIndex = vertexHelper.currentVertCount;
		
		UIVertex vertex = UIVertex.simpleVert;
		
		vertex.position = new Vector3 (posMin.x, posMin.y, 0f);
		vertex.color = color;
		vertexHelper.AddVert (vertex);
		
		vertex.position = new Vector3 (posMin.x, posMax.y, 0f);
		vertex.color = color;
		vertexHelper.AddVert (vertex);
		
		vertex.position = new Vector3 (posMax.x, posMax.y, 0f);
		vertex.color = color;
		vertexHelper.AddVert (vertex);
		
		vertex.position = new Vector3 (posMax.x, posMin.y, 0f);
		vertex.color = color;
		vertexHelper.AddVert (vertex);
		
		vertexHelper.AddTriangle (startIndex, startIndex + 1, startIndex + 2);
		vertexHelper.AddTriangle (startIndex + 2, startIndex + 3, startIndex);
	}

	public bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera)
	{
		// False inside the hole lets clicks reach the UI beneath. Everywhere else, and everywhere
		// while no hole is assigned, this graphic blocks them.
		return !HollowRect || !RectTransformUtility.RectangleContainsScreenPoint (HollowRect, sp, eventCamera);
	}

	protected override void OnPopulateMesh (VertexHelper vh)
	{
		if (!this.HollowRect) {
			return;
		}
		vh.Clear ();

		// The hole is centred on pos, and hRect.center.y is its top edge. With pos (0,0) and size
		// (100,100), the top quad runs from 50 up, the side quads fill x below -50 and above 50,
		// and the bottom quad runs from -50 down.
		Rect hRect = new Rect (pos, size);
		Rect pixelAdjustedRect = GetPixelAdjustedRect ();

		// Top
		AddQuad (vh, new Vector2 (pixelAdjustedRect.xMin, pixelAdjustedRect.yMax), new Vector2 (pixelAdjustedRect.xMax, hRect.center.y), color);
		// Left
		AddQuad (vh, new Vector2 (pixelAdjustedRect.xMin , hRect.center.y), new Vector2 (HollowRect.anchoredPosition.x - hRect.width / 2, HollowRect.anchoredPosition.y - hRect.height / 2), color);
		// Right
		AddQuad (vh, new Vector2 (HollowRect.anchoredPosition.x + hRect.width / 2, hRect.center.y), new Vector2 (pixelAdjustedRect.xMax, HollowRect.anchoredPosition.y - hRect.height / 2), color);

		// Bottom
		AddQuad (vh, new Vector2 (pixelAdjustedRect.xMin, HollowRect.anchoredPosition.y - hRect.height / 2), new Vector2 (pixelAdjustedRect.xMax, pixelAdjustedRect.yMin), color);
	}

	/// <summary>
	/// Deactivates the first active HollowImage found in the scene.
	/// </summary>
	public static void Hide(){
		HollowImage hollow = Object.FindObjectOfType<HollowImage> ();
		hollow.gameObject.SetActive (false);
	}
}
