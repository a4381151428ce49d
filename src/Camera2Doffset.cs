// How Camera2D fits the design resolution to the screen
public enum Camera2Doffset
{
	none,
	width,
	height,
	auto
}
