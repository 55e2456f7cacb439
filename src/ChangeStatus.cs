/*
 * Applies the popup's selection, minus its first eight characters, as the player's status while
 * logged in.
 */
using BackendService;
using UnityEngine;

[RequireComponent(typeof (UIPopupList))]
public class ChangeStatus : MonoBehaviour
{
	public void OnChangeStatus()
	{
		if (ServerHelper.Server.SessionStatus==BackendService.SessionStatus.LoggedIn)
		ServerHelper.Server.MyStatus = EnumDesc<PlayerStatus>.GetValue(GetComponent<UIPopupList>().value.Substring(8));
	}
}
