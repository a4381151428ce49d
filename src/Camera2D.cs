/*
 * Fits an orthographic camera to a design resolution of width by height, at ten design pixels per
 * world unit, by growing the view along one axis to match the screen's aspect. Awake picks a
 * texture limit for the first playing main camera, then Ortho computes _width and _height. Ortho
 * also publishes offsetX and offsetY, the world-unit margin on each side that background
 * stretchers read.
 */
using System;
using UnityEngine;
[AddComponentMenu("Sprites2D/Camera"), ExecuteInEditMode]
public class Camera2D : MonoBehaviour
{
	public static Camera2D self;
	public int width = 1;
	public int height = 1;
	public ScreenOrientation orientation;
	private ScreenOrientation currentOrientation;
	private int _height = 1;
	private int _width = 1;
	public Camera2Doffset type;
	public float offsetX;
	public float offsetY;
	public bool isLowResolution;
	private void Awake()
	{
		// A later duplicate main camera destroys its own game object; Ortho below still runs on
		// it.
		if (Application.isPlaying && base.gameObject.tag == "MainCamera")
		{
			if (Camera2D.self != null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				Camera2D.self = this;
				int textureLimit;
				if (Screen.width > 768)
				{
					textureLimit = 0;
				}
				else if (Screen.width >= 640)
				{
					textureLimit = 1;
				}
				else
				{
					textureLimit = 2;
				}
				// Each memory tier raises the limit to at least its own level, so the stricter
				// tier wins: a 720-wide screen (1) with 256 MB (2) gives 2.
				if (SystemInfo.systemMemorySize > 512)
				{
					textureLimit = Mathf.Max(textureLimit, 0);
				}
				else if (SystemInfo.systemMemorySize > 256)
				{
					textureLimit = Mathf.Max(textureLimit, 1);
				}
				else
				{
					textureLimit = Mathf.Max(textureLimit, 2);
				}
				QualitySettings.masterTextureLimit = textureLimit;
			}
		}
		this.currentOrientation = Screen.orientation;
		this.Ortho();
	}
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
	private void Ortho()
	{
		int designWidth = this.width;
		int designHeight = this.height;
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		// Only a switch between the two landscape sides forces Screen.orientation to the
		// configured one; both sides share the screen sizes, so these stay as read.
		if (this.currentOrientation != this.orientation && ((this.currentOrientation == ScreenOrientation.LandscapeLeft && this.orientation == ScreenOrientation.LandscapeRight) || (this.currentOrientation == ScreenOrientation.LandscapeRight && this.orientation == ScreenOrientation.LandscapeLeft)))
		{
			Screen.orientation = this.orientation;
			this.currentOrientation = this.orientation;
		}
		float designAspect = (float)designWidth / designHeight;
		float screenHeightPerWidth = (float)screenHeight / screenWidth;
		switch (this.type)
		{
		case Camera2Doffset.none:
			this._width = designWidth;
			this._height = designHeight;
			this.offsetX = 0f;
			this.offsetY = 0f;
			break;
		case Camera2Doffset.width:
			this._width = designWidth;
			// Keeps the design width and stretches the height to the screen aspect: a 960x640
			// design on a 1024x768 screen gives floor(640*1.5*0.75)=720, so offsetY is
			// (720-640)/20=4 world units per side.
			this._height = (int)Mathf.Floor(designHeight * designAspect * screenHeightPerWidth);
			if (Application.isPlaying)
			{
				Vector3 position = base.transform.position;
				position.y = (this._height - designHeight) / 20f;
				base.transform.position = position;
			}
			this.offsetY = (this._height - designHeight) / 20f;
			this.offsetX = 0f;
			break;
		case Camera2Doffset.height:
			this._height = designHeight;
			this._width = (int)Mathf.Floor(designWidth / designAspect / screenHeightPerWidth);
			this.offsetX = (this._width - designWidth) / 20f;
			this.offsetY = 0f;
			break;
		case Camera2Doffset.auto:
			// A screen no wider than the design aspect gets extra height, otherwise extra width,
			// so the design area stays fully visible.
			if ((float)screenWidth / screenHeight <= designAspect)
			{
				this._width = designWidth;
				this._height = (int)Mathf.Floor(designHeight * designAspect * screenHeightPerWidth);
				if (Application.isPlaying && base.gameObject.tag == "MainCamera")
				{
					Vector3 position = base.transform.position;
					position.y = (this._height - designHeight) / 20f;
					base.transform.position = position;
				}
				this.offsetX = 0f;
				this.offsetY = (this._height - designHeight) / 20f;
			}
			else
			{
				this._height = designHeight;
				this._width = (int)Mathf.Floor(designWidth / designAspect / screenHeightPerWidth);
				this.offsetX = (this._width - designWidth) / 20f;
				this.offsetY = 0f;
			}
			break;
		}
		// Half the view height in world units, which keeps ten design pixels per unit.
		base.GetComponent<Camera>().orthographicSize = (float)this._height / 20f;
		base.GetComponent<Camera>().orthographic = true;
		base.GetComponent<Camera>().aspect = (float)this._width / (float)this._height;
	}
	private void OnDrawGizmos()
	{
		if (this.width > 0 && this.height > 0)
		{
			Gizmos.DrawWireCube(new Vector3(base.transform.position.x, base.transform.position.y, 10f), new Vector3(Mathf.Ceil((float)this._width / 10f), Mathf.Ceil((float)this._height / 10f), 0f));
		}
	}
}
