/*
 * Moves this object once at Awake by the main camera's Camera2D offsets times val, flipping the
 * sign for right or bottom anchors.
 */
using UnityEngine;

public class CameraOffset : MonoBehaviour {

    public AnchorPosX anchorX;
    public AnchorPosY anchorY;

    public Vector3 pos;

    private Camera2D camera2D;

    public float val = 0.5f;

    void Awake()
    {
        camera2D = Camera.main.GetComponent<Camera2D>();

        pos = transform.position;

        // Copied before val is negated for x.
        float valY = val;

        if (anchorX == AnchorPosX.right)
            val *= -1;

        if (anchorY == AnchorPosY.bottom)
            valY *= -1;

        pos.x += camera2D.offsetX * val;
        pos.y += camera2D.offsetY * valY;
        
        transform.position = pos;
    }
}
