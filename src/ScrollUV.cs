/*
 * Scrolls the renderer's main texture offset on each axis at a constant speed, derived from total
 * elapsed time.
 */
using UnityEngine;

public class ScrollUV : MonoBehaviour {

    public float MscrollSpeed_X = 0.1f;
    public float MscrollSpeed_Y = 0.1f;

    void Update()
    {
        float offsetX = Time.time * MscrollSpeed_X;
        float offsetY = Time.time * MscrollSpeed_Y;
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offsetX, offsetY);
    }
}
