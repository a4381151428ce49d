// Side of the screen a CameraOffset object is anchored to
public enum AnchorPosY
{
	top,
	bottom
}
