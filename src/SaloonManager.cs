/*
 * Runs the saloon lobby. It keeps an ordered list of SaloonPlayer entries for the Photon room,
 * with the local player first, and lines up their bodies. A horizontal drag slides the camera
 * between them and a tap opens a profile. The list is rebuilt on joining a room and after each
 * successful deferred upload. It is then patched as players arrive, leave or announce new info by
 * RPC, while a once-a-second coroutine places bodies whenever needPlayerReposition is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BackendService;
using SocialEvents;

public class SaloonManager : Photon.MonoBehaviour
{
	public GameObject ExitDialog;
	public Transform spawnLocation;
	public Camera ScrollCamera;
	public GameObject MainPanel;
	public GameObject SandyBackGround;
	
	/// <summary>
	/// While true, taps, drags, the scene moves and the repositioning loop do nothing. Setting it
	/// turns the scroll camera off and clearing it turns the camera back on.
	/// </summary>
	public bool IsGUIOn
	{
		get
		{
			return isGUIOn;
		}
		set
		{
			isGUIOn = value;
			if(ScrollCamera != null)
				ScrollCamera.enabled = !value;
		}
	}
	bool isGUIOn = false;
	/// <summary>
	/// Index 0 is the local player after each rebuild, and RemovePlayer, CheckPressOnPlayers and
	/// ProcessHotItemDialog rely on that.
	/// </summary>
	readonly List<SaloonPlayer> players = new List<SaloonPlayer>();

	public float spawnOffset = 2.0f;
	public float SlideStartOffset = 10f;

	/// <summary>
	/// Set in Start to the spawn point's negative right axis, so bodies line up to its left.
	/// </summary>
	Vector3 sideDirection;
	PlayerProfileUI playerStatsGUI;
	AfterBattleGUIManager afterBattleGuiManager;

	/// <summary>
	/// Set by any list change or by a missing body; FixPlayersLocations clears it on the next
	/// one-second tick.
	/// </summary>
	bool needPlayerReposition = false;

	private void Awake()
	{
		// IsGUIOn starts true, so the scroll camera is off and input is blocked until it is
		// cleared.
		SetMainPanelActive(true, true);
		IsGUIOn = true;
	}
	
	void Start ()
	{
		UnitySingleton<LoadingIndicatorManager>.Instance.IsActive = true;

		StartCoroutine(OnFixPlayerLocations());

		playerStatsGUI = transform.GetComponent<PlayerProfileUI>();
		afterBattleGuiManager = GetComponent<AfterBattleGUIManager>();

		sideDirection = -spawnLocation.right;

		InfoHolder.OnDeferredUpload += OnSavePlayerLevelInfoDone;

		bool needToGoTutorial = ServerHelper.Server.CurrentUserInfo.FirstLogIn;
		if(needToGoTutorial)
		{
			// Set without the setter, so the camera stays off, yet LoadTutorialScene, which does
			// nothing while IsGUIOn is true, can proceed.
			isGUIOn = false;
			LoadTutorialScene();
		}
		else if(PhotonNetwork.connected)
		{
			// When not yet connected, OnJoinedRoom builds the players and clears busy instead.
			OnSavePlayerLevelInfoDone(true);
		}
	}

	void OnDestroy()
	{
		InfoHolder.OnDeferredUpload -= OnSavePlayerLevelInfoDone;
	}

	public void SetMainPanelActive(bool mainPanelState, bool sandyBackState)
	{
		MainPanel.SetActive(mainPanelState);
		SandyBackGround.SetActive(sandyBackState);
	}

	/// <summary>
	/// Publishes busy through a Photon custom property and stops receiving group 1 while busy, once
	/// the players (local entry first) are built: a first log-in leaves for the Tutorial before that.
	/// </summary>
	public void SetMyPlayerBusy(bool isBusy)
	{
		ServerHelper.Server.MyStatus = isBusy ? PlayerStatus.InBattle : PlayerStatus.InSaloon;

		if(PhotonNetwork.connected && players.Count > 0)
		{
			GetSaloonPlayer(PhotonNetwork.player).SetBusy(isBusy);
			// Busy stops this client receiving group 1; not busy resumes it.
			SetPhotonViewGroup(1, !isBusy);
		}
	}

	public void OnExitConfirmPressed()
	{
		Credentials.ClearSaved();
		BackendService.Implementation.Server.Singleton.LogOut();
		UnitySingleton<SceneTraversal>.Instance.MoveToLoginScene();
	}

	public void OnExitCancelPressed()
	{
		if(ExitDialog != null)
		{
			ExitDialog.SetActive(false);
			IsGUIOn = false;
		}
	}

	public void GoToShop()
	{
		if(!IsGUIOn)
		{
			UnitySingleton<SceneTraversal>.Instance.MoveToStoreScene();
			SetMyPlayerBusy(true);
		}
	}

	public void GoToHelp()
	{
		if(!IsGUIOn)
		{
			UnitySingleton<SceneTraversal>.Instance.MoveToHelpScene();
			SetMyPlayerBusy(true);
		}
	}

	public void Logout()
	{
		if(!IsGUIOn && ExitDialog != null)
		{
			ExitDialog.SetActive(true);
			IsGUIOn = true;
		}
	}

	/// <summary>
	/// Handler for InfoHolder.OnDeferredUpload, also called by Start when connected. False only
	/// logs. True rebuilds every entry, has other clients refresh the local player's entry, and
	/// clears busy once bodies spawn.
	/// </summary>
	void OnSavePlayerLevelInfoDone(bool state)
	{
		if(!state)
		{
			Debug.LogWarning("Uploading error!");
			return;
		}

		GeneratePlayersObjects();
		photonView.RPC("UpdatePlayerInfo", PhotonTargets.Others, new object[]{PhotonNetwork.player});

		StartCoroutine(SetMyPlayerBusyCoroutine(false));
	}

	/// <summary>
	/// Waits in list order, checking once per frame, for each entry before the last to report
	/// PlayerSpawned, then applies the state. With three entries it waits on indexes 0 and 1; with
	/// one or none it applies at once.
	/// </summary>
	IEnumerator SetMyPlayerBusyCoroutine(bool state)
	{
		int count = 0;
		while(count < (players.Count - 1))
		{
			while(!players[count].PlayerSpawned)
				yield return 1;
			
			count++;
		}

		SetMyPlayerBusy(state);
	}

	[RPC]
	void UpdatePlayerInfo(PhotonPlayer player)
	{
		StartCoroutine(UpdatePlayerInfoCoroutine(player));
	}

	/// <summary>
	/// Replaces the entry matched by name at the same index, keeping the order. It waits for the
	/// spawn so that there is a body to destroy. Unknown names only flag a reposition; an entry that
	/// a rebuild or a leave took out meanwhile only loses its late body.
	/// </summary>
	IEnumerator UpdatePlayerInfoCoroutine(PhotonPlayer player)
	{
		SaloonPlayer sPlayer = GetSaloonPlayer(player.name);
		if(sPlayer != null)
		{
			while(!sPlayer.PlayerSpawned)
				yield return 1;

			// The index is taken after the wait, because a rebuild or a leave may have changed the
			// list meanwhile.
			GameObject sPlayerGameObject = sPlayer.GetGameObject();
			int playerIndex = players.IndexOf(sPlayer);
			Destroy(sPlayerGameObject);
			if(playerIndex < 0)
				yield break;
			// The new entry starts its own server fetch, so its body appears later and a later
			// tick places it.
			SaloonPlayer newPlayer = new SaloonPlayer(player);
			players[playerIndex] = newPlayer;
		}

		needPlayerReposition = true;
	}

	void OnClick()
	{
		if(isGUIOn)
			return;

		if(!_startDrag)
			CheckPressOnPlayers(UICamera.currentTouch.pos);
	}

	/// <summary>
	/// True only while a slide tween runs; the tween's finish callback clears it, and taps and
	/// drags in between are ignored.
	/// </summary>
	bool _startDrag;
	void OnDrag(Vector2 delta)
	{
		if(isGUIOn)
			return;

		if(!_startDrag)
		{
			if(Mathf.Abs(delta.x) > SlideStartOffset)
			{
				Vector3 newCampos = ScrollCamera.transform.localPosition;

				int currentPlayer = GetNearestPlayerToPos(newCampos.z);
				// A drag right (positive x) steps to the previous index and a drag left steps to
				// the next. From entry 2, delta.x = 15 gives 1.
				int toSlidePlayer = currentPlayer - (int)Mathf.Sign(delta.x);

				if(toSlidePlayer >= 0 && toSlidePlayer < players.Count && players[toSlidePlayer].GetTransform() != null)
				{
					Vector3 targetPlayerPos = players[toSlidePlayer].GetTransform().localPosition;
					
					// Targets within 1 unit of the camera's z are not tweened, so no slide starts
					// toward the current spot.
					if(Mathf.Abs(targetPlayerPos.z - newCampos.z) > 1.0f)
					{
						_startDrag = true;
						newCampos.z = targetPlayerPos.z;
						TweenPosition tweener = TweenPosition.Begin(ScrollCamera.gameObject, 0.25f, newCampos);
						EventDelegate.Add(tweener.onFinished, () => {
							_startDrag = false;
						}, true);
					}
				}
			}
		}
	}

	public List<SaloonPlayer> GetSaloonPlayers()
	{
		return players;
	}

	/// <summary>
	/// Destroys each body that exists, then empties the list; entries still waiting on a fetch have
	/// no body yet.
	/// </summary>
	void ResetSaloonPlayers()
	{
		for(int i = 0; i < players.Count; i++)
		{
			SaloonPlayer sPlayer = players[i];
			if(sPlayer.GetGameObject() != null)
				Destroy(sPlayer.GetGameObject());
		}
		players.Clear();
	}

	public GameObject GetSaloonPlayerGameObject(PhotonPlayer player)
	{
		foreach(SaloonPlayer p in players)
		{
			if(p.GetPhotonPlayer() == player)
				return p.GetGameObject();
		}
		return null;
	}

	/// <summary>
	/// Matches by PhotonPlayer reference, while the string overload matches by name.
	/// </summary>
	public SaloonPlayer GetSaloonPlayer(PhotonPlayer player)
	{
		foreach(SaloonPlayer p in players)
		{
			if(p.GetPhotonPlayer() == player)
				return p;
		}
		return null;
	}

	public SaloonPlayer GetSaloonPlayer(string name)
	{
		foreach(SaloonPlayer p in players)
		{
			if(p.CheckUserName(name))
				return p;
		}
		return null;
	}

	/// <summary>
	/// Lays bodies in a row from the spawn point, spaced spawnOffset apart along sideDirection and
	/// all turned to the spawn rotation. With spawnOffset 2 they stand 0, 2 and 4 units to its
	/// left. An entry without a body is skipped and takes no slot.
	/// </summary>
	void FixPlayersLocations()
	{
		needPlayerReposition = false;
		// Refresh room spawn position
		Vector3 firstPos = spawnLocation.position;
		for(int i = 0; i < players.Count; i++)
		{
			Transform playerT = players[i].GetTransform();
			if(playerT == null)
				continue;

			playerT.position = firstPos;
			playerT.rotation = spawnLocation.rotation;
			firstPos += sideDirection * spawnOffset;
		}
	}

	/// <summary>
	/// Returns the first player within 1 unit on z, or 0 when none is. A body not spawned yet is
	/// passed over.
	/// </summary>
	int GetNearestPlayerToPos(float pos)
	{
		for(int i = 0, iLen = players.Count; i < iLen; i++)
		{
			Transform playerT = players[i].GetTransform();
			if(playerT != null && Mathf.Abs(pos - playerT.position.z) <= 1.0f)
				return i;
		}

		return 0;
	}

	/// <summary>
	/// Moves this PhotonView into the group and turns this client's receiving for that group on or
	/// off.
	/// </summary>
	public void SetPhotonViewGroup(int group, bool receive)
	{
		photonView.group = group;
		PhotonNetwork.SetReceivingEnabled(group, receive);
	}

	/// <summary>
	/// Ticks every second for this object's life. While no dialog is up, it applies any pending
	/// reposition, then flags another if an entry still lacks a body, so late remote bodies get
	/// placed on a later tick.
	/// </summary>
	IEnumerator OnFixPlayerLocations()
	{
		while(true)
		{
			yield return new WaitForSeconds(1.0f);
			if (!IsGUIOn)
			{
				if (needPlayerReposition)
				{
					FixPlayersLocations();
				}
				
				foreach (SaloonPlayer player in players)
				{
					if (player.GetTransform() == null)
					{
						needPlayerReposition = true;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Destroys old bodies, resumes receiving group 1, and adds the local player at index 0
	/// followed by each other room member. Remote bodies spawn only after their server fetch. Each
	/// rebuild also checks rewards and hides the loading indicator shown in Start.
	/// </summary>
	void GeneratePlayersObjects()
	{
		ResetSaloonPlayers();

		SetPhotonViewGroup(1, true);
		players.Add(new SaloonPlayer(PhotonNetwork.player));
		foreach(PhotonPlayer otherPlayer in PhotonNetwork.otherPlayers)
		{
			players.Add(new SaloonPlayer(otherPlayer));
		}
		needPlayerReposition = true;

		this.StartExtendedCoroutine(ShareSocialEvents());
		new RewardsGiver().CheckForRewards();

		UnitySingleton<LoadingIndicatorManager>.Instance.IsActive = false;
	}

	/// <summary>
	/// Raycasts from the scroll camera through the tap point. The local body opens the profile
	/// dialog with null, another body opens it with its entry, and anything else does nothing.
	/// </summary>
	void CheckPressOnPlayers(Vector2 mousePos)
	{
		GameObject hitGameObject;
		RaycastHit hit;
		Ray ray = ScrollCamera.ScreenPointToRay(mousePos);
		if(Physics.Raycast(ray, out hit))
		{
			hitGameObject = hit.transform.gameObject;
			if(hitGameObject == players[0].GetGameObject())
			{
				playerStatsGUI.OpenDialog(null);
				return;
			}
			for(int i = 0; i < players.Count; i++)
			{
				if(hitGameObject == players[i].GetGameObject())
				{
					playerStatsGUI.OpenDialog(players[i]);
					return;
				}
			}
		}
	}

	void AddPlayer(PhotonPlayer player)
	{
		players.Add(new SaloonPlayer(player));
		needPlayerReposition = true;
	}

	void RemovePlayer(PhotonPlayer player)
	{ // Starting in 1 because 0 is the actual player
		for(int i = 1; i < players.Count; i ++)
		{
			if(players[i].CheckUserName(player))
			{
				Destroy(players[i].GetGameObject());
				players.RemoveAt(i);
				needPlayerReposition = true;
				break;
			}
		}
	}
	
	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		CloudConnect.DebugPhoton("Saloon Player connected: " + player);
		AddPlayer(player);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		CloudConnect.DebugPhoton("Saloon Player disconnected: " + player);
		RemovePlayer(player);
	}

	void OnJoinedRoom()
	{
		CloudConnect.DebugPhoton("Saloon Room joined");
		GeneratePlayersObjects();
		needPlayerReposition = true;
		StartCoroutine(SetMyPlayerBusyCoroutine(false));
	}

	void OnLeftRoom()
	{
		CloudConnect.DebugPhoton("This client has left Saloon Room.");
		ResetSaloonPlayers();
	}

	[RPC]
	void OnPlayerChangeCustom(PhotonPlayer player, string config)
	{ // Ignore the 0 membre cuz is our player
		for(int i = 1; i < players.Count; i++)
		{
			if(players[i].CheckUserName(player))
			{
				return;
			}
		}
	}

	/// <summary>
	/// Also callable by RPC: records a battle against InfoHolder's current enemy, then loads the
	/// battle scene.
	/// </summary>
	[RPC]
	public void LoadBattleScene()
	{
		InfoHolder.battleRecordsManager.AddRecord(InfoHolder.EnemyInfo.userName);
		UnitySingleton<SceneTraversal>.Instance.LoadScene(Scenes.BattleScene);
	}

	public void LoadTutorialScene()
	{
		if(!IsGUIOn)
		{
			SetMyPlayerBusy(true);
			UnitySingleton<SceneTraversal>.Instance.MoveToTutorialScene();
		}
	}

	/// <summary>
	/// Instantiates a Resources prefab under the parent of playerStatsGUI's panel root. Reparenting
	/// keeps world placement, so the prefab's local position, rotation and scale are copied back to
	/// seat it relative to the new parent.
	/// </summary>
	GameObject ShowDialog(string resourceName)
	{
		GameObject dialogPrefab = (GameObject)Resources.Load(resourceName);
		
		GameObject dialog = (GameObject)Instantiate(dialogPrefab);
		dialog.transform.parent = playerStatsGUI.PanelRoot.transform.parent;
		dialog.transform.localPosition = dialogPrefab.transform.localPosition;
		dialog.transform.localRotation = dialogPrefab.transform.localRotation;
		dialog.transform.localScale = dialogPrefab.transform.localScale;

		return dialog;
	}
	
	void HideDialog(GameObject dialog)
	{
		DestroyImmediate(dialog);
	}

	IEnumerator ShareSocialEvents()
	{
		Debug.Log("Sharing social events have been disabled for this release, and renamed to ShareSocialEvents2");
		yield return null;
	}

	/// <summary>
	/// Handles InfoHolder's events one at a time, each after the after-battle screen closes. Unless
	/// AutoShare is on, a share dialog is polled each frame until IsApproved is non-null. Without a
	/// social account, a link dialog follows and declining skips the event. The share result is
	/// only logged and is not waited on.
	/// </summary>
	IEnumerator ShareSocialEvents2()
	{
		SocialEvents.SocialEvent[] events = InfoHolder.GetEvents();
		for(int i = 0; i < events.Length; i++)
		{
			// Wait util to start new battle
			while(afterBattleGuiManager.isActive)
				yield return null;
			
			SocialEvents.SocialEvent sEvent = events[i];
			ShareDialog dialog = null;
			bool approved = true;
			
			if(!Settings.AutoShare)
			{
				dialog = ShowDialog("Prefabs/Dialogs/ShareDialog").GetComponent<ShareDialog>();
				dialog.TextToShare = sEvent.GetMessage();

				while(dialog.IsApproved == null)
				{
					yield return null;
				}
				
				approved = (bool)dialog.IsApproved;
				
				HideDialog(dialog.gameObject);
			}
			
			if(approved)
			{
				if(!ServerHelper.Server.HasSocial)
				{
					ShareNoAccountDialog noAccountPopup = ShowDialog("Prefabs/Dialogs/ShareNoAccountDialog").GetComponent<ShareNoAccountDialog>();
					while(noAccountPopup.IsApproved == null)
					{
						yield return null;
					}
					
					bool link = (bool)noAccountPopup.IsApproved;
					
					HideDialog(noAccountPopup.gameObject);
					
					if(!link)
					{
						continue;
					}
				}

				IAsyncOperation operation = ServerHelper.Server.ShareOnSocial(sEvent.GetMessage(), null);
				operation.OnDone += delegate(IAsyncOperation obj)
				{
					if(obj.OperationState == OperationState.Success)
						Debug.Log("Shared " + sEvent.GetType().Name + " On Social Network(s)");
					else
						Debug.LogError(obj.Exception.Message);
				};
				
				operation.Start();
			}
		}
	}

	public void ShowHotItemDialog()
	{
		this.StartExtendedCoroutine(ProcessHotItemDialog());
	}

	/// <summary>
	/// Without a hot item nothing happens. On approval the item is equipped on a copy of the player
	/// info and mounted on the local body at index 0, and the copy is uploaded. A failed upload
	/// stops here; a success raises the deferred-upload event with true.
	/// </summary>
	IEnumerator ProcessHotItemDialog()
	{
		if(InfoHolder.GetPlayerInfo().inventory.hotItem == null)
			yield break;
		
		HotItemDialog hotItemDialog = ShowDialog("Prefabs/Dialogs/HotItemDialog").GetComponent<HotItemDialog>();
		hotItemDialog.SetObjectInfo(InfoHolder.GetPlayerInfo().inventory.hotItem.StoreItem);
		
		while(!hotItemDialog.IsApproved.HasValue)
			yield return null;
		
		HideDialog(hotItemDialog.gameObject);
		
		if(hotItemDialog.IsApproved.Value)
		{
			PlayerInfo pInfo = InfoHolder.GetPlayerInfoAsCopy();
			pInfo.inventory.Equip(pInfo.inventory.hotItem, players[0].GetTransform().gameObject);
			pInfo.inventory.hotItem.SetVisible(true, players[0].GetTransform().gameObject);
			
			IAsyncOperation op = InfoHolder.UploadPlayerInfo(pInfo, b => { });
			
			yield return op;
			
			if(op.OperationState == OperationState.Fail)
			{
				yield break;
			}
			
			InfoHolder.RaiseOnDeferredUploadEvent(true);
		}
	}
}
