/*
 * Persistent singleton that loads scenes by name and remembers the scene left behind, so callers
 * can ask where the player came from. Each MoveTo method is a shortcut to LoadScene with a name
 * from Scenes.
 */
using UnityEngine;

public class SceneTraversal : UnitySingleton<SceneTraversal>
{
	string nextScene = string.Empty;
	string lastScene = string.Empty;

	public string LastScene
	{ 
		get 
		{
			return lastScene;
		} 
	}

	
	protected override void OnConstruct()
	{
		base.OnConstruct();
		DontDestroyOnLoad(gameObject);
	}

	void LoadNextScene()
	{
		Application.LoadLevel(nextScene);
	}

	string GetCurrentSceneName()
	{
		return Application.loadedLevelName;
	}

	public void LoadScene(string sceneName)
	{
		lastScene = GetCurrentSceneName();
		Application.LoadLevel(sceneName);
	}

	/// <summary>
	/// Records the current scene now but loads after loadAfter seconds. nextScene holds a single
	/// pending name, which LoadNextScene reads when the delay ends.
	/// </summary>
	public void LoadScene(string sceneName, float loadAfter)
	{
		nextScene = sceneName;
		lastScene = GetCurrentSceneName();
		Invoke("LoadNextScene", loadAfter);
	}

	public bool IsLastScene(string sceneName)
	{
		if(lastScene.CompareTo(sceneName) == 0)
		{
			return true;
		}

		return false;
	}

	public bool IsCurrentScene(string sceneName)
	{
		if(GetCurrentSceneName().CompareTo(sceneName) == 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reloading sets LastScene to the current scene's own name.
	/// </summary>
	public void RestartCurrentScene()
	{
		LoadScene(GetCurrentSceneName());
	}

	public void MoveToSignUpScene()
	{
		LoadScene(Scenes.SignUpScene);
	}

	public void MoveToLoginScene()
	{
		LoadScene(Scenes.LogInScene);
	}

	public void MoveToSaloonScene()
	{
		LoadScene(Scenes.SaloonScene);
	}

	public void MoveToStoreScene()
	{
		LoadScene(Scenes.StoreScene);
	}

	public void MoveToStoreIapScene()
	{
		LoadScene(Scenes.StoreIapScene);
	}
	
	public void MoveToHelpScene()
	{
		LoadScene(Scenes.HelpScene);
	}

	public void MoveToTutorialScene()
	{
		LoadScene(Scenes.TutorialScene);
	}
}
