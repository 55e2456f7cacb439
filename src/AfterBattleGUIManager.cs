using UnityEngine;

/// <summary>
/// The result screen shown in the saloon after a battle. isActive is true while it shows; the
/// saloon's social sharing waits for it to close.
/// </summary>
public class AfterBattleGUIManager : MonoBehaviour
{
	public bool isActive;
}
