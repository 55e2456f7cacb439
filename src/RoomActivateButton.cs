using BackendService.Chat;
using UnityEngine;

/// <summary>
/// The chat test scene's button for one chat room. It sits beside a UIToggle (one group for all
/// room buttons) and the UIToggledObjects that shows the room's window while the toggle is on.
/// </summary>
public class RoomActivateButton : MonoBehaviour
{
	public IRoom room;

	/// <summary>Turns this room's toggle on, as a tap does: its window shows, the other rooms' hide.</summary>
	public void Toggle()
	{
		GetComponent<UIToggle>().value = true;
	}
}
