/*
 * Once at Start, sets this RectTransform's width to the main orthographic camera's visible world
 * width and keeps its current height.
 */
using UnityEngine;

/// <summary>
/// Add to UI gameobjects to scale to correct screen size
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class CanvasScale : MonoBehaviour
{
    RectTransform rectTransform;
    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        ResizeToScreen();
    }

    public void ResizeToScreen()
    {
        float defY = rectTransform.sizeDelta.y;
        float screenY = Camera.main.orthographicSize * 2;
        // Visible height times the screen aspect ratio; for example, size 5 at 1920x1080 gives 10
        // / 1080 * 1920 ≈ 17.78.
        float screenX = screenY / Screen.height  * Screen.width;
        
        rectTransform.sizeDelta = new Vector2(screenX, defY);
    }
}
