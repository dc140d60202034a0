/// <summary>
/// Banner placement on screen, with explicit values starting at one: top or bottom.
/// </summary>
public enum IronSourceBannerPosition
{
	TOP = 1,
	BOTTOM = 2
}
