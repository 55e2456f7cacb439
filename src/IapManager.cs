/*
 * Singleton that wraps the Unibiller in-app purchase library. It subscribes to the biller events
 * and starts initialisation when constructed, and it sets IsAllowed only after the biller reports
 * success. Completed purchases are passed on through OnPurchased, while cancellations, restores
 * and failed purchase calls show a toast and raise OnNoPurchases. RedCoinCount reads the red-coin
 * currency balance and changes it by crediting or debiting the difference. IapItems lists the
 * product IDs with their coin amounts and prices.
 */
using System;


using UnityEngine;

internal sealed class IapManager : UnitySingleton<IapManager>
{
    private const string BillingNotAllowedMsg = "IAP billing not allowed";
    private const string TransactionRestoredMsg = "Transactions restored";
    private const string PurchaseCancelledMsg = "Purchase cancelled";

    private const string CurrencyID = "com.alvedor.desertstorm.redcoin";
    
    public static class IapItems
    {
        public const string Item2RedCoinsPack = "com.alvedor.desertstorm.2redcoinspack";
        public const string Item9RedCoinsPack = "com.alvedor.desertstorm.9redcoinspack";
        public const string Item18RedCoinsPack = "com.alvedor.desertstorm.18redcoinspack";
        public const string Item52RedCoinsPack = "com.alvedor.desertstorm.52redcoinspack";
        public const string Item150RedCoinsPack = "com.alvedor.desertstorm.150redcoinspack";
        public const string Item235RedCoinsPack = "com.alvedor.desertstorm.235redcoinspack";
        public const string ItemNoAds = "com.alvedor.desertstorm.noads";

        public class IapItemInfo
        {
            public readonly string TokenName;
            public readonly int CostInVirtualCurrency;
            public readonly float CostInRealCurrency;

            public IapItemInfo(string tokenName, int costVirtual, float costReal)
            {
                TokenName = tokenName;
                CostInVirtualCurrency = costVirtual;
                CostInRealCurrency = costReal;
            }
        }


        /// <summary>
        /// Kept in the same order as NameList; the second argument matches the coin count in each
        /// pack's name and is 0 for the no-ads item.
        /// </summary>
        public static readonly IapItemInfo[] FullList = new IapItemInfo[]
        {
            new IapItemInfo(ItemNoAds, 0, 1.99f),
            new IapItemInfo(Item2RedCoinsPack, 2, 0.99f),
            new IapItemInfo(Item9RedCoinsPack, 9, 3.99f),
            new IapItemInfo(Item18RedCoinsPack, 18, 7.99f),
            new IapItemInfo(Item52RedCoinsPack, 52, 23.99f),
            new IapItemInfo(Item150RedCoinsPack, 150, 69.99f),
            new IapItemInfo(Item235RedCoinsPack, 235, 109.99f),
        };

        public static readonly string[] NameList = new string[]
        {
            ItemNoAds,
            Item2RedCoinsPack,
            Item9RedCoinsPack,
            Item18RedCoinsPack,
            Item52RedCoinsPack,
            Item150RedCoinsPack,
            Item235RedCoinsPack,
        };


        /// <summary>
        /// These are indexes into FullList and NameList: 0 is the no-ads item and 1 to 6 are the
        /// coin packs, so reordering those arrays means updating these too.
        /// </summary>
        public static readonly int[] NonConsumables = new int[]
        {
            0,
        };
        public static readonly int[] Consumables = new int[]
        {
            1,2,3,4,5,6,
        };
    }


    /// <summary>
    /// Any result other than SUCCESS shows the billing error toast and leaves IsAllowed false.
    /// </summary>
    void OnBillerReady(UnibillState result)
    {
        switch (result)
        {
            case UnibillState.SUCCESS:
                IsAllowed = true;
                break;
            default:
                ShowErrorInBilling();
                break;
        }
    }

