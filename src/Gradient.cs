/*
 * Recolours a UI graphic's vertices with a vertical blend, from bottomColor at the lowest vertex
 * to topColor at the highest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Gradient : BaseMeshEffect
{

	[SerializeField]
	private Color32 topColor = Color.white;
	[SerializeField]
	private Color32 bottomColor = Color.black;

	public override void ModifyMesh (VertexHelper vh)
	{
		if (!IsActive ())
			return;

		var vertexList = new List<UIVertex> ();
		vh.GetUIVertexStream (vertexList);

		var count = vertexList.Count;
		ApplyGradient (vertexList, 0, count);
		// The vertex stream is triangle-expanded, so the mesh is rebuilt from it as a triangle
		// list.
		vh.Clear ();
		vh.AddUIVertexTriangleStream (vertexList);
	}

	private void ApplyGradient (List<UIVertex> vertexList, int start, int end)
	{
		if (vertexList.Count == 0)
			return;

		float min = vertexList [0].position.y;
		float max = vertexList [0].position.y;
		for (var i = start; i < end; i++) {
			float y = vertexList [i].position.y;
			if (y > max) {
				max = y;
			} else if (y < min) {
				min = y;
			}
		}
		float height = max - min;
		for (var i = start; i < end; i++) {
			var vertex = vertexList [i];
			// With min 0 and max 50, a vertex at y 25 gets the colour halfway between bottomColor
			// and topColor.
			vertex.color = Color32.Lerp (bottomColor, topColor, (vertex.position.y - min) / height);
			vertexList [i] = vertex;
		}
	}
}
