/*
 * Offers to link the current user to Twitter or Facebook and reports the outcome through
 * IsApproved. Choosing a service hides the dialog's own content and mounts a social log-in dialog.
 * That dialog's result either cancels, remounts it with an error when the account belongs to
 * another user, or links the account. After linking, the user's social account list is refreshed
 * before approval.
 */
using UnityEngine;
using System;
using BackendService;

public class ShareNoAccountDialog : MonoBehaviour {
	
	/// <summary>
	/// Null until the player decides. False on cancel or a failed link. True only after linking
	/// has succeeded and the social-account refresh has finished.
	/// </summary>
	public bool? IsApproved { get; private set; }
	
	public SocialService ChosenSocialService { get; private set; }

	private LogInWithSocialDialog logInDialog;
	private Transform _content;
	
	#region Unity Stuff
	
	void Awake() {
		IsApproved = null;
		_content = Utils.FindChild(transform, "Content");
	}
	
	#endregion
	#region Notification - Private
	
	public void OnCancelPressed(){
		IsApproved = false;
	}
	
	
	public void OnTwitterPressed(){
		ChosenSocialService = SocialService.Twitter;
		MountSocialLogInDialog();
    }
	
	public void OnFacebookPressed(){
		ChosenSocialService = SocialService.Facebook;
		MountSocialLogInDialog();
	}
	#endregion
	#region Helper
	
	private void MountSocialLogInDialog(string errorText = null){
		HideOriginalContent();
		logInDialog = ShowLogInDialog().GetComponent<LogInWithSocialDialog>();
		logInDialog.SocialService = ChosenSocialService;
		logInDialog.ErrorText = errorText;	
		logInDialog.OnDone += logInDialog_OnDone;
		
	}
	
	private void HideOriginalContent(){
		for (int i = 0; i < _content.childCount; i++) {
			Transform child = _content.GetChild(i);
			// Children whose names start with "Keep" stay active, which keeps
			// KeepLogInDialogMount, the log-in dialog's parent, visible.
			if(!child.name.StartsWith("Keep", StringComparison.Ordinal)){
				child.gameObject.SetActive(false);
			}
			
		}
	}
	
	private GameObject ShowLogInDialog(){
		GameObject mount = Instantiate(Resources.Load("Prefabs/Dialogs/LogInWithSocial"))as GameObject;
		NGUtils.SetLayerRecursively(mount, gameObject.layer);
		foreach (var widget in mount.GetComponentsInChildren<UIWidget>(true)) {
			// Raising each widget's depth by 200 (5 becomes 205) draws the log-in dialog over this
			// dialog's own widgets.
			widget.depth += 200;
		} 
		
		mount.transform.parent = Utils.FindChild(transform, "KeepLogInDialogMount");
		mount.transform.localPosition = Vector3.zero;
		mount.transform.localRotation = Quaternion.identity;
		mount.transform.localScale = Vector3.one;
		
		return mount;
	}
	
	private void logInDialog_OnDone (ISocialAccount socialAccount) {
		// The finished dialog is destroyed first, so a retry after an error mounts a fresh one.
		Destroy(logInDialog.gameObject);
		if(socialAccount == null){ //user Canceled
			OnCancelPressed();
		}
		else if(socialAccount.IsReadyToLogIn){ //is used by another user. error
			MountSocialLogInDialog("This account is linked to another Desert Storm user");
		}
		else{ //ok
			// link current user to account
			NGUtils.SetEnabledForAllWidgets(transform, false);
			var op = ServerHelper.Server.LinkCurrentUserToSocialAccount(socialAccount);
			op.OnDone+= o =>{
				if(o.OperationState != OperationState.Success){
					IsApproved = false;
					return;
				}
				//refresh social account list
				var refresh = ServerHelper.Server.RefreshMySocialAccounts();
				refresh.OnDone += refOp => {
					IsApproved = true;
				};                      
				refresh.Start();
			};
			op.Start();
		}
	}
   
	#endregion
}
