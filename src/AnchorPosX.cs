// Side of the screen a CameraOffset object is anchored to
public enum AnchorPosX
{
	left,
	right
}
