/*
 * Three display states, PiP, Fullscreen and Normal, valued zero to two.
 */
namespace belreren;

public enum ScreenState
{
	PiP,
	Fullscreen,
	Normal
}
