/*
 * Switches between the log-in, account creation, chat and user search screens by activating one
 * NGUI root and deactivating the others, starting on log-in. DisplayChat also prepares the chat
 * manager.
 */
using UnityEngine;

public class Controller : MonoBehaviour
{
	public ChatManager chatManager;

	public UIRoot ChatUIRoot;
	public UIRoot LogInUIRoot;
	public UIRoot CreateAccountUIRoot;
	public UIRoot SearchForUserUIRoot;

	// Use this for initialization
	void Start()
	{
		DisplayLogIn();
	}

	public void DisplayLogIn()
	{
		ChatUIRoot.gameObject.SetActive(false);
		LogInUIRoot.gameObject.SetActive(true);
		CreateAccountUIRoot.gameObject.SetActive(false);
		SearchForUserUIRoot.gameObject.SetActive(false);
	}

	public void DisplayCreateAccount()
	{
		ChatUIRoot.gameObject.SetActive(false);
		LogInUIRoot.gameObject.SetActive(false);
		CreateAccountUIRoot.gameObject.SetActive(true);
		SearchForUserUIRoot.gameObject.SetActive(false);
	}

	public void DisplayChat()
	{
		ChatUIRoot.gameObject.SetActive(true);
		LogInUIRoot.gameObject.SetActive(false);
		CreateAccountUIRoot.gameObject.SetActive(false);
		SearchForUserUIRoot.gameObject.SetActive(false);
		chatManager.PrepareChat();
	}

	public void DisplaySearchForUser()
	{
		// Unlike the other screens, search leaves the chat root active alongside its own.
		ChatUIRoot.gameObject.SetActive(true);
		LogInUIRoot.gameObject.SetActive(false);
		CreateAccountUIRoot.gameObject.SetActive(false);
		SearchForUserUIRoot.gameObject.SetActive(true);
	}
}
