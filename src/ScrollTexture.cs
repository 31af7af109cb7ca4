/*
 * Scrolls the renderer's main texture each frame, offsetting it by elapsed time multiplied by
 * ScrollX and ScrollY.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
  public float ScrollX = 0.5f;
  public float ScrollY = 0.5f;

	void Update ()
  {
    float OffsetX = Time.time * ScrollX;
    float OffsetY = Time.time * ScrollY;
    GetComponent<Renderer>().material.mainTextureOffset = new Vector2(OffsetX, OffsetY);
  }
}
