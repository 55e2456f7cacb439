/*
 * Gathers the client's backend settings: protocol version, logging switches, retry and timeout
 * values, service endpoints and the short status codes the server sends back. The five properties
 * resolve each backend service through SingletonBehaviour<...>.Singleton on every access.
 * Operations such as RewardDeleter compare response data against these result codes, for example
 * ResultOK.
 */
using System;
using SystematicDiligence;
using BackendService;
using BackendService.Friendship;
using BackendService.Friendship.Implementation;
using BackendService.Notification;
using BackendService.Notification.Implementation;
using BackendService.Chat;
using BackendService.Chat.Implementation;
using BackendService.Rewards;
using BackendService.Rewards.Implementation;
using BackendService.Implementation;

public static class ServerHelper
{
    public const int Version = 3;

    public const bool EnableDebugging = true;
    public const LogLevel WebSocketLogLevel = LogLevel.Warn;

    public const string SuccessHeader = "Success\n";

    /// <summary>
    /// Gives 1.5 for every login attempt, whatever the attempt number.
    /// </summary>
    public static readonly Func<int, float> LogInTryWait = i => 1.5f;
    /// <summary>
    /// Grows linearly with the attempt number: 0 gives 1, 1 gives 3 and 4 gives 9.
    /// </summary>
    public static readonly Func<int, float> ReconnectWait = i => i * 2.0f + 1;

    public const string BaseUrl = "https://www.gameserver.example/";
    public const string RequestPasswordResetUrl = BaseUrl + "Users/RequestPasswordReset.php";
    public const string ResendVerificationEmailUrl = BaseUrl + "Users/ResendVerification.php";

    public const string SignUpUrl = BaseUrl + "Users/CreateNewUser.php";

    public const string CheckForUpdatesUrl = BaseUrl + "CheckForUpdates.php";

    /// <summary>
    /// Number of notifications requested at start-up.
    /// </summary>
    public const int StartUpNotificationsCount = 3;

    public const string WebSocketUrl = "wss://www.gameserver.example:3000/";

    public const int LogInTries = 3;
    /// <summary>
    /// 5 * 1000 = 5000 milliseconds.
    /// </summary>
    public const int PingTimeoutMilliSeconds = 5 * 1000;
    public const int MaxReconnects = 5;
    /// <summary>
    /// Declared as a double, unlike the int ping timeout.
    /// </summary>
    public const double OrderTimeoutMilliSeconds = 3 * 1000;
    
    /// <summary>
    /// Response data values; "OK" marks success and the others mark specific failures.
    /// </summary>
    public const string ResultOK = "OK";
    public const string ResultNotFound = "NF";
    public const string ErrorInvalidData = "Dat!";
    public const string ErrorInvalidAuth = "Aut!";
    public const string ErrorInvalidOrder = "Ord!";
    public const string ErrorSocketTimeout = "TO!";
    public const string ErrorAccountLocked = "Lk!";
    public const string ErrorAlreadyLoggedIn = "Con!";
    public const string ErrorKickedByOtherSocket = "Kic!";

    /// <summary>
    /// Each of these accessors returns the interface type, so callers depend on the API and not on
    /// the implementation class.
    /// </summary>
    public static BackendService.ServerAPI Server
    {
        get
        {
            return SingletonBehaviour<BackendService.Implementation.Server, ServerAPI>.Singleton;
        }
    }

    public static FriendshipServerAPI FriendshipServer
    {
        get
        {
            return SingletonBehaviour<FriendshipServer, FriendshipServerAPI>.Singleton;
        }
    }

    public static ChatServerAPI ChatServer
    {
        get
        {
            return SingletonBehaviour<ChatServer, ChatServerAPI>.Singleton;
        }
    }

    public static NotificationServerAPI NotificationServer
    {
        get
        {
            return SingletonBehaviour<NotificationServer, NotificationServerAPI>.Singleton;
        }
    }

    public static RewardServerAPI RewardServer
    {
        get
        {
            return SingletonBehaviour<RewardServer, RewardServerAPI>.Singleton;
        }
    }
}
