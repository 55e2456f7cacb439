/// <summary>
/// Names of the scenes that SceneTraversal and SaloonManager load with Application.LoadLevel. Each
/// name must match a scene in the build, and HelpScene maps to a scene named Options.
/// </summary>
public static class Scenes
{
	public static readonly string LogInScene = "LogIn";
	public static readonly string SignUpScene = "SignUp";
	public static readonly string SaloonScene = "Saloon";
	public static readonly string BattleScene = "BattleScene";
	public static readonly string StoreScene = "Store";
	public static readonly string StoreIapScene = "StoreIap";
	public static readonly string HelpScene = "Options";
	public static readonly string TutorialScene = "Tutorial";
	public static readonly string OutOfAppOperationScene = "OutOfAppOperation";
}
