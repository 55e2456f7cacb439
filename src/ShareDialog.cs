using UnityEngine;

/// <summary>
/// Asks whether to share a text on the social networks; IsApproved stays null until the player
/// answers.
/// </summary>
public class ShareDialog : MonoBehaviour
{
	public UILabel Text;

	public bool? IsApproved { get; private set; }

	public string TextToShare
	{
		set { Text.text = value; }
	}

	public void OnSharePressed()
	{
		IsApproved = true;
	}

	public void OnCancelPressed()
	{
		IsApproved = false;
	}
}
