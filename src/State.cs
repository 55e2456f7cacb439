/// <summary>
/// Three states, OFFLINE, LOBBY and ROOM; OFFLINE is 0 and the default.
/// </summary>
enum State
{
	OFFLINE,
	LOBBY,
	ROOM
}
