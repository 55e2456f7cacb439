using UnityEngine;

/// <summary>
/// Slides the saloon's chat panel in and out (its TweenPosition) and makes the chat button blink
/// when a line arrives while the panel is closed. Sits on the SaloonManager object.
/// </summary>
public class ChatPanelManager : MonoBehaviour
{
	public GameObject chatPanel;
	public SaloonChatInput chatInput;
	/// <summary>The chat button's label, tinted back and forth while it blinks.</summary>
	public TweenColor chatBlinker;

	public void Toggle()
	{
		if (chatInput.IsChatOn)
			Close();
		else
			Open();
	}

	public void Open()
	{
		chatPanel.GetComponent<TweenPosition>().PlayForward();
		chatBlinker.enabled = false;
		chatBlinker.GetComponent<UILabel>().color = Color.white;
		chatInput.IsChatOn = true;
	}

	public void Close()
	{
		chatPanel.GetComponent<TweenPosition>().PlayReverse();
		chatInput.IsChatOn = false;
	}

	public void NotifyBlinker()
	{
		chatBlinker.enabled = true;
	}
}
