/*
 * Defines the shareable milestones that ShareSocialEvents2 in SaloonManager posts to social
 * networks. Each subclass reports one SocialEventType and builds its text with string.Format. The
 * current username goes in {0} and, where the text has {1}, a total read from InfoHolder's player
 * info. Because messages are built when GetMessage is called, they show values at share time
 * rather than when the event was recorded. The weapon, customization and win subclasses keep the
 * item or enemy name they were created with.
 */
namespace SocialEvents
{
	/// <summary>
	/// Base for every shareable event; subclasses supply the message text and the event type.
	/// </summary>
	public abstract class SocialEvent
	{
		public abstract string GetMessage();
		public abstract SocialEventType Event { get; }
	}
	
	public class StartPlaying : SocialEvent
	{
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.StartPlaying;
			}
		}

		public override string GetMessage()
		{
			return string.Format("{0} has just started playing Desert Storm, join the fight with him/her!", ServerHelper.Server.CurrentUserInfo.Username);
		}
	}
	
	public class LevelUp : SocialEvent
	{
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.LevelUp;
			}
		}
		
		public override string GetMessage()
		{
			return string.Format("{0} has just reached a higher Level, challenge him/her for more points!", ServerHelper.Server.CurrentUserInfo.Username, InfoHolder.GetPlayerInfo().level);
		}
	}
	
	public class BuyNewWeapon : SocialEvent
	{
		private ItemInfo newWeapon;
		/// <summary>
		/// The item is stored for the message call, and GetMessage reads its display name, so it
		/// must not be null.
		/// </summary>
		public BuyNewWeapon(ItemInfo newWeapon)
		{
			this.newWeapon = newWeapon;
		}
		
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.BuyNewWeapon;
			}
		}
		
		public override string GetMessage()
		{
			return string.Format("{0} has just bought a new weapon, be careful when challenge him/her!", ServerHelper.Server.CurrentUserInfo.Username, newWeapon.StoreItem.displayNameGUI);
		}
	}
	
	public class BuyNewCustomization : SocialEvent
	{
		private ItemInfo newCustomization;
		public BuyNewCustomization(ItemInfo newCustomization)
		{
			this.newCustomization = newCustomization;
		}
		
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.BuyNewCustomization;
			}
		}
		
		public override string GetMessage()
		{
			return string.Format("{0} has just bought a new customization, go to store and get yours now!", ServerHelper.Server.CurrentUserInfo.Username, newCustomization.StoreItem.displayNameGUI);
		}
	}
	
	public class RewardedHotItem : SocialEvent
	{
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.RewardedHotItem;
			}
		}
		
		/// <summary>
		/// Reads the inventory's current hot item, so the player must still hold one when the
		/// message is built.
		/// </summary>
		public override string GetMessage()
		{
			return string.Format("{0} has earned a hot Item, Challenge him/her and get one for you!", ServerHelper.Server.CurrentUserInfo.Username, InfoHolder.GetPlayerInfo().inventory.hotItem.StoreItem.displayNameGUI);
		}
	}
	
	public class TenWins : SocialEvent
	{
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.TenWins;
			}
		}
		
		public override string GetMessage()
		{
			// {1} is filled from the player's wins total at call time.
			return string.Format("Wow {0} finished his first {1} Battles, Who can defeat him?  Anyone!!!", ServerHelper.Server.CurrentUserInfo.Username, InfoHolder.GetPlayerInfo().wins);
		}
	}
	
	public class FiveHeadshots : SocialEvent
	{
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.FiveHeadshots;
			}
		}
		
		public override string GetMessage()
		{
			return string.Format("Amazing .. {0} has just achieved {1} Headshots, watch your head people..!", ServerHelper.Server.CurrentUserInfo.Username, InfoHolder.GetPlayerInfo().headshots);
		}
	}
	
	public class WinStreak : SocialEvent
	{
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.WinStreak;
			}
		}
		
		public override string GetMessage()
		{
			// {1} is the current winning streak from the player info.
			return string.Format("Awesome.. {0} wins {1} battle in a row watch out he/she is on fire!", ServerHelper.Server.CurrentUserInfo.Username, InfoHolder.GetPlayerInfo().winningStreak);
		}
	}
	
	public class ThousandYellowCoins : SocialEvent
	{
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.ThousandYellowCoins;
			}
		}
		
		public override string GetMessage()
		{
			// Coin totals are read from the player info on each call.
			return string.Format("{0} has just collected a small fortune of {1} yellow coins!", ServerHelper.Server.CurrentUserInfo.Username, InfoHolder.GetPlayerInfo().totalYellowCoins);
		}
	}
	
	public class HundredRedCoins : SocialEvent
	{
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.HundredRedCoins;
			}
		}
		
		public override string GetMessage()
		{
			return string.Format("{0} has just collected his first {1} red coins, join and get more!", ServerHelper.Server.CurrentUserInfo.Username, InfoHolder.GetPlayerInfo().totalRedCoins);
		}
	}
	
	public class PerfectWin : SocialEvent
	{
		private string enemyName;
		/// <summary>
		/// Stores the enemy name given at creation.
		/// </summary>
		public PerfectWin(string enemyName)
		{
			this.enemyName = enemyName;
		}
		
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.PerfectWin;
			}
		}
		
		public override string GetMessage()
		{
			return string.Format("Wow {0} finished the Challenge without a single drop of blood!", ServerHelper.Server.CurrentUserInfo.Username, enemyName);
		}
	}
	
	public class HardWin : SocialEvent
	{
		private string enemyName;
		public HardWin(string enemyName)
		{
			this.enemyName = enemyName;
		}
		
		public override SocialEventType Event
		{
			get
			{
				return SocialEventType.HardWin;
			}
		}
		
		public override string GetMessage()
		{
			return string.Format("Amazing... {0} Ends the Challenge with a perfect win!", ServerHelper.Server.CurrentUserInfo.Username, enemyName);
		}
	}
}
