// Stand-in for Unibill (the billing plug-in; not available here): Unibiller with the events and calls
// the game makes. The products and the currencies they credit come from the game's Unibill inventory,
// Resources/unibillInventory.json. No store takes payment here: a purchase ends cancelled. Only a test
// may switch it to paid (Unibiller.PaidInTests); a paid purchase is counted, credits the currencies the
// product maps to and completes. Purchase counts and balances are kept in PlayerPrefs, as Unibill does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public enum UnibillState { SUCCESS, CRITICAL_ERROR }

public class PurchasableItem
{
	public string Id { get; internal set; }
	public string name { get; internal set; }
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<bool> onTransactionsRestored;

	/// <summary>For tests only: purchases are paid instead of cancelled.</summary>
	public static bool PaidInTests;

	static List<PurchasableItem> items;
	/// <summary>Currency id → (product id → amount credited per purchase).</summary>
	static Dictionary<string, Dictionary<string, int>> currencies;

	/// <summary>Reads the inventory and reports ready, or a critical error when it is missing.</summary>
	public static void Initialise()
	{
		string file = Path.Combine(Prefabs.Root, "unibillInventory.json");
		if (!File.Exists(file))
		{
			if (onBillerReady != null) onBillerReady(UnibillState.CRITICAL_ERROR);
			return;
		}
		var json = JObject.Parse(File.ReadAllText(file));
		items = json["purchasableItems"].Select(i => new PurchasableItem { Id = (string)i["id"], name = (string)i["name"] }).ToList();
		currencies = ((JObject)json["currencies"]).Properties().ToDictionary(c => c.Name, c => c.Value.ToObject<Dictionary<string, int>>());
		if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
	}

	/// <summary>Null for an id the inventory does not list (or before Initialise).</summary>
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		return items == null ? null : items.FirstOrDefault(i => i.Id == id);
	}

	public static void initiatePurchase(PurchasableItem item)
	{
		if (!PaidInTests)
		{
			if (onPurchaseCancelled != null) onPurchaseCancelled(item);
			return;
		}
		PlayerPrefs.SetInt("unibill.count." + item.Id, GetPurchaseCount(item.Id) + 1);
		foreach (var currency in currencies.Where(c => c.Value.ContainsKey(item.Id)))
			CreditBalance(currency.Key, currency.Value[item.Id]);
		if (onPurchaseComplete != null) onPurchaseComplete(item);
	}

	public static int GetPurchaseCount(string id)
	{
		return PlayerPrefs.GetInt("unibill.count." + id);
	}

	public static decimal GetCurrencyBalance(string currencyId)
	{
		return PlayerPrefs.GetInt("unibill.balance." + currencyId);
	}

	public static void CreditBalance(string currencyId, decimal amount)
	{
		PlayerPrefs.SetInt("unibill.balance." + currencyId, (int)(GetCurrencyBalance(currencyId) + amount));
	}

	/// <summary>False (and nothing taken) when the balance is short.</summary>
	public static bool DebitBalance(string currencyId, decimal amount)
	{
		if (GetCurrencyBalance(currencyId) < amount)
			return false;
		CreditBalance(currencyId, -amount);
		return true;
	}
}
