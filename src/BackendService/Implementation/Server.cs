/*
 * Runs the client's backend session as a Unity singleton: it owns one WebSocket, the login state,
 * and the routing of server "orders". Socket messages arrive on the socket's thread and are parsed
 * into Order objects. An order whose ID has a registered callback runs that callback at once.
 * Every other order is queued and handed out in Update, by service, to this server,
 * NotificationServer or RewardServer. A socket close while logged in queues a re-authentication
 * for the main thread, and LogOut runs if it fails. The server-to-local hour offset measured at
 * login drives every DateTime the installed JSON strategy reads or writes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BackendService.Implementation.Social;
using BackendService.Implementation.Social.Instagram;
using BackendService.Implementation.Social.Facebook;
using BackendService.Implementation.Social.Twitter;
using BackendService.Chat;
using BackendService.Friendship;
using BackendService.Notification;
using BackendService.Rewards;
using BackendService.Chat.Implementation;
using BackendService.Friendship.Implementation;
using BackendService.Notification.Implementation;
using BackendService.Rewards.Implementation;
using SystematicDiligence;
using SimpleJsonLibrary;
using UnityEngine;

namespace BackendService.Implementation {

	public class Server : SingletonBehaviour<Server, ServerAPI>, IService, ServerAPI {
		/// <summary>
		/// Maps WebSocket log levels onto the Unity console: Debug and Trace go to Log, Info and
		/// Warn to LogWarning, Error and Fatal to LogError; any other level prints nothing.
		/// </summary>
		private static Action<LogData, string> logOutput = (data, str) => {
			switch (data.Level) {
			case LogLevel.Debug:
			case LogLevel.Trace:
				UnityEngine.Debug.Log("WS: " + data);
				break;
			case LogLevel.Info:
			case LogLevel.Warn:
				UnityEngine.Debug.LogWarning("WS: " + data);
				break;
			case LogLevel.Error:
			case LogLevel.Fatal:
				UnityEngine.Debug.LogError("WS: " + data);
				break;
			}
		};

		public static Server ServerSingleton {
			get { return SingletonInstance; }
		}

		/// <summary>
		/// Goes through whatever strategy is current, which Awake replaces with
		/// JsonSerializerStrategy, so enum, CaseInsensetiveString and DateTime values get the
		/// custom conversions.
		/// </summary>
		public T DeserializeJsonObject<T>(object json) {
			return (T)SimpleJson.CurrentJsonSerializerStrategy.DeserializeObject(json, typeof(T));
		}

		#region Orders Processing
		/// <summary>
		/// Written from the socket thread in EnqueueOrderMessage and drained on the main thread in
		/// Update.
		/// </summary>
		private ConcurrentQueue<Order> pendingOrders = new ConcurrentQueue<Order>();
		/// <summary>
		/// Keyed by order ID and always accessed under its own lock, because the socket thread
		/// reads it while the main thread adds and removes entries.
		/// </summary>
		private Dictionary<string, Action<Order>> orderCallbacks = new Dictionary<string, Action<Order>>();

		/// <summary>
		/// A new pinger thread is started on each open and joined on close, with both steps under
		/// pingerLock.
		/// </summary>
		public Thread pinger;
		public object pingerLock = new object();
		bool isPingerInterrupt;
		
		/// <summary>
		/// Polls every 10 ms and sends a ping once more than PingTimeoutMilliSeconds have passed
		/// since the last one, so the first ping goes out only after one full interval. The loop
		/// ends when the interrupt flag is set, the socket is null, or it is no longer open.
		/// </summary>
		private void PingLoop() {
			try {
				DateTime lastPingTime = DateTime.Now;
				while (!isPingerInterrupt && WebSocket != null && WebSocket.ReadyState == WebSocketState.Open) {
					DateTime now = DateTime.Now;
					if ((now - lastPingTime).TotalMilliseconds > ServerHelper.PingTimeoutMilliSeconds) {
						lastPingTime = now;
						WebSocket.Ping();
					}
					Thread.Sleep(10);
				}
			} catch (ThreadAbortException) {
			}
		}
		/// <summary>
		/// Work raised on the socket thread that must run on the main thread; Update runs at most
		/// one entry per frame.
		/// </summary>
		private ConcurrentQueue<Action> actionsToPerform = new ConcurrentQueue<Action>();

		public void AddOrderCallback(string orderID, Action<Order> callback) {
			lock (orderCallbacks) {
				// Registering the same ID again replaces the earlier callback.
				orderCallbacks[orderID] = callback;
			}
		}
		public void ClearOrderCallback(string orderID) {
			lock (orderCallbacks) {
				orderCallbacks.Remove(orderID);
			}
		}

		#endregion

		#region WebSocket Setup
		internal WebSocket WebSocket { get; private set; }

		private ResendAuthOperation reconnecter = null;

		internal bool IsConnecting { get; private set; }
		internal bool IsConnected { get; private set; }
		/// <summary>
		/// The flags are set before the async connect so that OnError can tell a failed connect
		/// (IsConnecting still true) from other errors.
		/// </summary>
		public void ConnectWebSocket() {
			IsConnecting = true;
			IsConnected = false;
			WebSocket.ConnectAsync();
		}

		/// <summary>
		/// Installs the JSON strategy before anything is deserialized and wires the socket
		/// handlers; the socket is created but not connected here. CurrentUserInfo starts as an
		/// empty SignUpInfo so reads before login don't return null.
		/// </summary>
		void Awake() {
			try {
				SimpleJson.CurrentJsonSerializerStrategy = new JsonSerializerStrategy();

				WebSocket = new WebSocket("wss://backend.example:3000/", new string[0]);
				WebSocket.Log.Output = logOutput;
				WebSocket.Log.Level = LogLevel.Info;
				WebSocket.OnOpen += WebSocket_OnOpen;
				WebSocket.OnMessage += WebSocket_OnMessage;
				WebSocket.OnClose += WebSocket_OnClose;
				WebSocket.OnError += WebSocket_OnError;

				this.CurrentUserInfo = new SignUpInfo();
			} catch (System.ExecutionEngineException e) {
				NGUIDebug.Log(e.ToString());
				throw;
			}
		}

		void WebSocket_OnOpen(object sender, EventArgs e) {
			IsConnecting = false;
			IsConnected = true;
			UnityEngine.Debug.Log("NodeBackend: Socket Open!");
			lock (pingerLock) {
				isPingerInterrupt = false;
				pinger = new Thread(PingLoop);
				pinger.Start();
			}
		}
		/// <summary>
		/// The pinger is stopped first; Join waits until the loop sees the flag, which takes up to
		/// about one 10 ms sleep. A non-empty close reason is parsed as an order, so the server can
		/// deliver one last order through it.
		/// </summary>
		void WebSocket_OnClose(object sender, CloseEventArgs e) {
			UnityEngine.Debug.Log("NodeBackend: Socket Closed!" + (e != null ? e.Reason : string.Empty));
			lock (pingerLock) {
				if (pinger != null) {
					isPingerInterrupt = true;
					pinger.Join();
					pinger = null;
				}
			}
			if (e != null && !String.IsNullOrEmpty(e.Reason)) {
				EnqueueOrderMessage(e.Reason);
			}
			IsConnecting = false;
			IsConnected = false;

			if (this.SessionStatus == SessionStatus.LoggedIn) {
				// Try to Reconnect!!!!
				if (reconnecter == null) {
					UnityEngine.Debug.Log("NodeBackend: Trying To Reconnect!");
					// Queue
					actionsToPerform.Enqueue(() => {
						reconnecter = new ResendAuthOperation((string)CurrentUserInfo.Username, logInPassword);
						reconnecter.OnDone += (op) => {
							reconnecter = null;
							// Only a failed re-authentication ends the session. A successful one
							// keeps the current session and subscribes again to the statuses it follows.
							if (op.OperationState == OperationState.Fail) {
								LogOut();
							} else {
								ResendSubscriptions();
							}
						};
						reconnecter.Start();
					});
				}
			} else {
				// LogOut does nothing unless the session is LoggedIn, so this only matters for a
				// session that was in that state when the action runs.
				actionsToPerform.Enqueue(LogOut);
			}
		}
		/// <summary>
		/// A failed connect leaves the socket Closed while IsConnecting is still true; calling
		/// OnClose with null arguments resets the flags and runs its logout or reconnect branch.
		/// </summary>
		void WebSocket_OnError(object sender, ErrorEventArgs e) {
			if (e.Message != "The WebSocket connection has already been closed.") {
				UnityEngine.Debug.LogError(string.Format("NodeBackend: ERROR! State: {0} Message: \"{1}\"", WebSocket.ReadyState, e.Message));
			}
			if (WebSocket.ReadyState == WebSocketState.Closed && IsConnecting) {
				// Try to execute OnClose
				WebSocket_OnClose(sender, null);
			}
		}

		void WebSocket_OnMessage(object sender, MessageEventArgs e) {
			UnityEngine.Debug.Log("NodeBackend: Received Message!" + e.Data);
			EnqueueOrderMessage(e.Data);
		}
		/// <summary>
		/// Callback-matched orders run right here on the calling thread while holding the lock, not
		/// in Update. An exception thrown by such a callback lands in the same catch and is logged
		/// as an unrecognized order.
		/// </summary>
		private void EnqueueOrderMessage(string message) {
			try {
				var order = SimpleJson.DeserializeObject<Order>(message);
				lock (orderCallbacks) {
					if (!string.IsNullOrEmpty(order.ID) && orderCallbacks.ContainsKey(order.ID)) {
						orderCallbacks[order.ID](order);
					} else {
						pendingOrders.Enqueue(order);
					}
				}
			} catch (Exception) {
				UnityEngine.Debug.LogError("Unrecognized Order: " + message);
			}
		}

		/// <summary>
		/// LogOut runs first so the other service singletons are destroyed and the socket is closed
		/// before it is disposed.
		/// </summary>
		protected override void OnDestroy() {
			LogOut();

			if (WebSocket != null) {
				WebSocket.OnMessage -= WebSocket_OnMessage;
				WebSocket.Dispose();
				WebSocket = null;
				UnityEngine.Debug.Log("NodeBackend: WebSocket Destroyed!");
			}

			base.OnDestroy();
		}

		/// <summary>
		/// Orders whose Service is not one of the four listed cases are dequeued and dropped.
		/// </summary>
		void Update() {
			Action action;
			if (actionsToPerform.TryDequeue(out action)) {
				action();
			}
			Order order;
			while (pendingOrders.TryDequeue(out order)) {
				switch (order.Service) {
				case Service.Sockets:
				case Service.Users:
					ProcessOrder(order);
					break;
				case Service.Notifications:
					SingletonBehaviour<NotificationServer, NotificationServerAPI>.SingletonInstance.ProcessOrder(order);
					break;
				case Service.Rewards:
					SingletonBehaviour<RewardServer, RewardServerAPI>.SingletonInstance.ProcessOrder(order);
					break;
				}
			}
		}
		#endregion

		#region Social
		/// <summary>
		/// Only UsersSetStatus is handled; every other command reaching here is ignored.
		/// </summary>
		public void ProcessOrder(Order order) {
			switch (order.Command) {
			case Command.UsersSetStatus:
				SetStatusForUser(order.Data);
				break;
			}
		}
		#endregion

		#region Session
		public SignUpInfo CurrentUserInfo { get; private set; }
		public SessionStatus SessionStatus { get; private set; }
		internal string logInPassword { get; private set; }

		public Exception LogInException { get; private set; }

		public void LogIn(Credentials credentials, bool kickOthers = false) {
			LogIn(credentials.Username, credentials.Password, kickOthers);
		}

		/// <summary>
		/// Throws while a login is in progress or done. The password is kept for reconnects, social
		/// linking and sharing. The status is set to LoggingIn before Start, so if the operation
		/// finishes synchronously, OnLogInDone's result is not overwritten.
		/// </summary>
		private void LogIn(string email, string password, bool kickOthers = false) {
			if (SessionStatus != SessionStatus.NotLoggedIn) {
				throw new InvalidOperationException("Already Logging In!");
			}
			logInPassword = password;
			LogInException = null;
			var op = new LogIn(email, password, kickOthers);
			op.OnDone += this.OnLogInDone;
			SessionStatus = SessionStatus.LoggingIn;
			op.Start();
		}

		/// <summary>
		/// Returns at once unless LoggedIn. Setting NotLoggedIn before WebSocket.Close means the
		/// OnClose that follows takes the logout branch rather than trying to reconnect.
		/// RecreatableDestroy lets each service's Singleton getter build a fresh instance later.
		/// </summary>
		public void LogOut() {
			if (SessionStatus != SessionStatus.LoggedIn) {
				return;
			}
			SessionStatus = SessionStatus.NotLoggedIn;
			CancelAllOperations();
			if (PhotonSingleton<CloudConnect>.IsInstanceCreated()) {
				PhotonSingleton<CloudConnect>.Instance.Disconnect();
			}

			// This is a bit dirty at the moment, it could be better to handle multiple server instance at the same time
			if (SingletonBehaviour<ChatServer, ChatServerAPI>.SingletonInstance != null) {
				SingletonBehaviour<ChatServer, ChatServerAPI>.SingletonInstance.RecreatableDestroy();
			}
			if (SingletonBehaviour<FriendshipServer, FriendshipServerAPI>.SingletonInstance != null) {
				SingletonBehaviour<FriendshipServer, FriendshipServerAPI>.SingletonInstance.RecreatableDestroy();
			}
			if (SingletonBehaviour<NotificationServer, NotificationServerAPI>.SingletonInstance != null) {
				SingletonBehaviour<NotificationServer, NotificationServerAPI>.SingletonInstance.RecreatableDestroy();
			}
			if (SingletonBehaviour<RewardServer, RewardServerAPI>.SingletonInstance != null) {
				SingletonBehaviour<RewardServer, RewardServerAPI>.SingletonInstance.RecreatableDestroy();
			}
			if (WebSocket.ReadyState != WebSocketState.Closing && WebSocket.ReadyState != WebSocketState.Closed) {
				WebSocket.Close();
			}
			statusDictionary.Clear();
			myStatus = PlayerStatus.Offline;
			InfoHolder.ClearPlayerInfo();
		}

		/// <summary>
		/// On success the time offset is set before LoggedIn. The Validate calls only read each
		/// Singleton, which creates the notification and reward servers. On Fail the exception is
		/// kept in LogInException.
		/// </summary>
		private void OnLogInDone(IAsyncOperation op) {
			var loginOp = (LogIn)op;
			switch (loginOp.OperationState) {
				case OperationState.Success:
				CurrentUserInfo = (SignUpInfo)loginOp.UserInfo;
				AdjustServerTime(loginOp.ServerTimeText);
				SessionStatus = SessionStatus.LoggedIn;
				((NotificationServer)NotificationServer.Singleton).Validate();
				((RewardServer)RewardServer.Singleton).Validate();
				RefreshMySocialAccounts().Start();
				break;
			case OperationState.Fail:
				UnityEngine.Debug.LogError(op.Exception.Message);
				LogInException = op.Exception;
				SessionStatus = SessionStatus.NotLoggedIn;
				break;
			}
		}

		/// <summary>
		/// These operations are built but not started here; the caller starts them, as OnLogInDone
		/// does with RefreshMySocialAccounts.
		/// </summary>
		public IAsyncOperation SignUp(SignUpInfo signUpInfo) {
			return new SignUp(signUpInfo);
		}
		public IAsyncOperation ResetPassword(string email) {
			return new PasswordReset(email);
		}
		public IAsyncOperation ResendVerificationEmail(string username, string password) {
			return new ResendVerificationOperation(username, password);
		}
		public IAsyncOperation SetFirstLogIn(bool isFirstLogIn) {
			var op = new SetFirstLogInOperation(isFirstLogIn);
			op.OnDone += delegate {
				CurrentUserInfo.FirstLogIn = isFirstLogIn;
			};
			return op;
		}
		public IAsyncOperation SetPlayerInfo(PlayerInfo newInfo) {
			return new SetPlayerInfoOperation(PlayerInfoStorage.ToJsonString(newInfo));
		}
		public IAsyncOperation CheckForUpdates() {
			return new UpdatesChecker();
		}
		public IAsyncOperation TakeScreenshot() {
			return new ScreenshotTaker();
		}

		public bool UnpauseOperationHappened { get; set; }
		bool applicationPaused = false;
		/// <summary>
		/// Sets UnpauseOperationHappened only on a paused-to-resumed change; nothing here clears
		/// it, so readers reset it through the setter.
		/// </summary>
		private void OnApplicationPause(bool paused) {
			if (!paused && applicationPaused) {
				UnpauseOperationHappened = true;
			}
			applicationPaused = paused;
		}

		#region Time Adjustment
		public float TimeOffset { get; private set; }

		/// <summary>
		/// The offset is rounded to the nearest half hour and stored in hours. Example: local time
		/// 5 h 29 m 50 s ahead gives 329.83 min, /30 = 10.99, rounded 11, /2 = 5.5 hours. If
		/// parsing fails, UtcNow stands in, so the offset becomes the device's own UTC offset.
		/// </summary>
		private void AdjustServerTime(string serverTimeText) {
			DateTime ST;
			if (!DateTime.TryParseExact(serverTimeText, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out ST)) {
				UnityEngine.Debug.LogError(String.Format("Couldn't parse ServerTime: {0}, trying to depend on UtcNow", serverTimeText));
				ST = DateTime.UtcNow;
			}
			float offsetInMinutes = (float)(DateTime.Now - ST).TotalMinutes;	// The amount of minutes to get from Server time to Local Time
			// We need to devide in half intervals because there are Time Zones with this offset
			TimeOffset = Mathf.Round(offsetInMinutes / 30) / 2;

			UnityEngine.Debug.Log("TimeOffset: " + TimeOffset.ToString());
		}
		
		/// <summary>
		/// Rebuilding from Ticks drops the Kind before shifting. With TimeOffset 5.5, local 12:00
		/// becomes 06:30, and ServerToLocal takes it back.
		/// </summary>
		public DateTime LocalToServer(DateTime localTime) {
			return new DateTime(localTime.Ticks).AddHours(-TimeOffset);
		}
		public DateTime ServerToLocal(DateTime serverTime) {
			return new DateTime(serverTime.Ticks).AddHours(TimeOffset);
		}
		/// <summary>
		/// The 'Z' is a literal suffix; the value is the offset-shifted time, not a conversion
		/// through the DateTime's Kind.
		/// </summary>
		internal string LocalToString(DateTime localTime) {
			DateTime serverTime = LocalToServer(localTime);
			return serverTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
		}
		internal string ServerToString(DateTime serverTime) {
			return serverTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
		}
		#endregion
		#endregion

		#region Friendship
		public IAsyncOperation FindUserByEmail(string email) {
			return new UserProfileFetcher(null, email, true, false);
		}
		public IAsyncOperation FindUserByUsername(string username) {
			return new UserProfileFetcher(username, null, false, false);
		}
		#endregion

		#region Social
		public bool HasSocial { get; private set; }
		public TwitterAccount MyTwitterAccount { get; private set; }
		public InstagramAccount MyInstagramAccount { get; private set; }
		public FacebookAccount MyFacebookAccount { get; private set; }

		/// <summary>
		/// When the fetch succeeds, all three accounts are replaced and HasSocial is true if any is
		/// non-null. On failure the previous values stay and the error is logged.
		/// </summary>
		public IAsyncOperation RefreshMySocialAccounts() {
			var fetcher = new SocialAccountsFetcher();
			fetcher.OnDone += (o) => {
				if (fetcher.OperationState == OperationState.Success) {
					MyTwitterAccount = fetcher.FetchedTwitterAccount;
					MyInstagramAccount = fetcher.FetchedInstagramAccount;
					MyFacebookAccount = fetcher.FetchedFacebookAccount;
					HasSocial = MyFacebookAccount != null || MyInstagramAccount != null || MyTwitterAccount != null;
				} else {
					UnityEngine.Debug.LogError(fetcher.Exception.Message);
				}
			};
			return fetcher;
		}

		/// <summary>
		/// Returns null for an unlinked account or a service not listed.
		/// </summary>
		public ISocialAccount GetMySocialAccount(SocialService serviceType) {
			switch (serviceType) {
				case SocialService.Twitter:
					return MyTwitterAccount;
				case SocialService.Instagram:
					return MyInstagramAccount;
				case SocialService.Facebook:
					return MyFacebookAccount;
			}
			return null;
		}
		public ICancelableAsyncOperation GetSocialAccount(SocialService serviceType) {
			switch (serviceType) {
				case SocialService.Twitter:
					return new TwitterAccountFetcher();
				case SocialService.Instagram:
					return new InstagramAccountFetcher();
				case SocialService.Facebook:
					return new FacebookAccountFetcher();
			}
			throw new ArgumentException("Unrecognized Social Service!", "serviceType");
		}
		public IAsyncOperation SignUpSocialAccount(ISocialAccount account, SignUpInfo info) {
			return new SocialAccountLinker((SocialAccount)account, true, info, null);
		}
		/// <summary>
		/// Linking an existing user passes the stored password and no SignUpInfo;
		/// SignUpSocialAccount passes the info and no password.
		/// </summary>
		public IAsyncOperation LinkCurrentUserToSocialAccount(ISocialAccount account) {
			if (SessionStatus != SessionStatus.LoggedIn) {
				throw new InvalidOperationException("Can't link a Twitter account before logging in.");
			}
			return new SocialAccountLinker((SocialAccount)account, false, null, logInPassword);
		}
		public IAsyncOperation ShareOnSocial(string text, byte[] image = null) {
			return new SocialSharer(logInPassword, text, image);
		}
		#endregion

		#region Session Status

		/// <summary>
		/// Handles a server-pushed status, overwriting any cached or Unknown value for that
		/// username.
		/// </summary>
		private void SetStatusForUser(object orderData) {
			var userInfo = UserInfo.FromJsonObject(orderData);
			statusDictionary[userInfo.Username] = userInfo.InternalPlayerStatus;
			UnityEngine.Debug.Log(string.Format("Received Status for {0}: {1}", userInfo.Username, userInfo.InternalPlayerStatus));
		}

		/// <summary>
		/// Enums are written and read by their EnumDesc description. CaseInsensetiveString is a
		/// plain JSON string. A DateTime is shifted local-to-server on write and server-to-local on
		/// read, using the offset from AdjustServerTime.
		/// </summary>
		private class JsonSerializerStrategy : DataContractJsonSerializerStrategy {

			protected override object SerializeEnum(Enum value) {
				return EnumDesc.GetDescription(value);
			}

			protected override bool TrySerializeKnownTypes(object input, out object output) {
				if (input is CaseInsensetiveString) {
					output = (string)(CaseInsensetiveString)input;
					return true;
				}
				if (input is DateTime) {
					var dateTime = (DateTime)input;
					// A value exactly at midnight, such as a pure date, is written as yyyy-MM-dd
					// with no offset applied; any nonzero time part takes the shifted full
					// timestamp path.
					if (dateTime.Hour == 0 && dateTime.Minute == 0 && dateTime.Second == 0 && dateTime.Millisecond == 0) {
						output = dateTime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
					} else {
						output = Server.ServerSingleton.LocalToString(dateTime);
					}
					return true;
				}
				return base.TrySerializeKnownTypes(input, out output);
			}

			public override object DeserializeObject(object value, System.Type type) {
				if (type.BaseType == typeof(Enum)) {
					return EnumDesc.GetValue(type, value as string);
				}
				if (type == typeof(CaseInsensetiveString)) {
					return (CaseInsensetiveString)(value as string);
				}
				// Covers both DateTime and DateTime?; a JSON null returns null, and a non-string
				// or unparsable value throws.
				if (type == typeof(DateTime) || SimpleJsonLibrary.Reflection.ReflectionUtils.IsNullableType(type) && Nullable.GetUnderlyingType(type) == typeof(DateTime)) {
					var text = value as string;
					if (value == null) {
						return null;
					}
					DateTime parsed;
					if (text != null && DateTime.TryParseExact(text, Utils.ISO8601Formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsed)) {
						return Server.ServerSingleton.ServerToLocal(parsed);
					}
					throw new Exception("Invalid DateTime Value!");
				}
				return base.DeserializeObject(value, type);
			}
		}

		/// <summary>
		/// Static, so it outlives any one Server instance; LogOut clears it. Its keys are every
		/// username whose status was requested, and ResendSubscriptions uses them as the list to
		/// subscribe again.
		/// </summary>
		static IDictionary<CaseInsensetiveString, PlayerStatus> statusDictionary = new Dictionary<CaseInsensetiveString, PlayerStatus>();

		private static void ResendSubscriptions() {
			foreach (var username in statusDictionary.Keys) {
				SubscribeUserStatus(username);
			}
		}
		private static void SubscribeUserStatus(CaseInsensetiveString username) {
			var op = new SubscribeStatusOperation(username, isSubscribed: true);
			op.OnDone += delegate {
				statusDictionary[username] = op.CurrentStatus;
			};
			op.Start();
		}

		/// <summary>
		/// The first request for a name stores Unknown and starts a subscription, so callers see
		/// Unknown until the subscription completes or a status push arrives.
		/// </summary>
		internal static PlayerStatus GetUserStatus(CaseInsensetiveString username) {
			if (!statusDictionary.ContainsKey(username)) {
				statusDictionary[username] = PlayerStatus.Unknown;
				SubscribeUserStatus(username);
			}
			return statusDictionary[username];
		}

		private PlayerStatus myStatus = PlayerStatus.Offline;
		/// <summary>
		/// Only a real change sends SetStatusOperation, and the local value changes at once
		/// whatever the server answers. LogOut resets the field directly, so nothing is sent then.
		/// </summary>
		public PlayerStatus MyStatus {
			get { return myStatus; }
			set {
				if (myStatus != value) {
					myStatus = value;
					new SetStatusOperation(value).Start();
				}
			}
		}

		#endregion

		private List<Operation> operations = new List<Operation>();

		internal void AddOperation(Operation operation) {
			operations.Add(operation);
		}

		internal void RemoveOperation(Operation operation) {
			operations.Remove(operation);
		}

		/// <summary>
		/// Iterates a copy so cancels that call RemoveOperation don't change the list mid-loop;
		/// exceptions from Cancel are ignored and the list is emptied afterwards.
		/// </summary>
		private void CancelAllOperations() {
			foreach (var op in operations.ToArray()) {
				try {
					op.Cancel();
				} catch (Exception) {}
			}
			operations.Clear();
		}
	}
	
}

public static class UserInfoExtensions {
	/// <summary>
	/// Goes through GetUserStatus, so the first call for a user also subscribes to that user's
	/// status.
	/// </summary>
	public static BackendService.PlayerStatus GetStatus(this BackendService.UserInfo userInfo) {
		return BackendService.Implementation.Server.GetUserStatus(userInfo.Username);
	}
}
