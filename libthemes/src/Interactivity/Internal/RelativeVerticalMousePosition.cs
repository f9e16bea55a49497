/*
 * Three vertical places of the mouse: top, middle and bottom.
 */
namespace libthemes.Interactivity.Internal
{
	internal enum RelativeVerticalMousePosition
	{
		Top,
		Middle,
		Bottom
	}
}
