namespace belreren.M3U.Models;

/// <summary>
/// How a portal is reached; None means no portal type.
/// </summary>
public enum PortalType
{
	Mac,
	UserPass,
	Playlist,
	None,
	// The same portals under the names the player screen uses.
	Stalker = Mac,
	MAG = Mac,
	Xtream = UserPass
}
