using BackendService;
using UnityEngine;

/// <summary>
/// Left behind by sign-up with the new account's name and password. It lives through the load of
/// the LogIn scene, whose logic takes it and logs in with it.
/// </summary>
public class AutoLoginWithCredentials : MonoBehaviour
{
	public string UserName;
	public string UserPass;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>The credentials left by sign-up, used once; null when there are none.</summary>
	public static Credentials Take()
	{
		var autoLogin = FindObjectOfType<AutoLoginWithCredentials>();
		if (autoLogin == null)
			return null;
		Destroy(autoLogin.gameObject);
		return new Credentials(autoLogin.UserName, autoLogin.UserPass);
	}
}
