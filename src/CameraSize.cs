/*
 * Stretches a background sprite to also cover the margin Camera2D adds around the design area,
 * reading offsetX and offsetY in Start, after the camera's Awake has set them.
 */
using UnityEngine;
public class CameraSize : MonoBehaviour
{
	public bool tiling;
	private Camera2D camera2D;
	private void Awake()
	{
		this.camera2D = Camera.main.GetComponent<Camera2D>();
	}
	private void Start()
	{
		Vector3 scale = base.transform.localScale;
		// Each axis divides by the renderer's size on it, read before the scale grows: a
		// 10-unit-wide sprite with offsetX 4 grows by 8/10+1=1.8.
		Vector3 size = base.GetComponent<Renderer>().bounds.size;
		scale.x = (this.camera2D.offsetX * 2f / size.x + 1f) * scale.x;
		scale.y = (this.camera2D.offsetY * 2f / size.y + 1f) * scale.y;
		base.transform.localScale = scale;
		if (this.tiling && base.GetComponent<Renderer>() != null)
		{
			// This sets the shared material, so every renderer using it repeats its texture by
			// these factors.
			base.GetComponent<Renderer>().sharedMaterial.mainTextureScale = new Vector2(this.camera2D.offsetX * 2f / size.x + 1f, this.camera2D.offsetY * 2f / size.y + 1f);
		}
	}
}
