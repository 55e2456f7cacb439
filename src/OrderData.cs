/// <summary>
/// The data of a status subscription order (usr/sbSt): whose status, and whether to follow it.
/// </summary>
public class StatusSubscriptionData<TUser, TSubscribe>
{
	public StatusSubscriptionData(TUser un, TSubscribe sub)
	{
		this.un = un;
		this.sub = sub;
	}

	public TUser un { get; private set; }
	public TSubscribe sub { get; private set; }
}

/// <summary>
/// The data of a notifications page order (not/gtN): skip, take, and only the unseen ones.
/// </summary>
public class NotificationsPageData<TOffset, TCount, TUnseen>
{
	public NotificationsPageData(TOffset off, TCount cnt, TUnseen uns)
	{
		this.off = off;
		this.cnt = cnt;
		this.uns = uns;
	}

	public TOffset off { get; private set; }
	public TCount cnt { get; private set; }
	public TUnseen uns { get; private set; }
}

/// <summary>
/// The data of a newer-notifications order (not/gtN): those after the given id, only unseen ones.
/// </summary>
public class NewerNotificationsData<TNewerThan, TUnseen>
{
	public NewerNotificationsData(TNewerThan nt, TUnseen uns)
	{
		this.nt = nt;
		this.uns = uns;
	}

	public TNewerThan nt { get; private set; }
	public TUnseen uns { get; private set; }
}
