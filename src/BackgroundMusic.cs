using UnityEngine;

/// <summary>
/// The music player: its AudioSource plays at the music volume saved in PlayerPrefs ("BGM", see
/// Settings).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : UnitySingleton<BackgroundMusic>
{
	public void UpdateFromPrefs()
	{
		GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("BGM", 1f);
	}
}
