/*
 * Shows the saloon friends list, opens a friend's or a searched player's profile as a 3D model,
 * and sends e-mail invites. Open activates the panel and keeps rebuilding the entries from the
 * friendship server. Each rebuild sorts the entries and recreates the grid rows, and tapping a row
 * starts a server fetch that ends in CreateFriendProfile. The isFetching flag is shared by friend
 * taps, the search result row and Close, so taps and Close are ignored while a fetch is pending.
 * screenIndex tracks the nested screens (0 main, 1 more, 2 invite or search) that Close steps back
 * through.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BackendService;


public class FriendsListGUIManager : MonoBehaviour {
	public GameObject friendLabelPrefab;
	public GameObject friendsListPanel;
	public GameObject grid;
	public GameObject resultLabel;
	public GameObject moreButton;
	public GameObject invitePanel;
	public GameObject searchPanel;
	public UIInput emailInput;
	public UIInput searchInput;
	public UILabel waitIndicator;
	
	public TweenPosition moreScreenGUI;
	public TweenPosition mainScreenGUI;
	
	
	private bool isFetching;
	private float searchingStartTime;
	private int screenIndex;
	/// <summary>
	/// Rebuilt with new entries on every refresh, so selection and highlight do not survive one.
	/// </summary>
	private List<FriendEntry> friends;
	private SaloonManager saloonManager;
	private SendMail sendMail;
	private UILabel mailResponse;
	private UserInfo lastPlayerFound;
	
	private class FriendEntry {
		private string name;
		private PlayerStatus status;
		
		public FriendEntry(string name) {
			this.name = name;
			// StatusIcon is still null here, so only status is set; the icon gets its sprite in
			// FillFriendEntryGameObject.
			RefreshStatus();
		}
		
		public string Name {
			get { return name; }
		}
		
		public PlayerStatus Status {
			get { return status; }
		}
		
		public UISprite StatusIcon { get; set; }
		public UISprite Highlight { get; set; }
		public bool IsSelected { get; set; }
		
		public void RefreshStatus() {
			status = UserInfoExtensions.GetStatus(new UserInfo(){Username = name});
			if(StatusIcon != null)
				StatusIcon.spriteName = GetFriendStatusSpriteName();
		}
		
		/// <summary>
		/// The row must have Label, Status and Highlight children. The icon and highlight are kept
		/// so that later RefreshStatus calls and taps can update them. The row starts unhighlighted
		/// and loses its own UIPanel component.
		/// </summary>
		public void FillFriendEntryGameObject(GameObject friendEntry) {
			Utils.FindChild(friendEntry.transform, "Label").GetComponent<UILabel>().text = name;
			StatusIcon = Utils.FindChild(friendEntry.transform, "Status").GetComponent<UISprite>();
			Highlight = Utils.FindChild(friendEntry.transform, "Highlight").GetComponent<UISprite>();
			StatusIcon.spriteName = GetFriendStatusSpriteName();
			Highlight.gameObject.SetActive(false);
			Destroy(friendEntry.GetComponent<UIPanel>());
		}
		
		private string GetFriendStatusSpriteName() {
			string spriteName;
			if (status == PlayerStatus.Online || status == PlayerStatus.InSaloon) {
				spriteName = "online";
			} else if (status == PlayerStatus.InBattle){
				spriteName = "inBattle";
			} else{
				spriteName = "offline";
			}
			return spriteName;
		}
		
		public static int CompareByName(FriendEntry e1, FriendEntry e2) {
			return string.Compare(e1.name, e2.name);
		}
		
		/// <summary>
		/// Online sorts first, InBattle next, Offline last. Statuses go by the sprite they show
		/// (InSaloon as Online, Unknown as Offline), and entries that show the same one compare as 0.
		/// </summary>
		public static int CompareByStatus(FriendEntry e1, FriendEntry e2) {
			if (e1.GetFriendStatusSpriteName() == e2.GetFriendStatusSpriteName()) {
				return 0;
			}
			// Reached only when the two entries show different sprites. For example, with e1
			// InBattle and e2 Offline, e2 is neither Online nor InSaloon, so -1 puts the battling
			// friend first; with e2 Online, the same case returns 1.
			switch (e1.status) {
			case PlayerStatus.Online:
			case PlayerStatus.InSaloon:
				return -1;
			case PlayerStatus.InBattle:
				if (e2.status == PlayerStatus.Online || e2.status == PlayerStatus.InSaloon)
					return 1;
				return -1;
			case PlayerStatus.Offline:
			case PlayerStatus.Unknown:
				return 1;
			}
			return 0;
		}
	}

	
	/// <summary>
	/// The SaloonManager and SendMail components and the invite panel's MailResponse label are
	/// fetched here, and the methods below rely on them.
	/// </summary>
	void Awake() {
		saloonManager = transform.GetComponent<SaloonManager>();
		sendMail = saloonManager.GetComponent<SendMail>();
		sendMail.sendMailResponse += UpdateEmailResponse;
		mailResponse = Utils.FindChild (invitePanel.transform, "MailResponse").GetComponent<UILabel>();
		
	}
	
	void RefreshFriends() {
		friends = new List<FriendEntry>(
			ServerHelper.FriendshipServer.Friends.Select(name => new FriendEntry(name))
		);
		UpdateFriendsStatus();
		Sort();
	}
	
	void UpdateFriendsStatus() {
		foreach (FriendEntry friend in friends) {
			friend.RefreshStatus();
		}
	}
	
	void OnFetchPlayerInfoDone(PlayerInfo fetchedInfo) {
		if(fetchedInfo != null){
			CreateFriendProfile(fetchedInfo);
		}
		isFetching = false;
	}
	
	/// <summary>
	/// Instantiates a head prefab chosen by gender and builds the model from it. The equipped
	/// weapon's full prefab name is loaded from Prefabs/Weapons and mounted on the model. The part
	/// before the first underscore ("rifle_muzzle" gives "rifle") names the gun and is handed to
	/// the controller. A SaloonPlayerController is added if the model lacks one.
	/// </summary>
	public void CreateFriendProfile(PlayerInfo Info, bool friend = true) { 
		ItemInfo WeaponInfo = Info.inventory.GetEquippedItem(StoreItemType.Weapon);
		
		GameObject playerHead;
		
		if (Info.Gender == Gender.Female) {
			playerHead = Instantiate(CharacterGenerator.DatabaseInstance.femaleSaloonPrefab) as GameObject;
		} else {
			playerHead = Instantiate(CharacterGenerator.DatabaseInstance.maleSaloonPrefab) as GameObject;
		}
		GameObject playerModel = CharacterGenerator.Generate(Info, playerHead);
		
		//show gun in , hand
		string weaponAndMuzzle = WeaponInfo.StoreItem.PrefabName;
		
		string weaponName = weaponAndMuzzle.Split('_')[0];
		
		GameObject playerGun = Instantiate(Resources.Load ("Prefabs/Weapons/" + weaponAndMuzzle)) as GameObject;
		playerGun.name = weaponName;
		playerGun.GetComponent<Crosshair>().enabled = false;
		StoreItemMesh.Mount(playerGun, playerModel);
		
		SaloonPlayerController controller = playerModel.GetComponent<SaloonPlayerController>();
		if (controller == null) {
			controller = playerModel.AddComponent<SaloonPlayerController>();
		}
		controller.SetWeaponInHand(weaponName);
		controller.SetPlayerNameLabel(Info.userName);
		
		bool lastPlayerIsOnline = false;
		if (lastPlayerFound != null) {
			lastPlayerIsOnline = UserInfoExtensions.GetStatus(lastPlayerFound) != PlayerStatus.Offline;
		}
	}
	
	private FriendEntry FindFriend(string name) {
		foreach (FriendEntry friend in friends) {
			if (friend.Name.CompareTo(name) == 0) {
				return friend;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The name comes from the tapped button's Label child. Each entry with that name is selected,
	/// highlighted and fetched, and every other entry is cleared. isFetching stays set until
	/// OnFetchPlayerInfoDone runs.
	/// </summary>
	public void OnFriendTapped() {
		if (isFetching)
			return;
		Transform labelTransform = Utils.FindChild(UIButton.current.transform, "Label");
		string name = labelTransform.GetComponent<UILabel>().text;
		foreach (FriendEntry friend in friends) {
			if (friend.Name.CompareTo(name) == 0) {
				friend.IsSelected = true;
				friend.Highlight.gameObject.SetActive(true);
				ServerUtils.FetchPlayerInfoFromServer(friend.Name, OnFetchPlayerInfoDone);
				isFetching = true;
			} else {
				friend.IsSelected = false;
				friend.Highlight.gameObject.SetActive(false);
			}
		}
	}
	
	
	void ClearFriendsList (){

		// Destroy is deferred to the end of the frame, so childCount does not shrink during the
		// loop and every old row is visited.
		for (int i = 0; i < grid.transform.childCount; i++) {
			GameObject child = grid.transform.GetChild(i).gameObject;
			Destroy(child);
		}
		
	}
	
	/// <summary>
	/// Started by Sort through StartCoroutine, so everything before the yield runs inside that
	/// call, and the entries hold their rows when Sort returns. Only the grid reposition waits
	/// until the end of the frame.
	/// </summary>
	System.Collections.IEnumerator SetupFriendsListPanel() {
		ClearFriendsList();
		foreach (FriendEntry friend in friends) {
			//create a game object contains label of friend name only
			GameObject friendEntry = Instantiate(friendLabelPrefab) as GameObject;
			friendEntry.transform.name = "FriendEntry";
			friendEntry.transform.parent = grid.transform;
			friendEntry.transform.localPosition = Vector3.zero;
			friendEntry.transform.localScale = Vector3.one;
			friendEntry.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnFriendTapped"));
			friendEntry.GetComponent<UIDragPanelContents>().draggablePanel = grid.transform.parent.GetComponent<UIDraggablePanel>();
			friend.FillFriendEntryGameObject(friendEntry);
		}
		yield return new WaitForEndOfFrame ();
		grid.GetComponent<UIGrid>().repositionNow = true;
	}
	
	
	/// <summary>
	/// Does nothing if the saloon already shows a GUI. Otherwise it shows the panel, claims the GUI
	/// flag, marks the player busy and tries to show ads.
	/// </summary>
	public void Open () {
		if (saloonManager.IsGUIOn)
			return;
		
		//turn gui on
		friendsListPanel.SetActive(true);
		saloonManager.IsGUIOn = true;
		
		// Passed a 0 delay and a 5.0 interval; Close and CloseAll cancel it.
		this.InvokeRepeating(RefreshFriends, 0, 5.0f);
		
		//disable collider
		saloonManager.SetMyPlayerBusy(true);
		
		//show ads
		AdManager.Instance.TryToEnableAds();
	}
	
	/// <summary>
	/// Works from any screen and even mid-fetch; screenIndex and the slide tweens are left as they
	/// are.
	/// </summary>
	public void CloseAll(){
		AdManager.Instance.DisableAds();
		friendsListPanel.SetActive(false);
		saloonManager.IsGUIOn = false;
		this.CancelInvoke(RefreshFriends);
		saloonManager.SetMyPlayerBusy(false);
	}
	
	/// <summary>
	/// Steps back one level. At 0 it closes the panel. At 1 it slides back to the main screen and
	/// shows the more button. At 2 it hides both the invite and search panels and returns to 1.
	/// </summary>
	public void Close () {
		if(isFetching)
			return;
		
		if(screenIndex == 0){
			friendsListPanel.SetActive(false);
			saloonManager.IsGUIOn = false;
			this.CancelInvoke(RefreshFriends);
			saloonManager.SetMyPlayerBusy(false);
			AdManager.Instance.DisableAds();
		}
		else if(screenIndex == 1) {
			screenIndex = 0;
			moreScreenGUI.Toggle();
			mainScreenGUI.Toggle();
			moreButton.SetActive(true);
		}
		else {
			screenIndex = 1;
			invitePanel.SetActive(false);
			searchPanel.SetActive(false);
		}
	}
	
	
	public void SlideMoreScreen () {
		screenIndex = 1;
		moreScreenGUI.Toggle();
		mainScreenGUI.Toggle();
		moreButton.SetActive(false);
	}
	
	public void ShowInviteScreen () {
		screenIndex = 2;
		invitePanel.SetActive(true);
		searchPanel.SetActive(false);
	}
	
	public void ShowSearchScreen () {
		screenIndex = 2;
		invitePanel.SetActive(false);
		searchPanel.SetActive(true);
	}
	
	
	/// <summary>
	/// SendMail reports the outcome through the handler hooked in Awake.
	/// </summary>
	public void InviteByEmail (){
		sendMail.MailTo = emailInput.value;
		sendMail.Send();
		mailResponse.text = "Please Wait ...";
	}
	
	/// <summary>
	/// Invoke takes the method name as a string, so renaming ClearMailResponse stops the two-second
	/// clear.
	/// </summary>
	private void UpdateEmailResponse (string msg){
		mailResponse.text = msg;
		Invoke("ClearMailResponse", 2);
	}
	
	private void ClearMailResponse (){
		mailResponse.text = string.Empty;
	}
	
	public void InviteFacebbookFriends () {
		
	}
	
	private enum SortingField{
		Name,
		Status
	}
	
	private SortingField SelectedSort = SortingField.Name;
	
	/// <summary>
	/// SortByName and SortByStatus store the choice, so later periodic refreshes keep the same
	/// order.
	/// </summary>
	public void Sort () {
		if (SelectedSort == SortingField.Name) {
			friends.Sort(FriendEntry.CompareByName);
		} else {
			friends.Sort(FriendEntry.CompareByStatus);
		}
		
		StartCoroutine (SetupFriendsListPanel ());
	}
	
	public void SortByName () {
		SelectedSort = SortingField.Name;
		Sort();
	}
	
	public void SortByStatus () {
		SelectedSort = SortingField.Status;
		Sort();
	}
	
	//functions for on player search
	
	
	public void SearchForPlayer(){
		string username = searchInput.value;
		resultLabel.SetActive(false);
		if (username.CompareTo(PhotonNetwork.playerName) == 0) {
			waitIndicator.text = "You can't search yourself...";
			return;
		}
		IAsyncOperation op;
		// Text containing "@" goes to the e-mail lookup and other text to the username lookup.
		// Empty text returns without a message. The handler is attached before Start.
		if (!string.IsNullOrEmpty(username) && !username.Contains("@")) {
			op = ServerHelper.Server.FindUserByUsername(username);
			op.OnDone += OnSearchDone;
		} else if (!string.IsNullOrEmpty(username)) {
			op = ServerHelper.Server.FindUserByEmail(username);
			op.OnDone += OnSearchDone;
		} else {
			return;
		}
		
		waitIndicator.text = "Please Wait While Searching For " + username + "...";
		op.Start();
	}
	
	/// <summary>
	/// Called from the result row. It highlights the row and fetches lastPlayerFound's profile,
	/// unless a fetch is already pending.
	/// </summary>
	private void FetchLastPlayerFoundInfo () {
		if (!isFetching) {
			isFetching = true;
			ServerUtils.FetchPlayerInfoFromServer(lastPlayerFound.Username, CreateLastPlayerFoundProfile);
			Utils.FindChild(resultLabel.transform, "Highlight").gameObject.SetActive(true);
			waitIndicator.text = "Please Wait While Fetching Player Data...";
		}
	}
	
	private void CreateLastPlayerFoundProfile(PlayerInfo fetchedInfo){
		if(fetchedInfo != null){
			CreateFriendProfile(fetchedInfo, false);
		} else {
			waitIndicator.text = "Sorry Player Data Couldn't be Downloaded, Try Again.";
		}
		isFetching = false;
	}
	
	/// <summary>
	/// A timed-out or failed state sets a message, but ReturnValue is still read. The row is shown
	/// and filled only for a non-null user.
	/// </summary>
	private void OnSearchDone(IAsyncOperation operation){
		waitIndicator.text = string.Empty;
		if(operation.OperationState == OperationState.Waiting){
			searchingStartTime = Time.timeSinceLevelLoad;
		}
		
		if(operation.OperationState == OperationState.Waiting && Time.timeSinceLevelLoad - searchingStartTime > 30){
			waitIndicator.text = "Please Try Again Later";
		}else if(operation.OperationState == OperationState.Fail){
			waitIndicator.text = "Couldn't search for user";
		}
		
		UserInfo found = (UserInfo) operation.ReturnValue;
		lastPlayerFound = found;
		if(found != null){
			GameObject btn = resultLabel;
			btn.SetActive(true);
			// The row keeps one handler however many searches find a player.
			EventDelegate.Add(btn.GetComponent<UIButton>().onClick, FetchLastPlayerFoundInfo);
			// Used only to fill the row; it is never added to friends.
			var profile = new FriendEntry(found.Username) {IsSelected = true};
			profile.FillFriendEntryGameObject(btn);
		}
	}
	
	
	/// <summary>
	/// Re-sets the saloon GUI flag every frame while the panel is active; OnDisable clears it.
	/// </summary>
	void Update () {
		if (friendsListPanel.activeSelf) {
			saloonManager.IsGUIOn = true;
		}
	}
	void OnDisable() {
		saloonManager.IsGUIOn = false;
	}
}
