using UnityEngine;

/// <summary>
/// Offers a rewarded hot item: shows its name; IsApproved stays null until the player accepts or
/// declines.
/// </summary>
public class HotItemDialog : MonoBehaviour
{
	public UILabel ItemName;

	public bool? IsApproved { get; private set; }

	public void SetObjectInfo(StoreItem item)
	{
		ItemName.text = item.displayNameGUI;
	}

	public void OnAcceptPressed()
	{
		IsApproved = true;
	}

	public void OnDeclinePressed()
	{
		IsApproved = false;
	}
}