    public event Action<PurchasableItem> OnPurchased;
    public event Action OnNoPurchases;
    /// <summary>
    /// Null-checked so that raising with no subscribers does nothing.
    /// </summary>
    private void RaiseNoPurchases()
    {
        if (OnNoPurchases!= null)
            OnNoPurchases();
    }


    void OnPurchaseCompleted(PurchasableItem purchase)
    {
        if (OnPurchased!= null)
            OnPurchased(purchase);
    }

    /// <summary>
    /// Listeners hear through OnNoPurchases that no purchase resulted.
    /// </summary>
    void OnPurchaseCancelled(PurchasableItem purchase)
    {
        UnitySingleton<ToastManager>.Instance.ShowToast(GetLocalizedMessage(PurchaseCancelledMsg));
        RaiseNoPurchases();
    }

    /// <summary>
    /// The bool argument is ignored, and a restore is reported to listeners the same way as a
    /// cancellation.
    /// </summary>
    void OnTransactionRestored(bool obj)
    {
        UnitySingleton<ToastManager>.Instance.ShowToast(GetLocalizedMessage(TransactionRestoredMsg));
        RaiseNoPurchases();
    }
    
    /// <summary>
    /// Returns the token unchanged; no localization lookup happens.
    /// </summary>
    private string GetLocalizedMessage(string msgToken)
    {
        return msgToken;
    }
    
    protected override void OnConstruct()
    {

		// IsAllowed stays false until OnBillerReady receives SUCCESS.
		IsAllowed = false;
        // Keeps the manager and its subscriptions alive across scene loads.
        DontDestroyOnLoad(gameObject);
        // Subscribe for biller events
        Unibiller.onBillerReady += OnBillerReady;
        Unibiller.onPurchaseComplete += OnPurchaseCompleted;
        Unibiller.onPurchaseCancelled += OnPurchaseCancelled;
        Unibiller.onTransactionsRestored += OnTransactionRestored;

        // The handlers are subscribed before this call so that callbacks raised during or after
        // initialisation reach them.
        Unibiller.Initialise();
    }

    protected override void OnDestruct()
    {
        Unibiller.onBillerReady -= OnBillerReady;
    }
    
    public bool IsAllowed { get; private set; }

    public int RedCoinCount
    {
        get
        {
            // The balance is cast to int.
            return (int)Unibiller.GetCurrencyBalance(CurrencyID);
        }
        set
        {
            // Negative targets are clamped to 0 after a warning.
            if (value < 0)
            {
                Debug.LogWarning("Try to set negative amount of currency");
                value = 0;
            }
            // For example, with a balance of 10, setting 7 gives a difference of -3 and debits 3,
            // and setting 15 credits 5.
            int difference = value - RedCoinCount;
            if (difference == 0)
                return;
            if (difference > 0)
                Unibiller.CreditBalance(CurrencyID, difference);
            else
                Unibiller.DebitBalance(CurrencyID, -difference);
        }
    }

    public void ShowErrorInBilling()
    {
        UnitySingleton<ToastManager>.Instance.ShowToast(GetLocalizedMessage(BillingNotAllowedMsg));
    }
    
    /// <summary>
    /// An unknown item ID only logs a warning and raises nothing.
    /// </summary>
    public void PurchaseItem(string itemID)
    {
        var item = Unibiller.GetPurchasableItemById(itemID);
        if (item != null)
        {
            try
            {
                Unibiller.initiatePurchase(item);
            }
            catch
            {
                // Any exception from starting the purchase is swallowed and reported as no
                // purchase.
                RaiseNoPurchases();
            }
        }
        else
        {
            Debug.LogWarning("Cant find purchasable item " + itemID);
        }
    }

    public string GetItemName(string itemID)
    {
        return Unibiller.GetPurchasableItemById(itemID).name;
    }

    public int GetItemCount(string itemID)
    {
        return Unibiller.GetPurchaseCount(itemID);
    }
}
