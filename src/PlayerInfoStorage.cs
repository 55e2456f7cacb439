using BackendService;
using System;
using System.Linq;
using SimpleJsonLibrary;
using UnityEngine;

public static class PlayerInfoStorage
{
    public static string ToJsonString(this PlayerInfo playerInfo)
    {
        var json = new JsonObject();
        json["un"] = playerInfo.userName;
        json["lv"] = playerInfo.level;
        json["xp"] = playerInfo.experience;
        json["sp"] = playerInfo.moveSpeed;
        json["W"] = playerInfo.wins;
        json["L"] = playerInfo.losses;
        json["WS"] = playerInfo.winningStreak;
        json["LWS"] = playerInfo.longestWinningStreak;
        json["hd"] = playerInfo.headshots;
        json["AY"] = playerInfo.totalYellowCoins;
        json["AR"] = playerInfo.totalRedCoins;
        json["sex"] = playerInfo.Gender.ToId();
        json["I"] = playerInfo.inventory.ToJsonObject();

        return SimpleJson.SerializeObject(json);
    }
    public static void LoadFromJsonString(this PlayerInfo playerInfo, string jsonString, GameObject instancedBody)
    {
        var properties = (JsonObject)SimpleJson.DeserializeObject(jsonString);
        playerInfo.userName = properties["un"] as string;
        playerInfo.level = Convert.ToInt32(properties["lv"]);
        playerInfo.experience = Convert.ToInt32(properties["xp"]);
        playerInfo.moveSpeed = Convert.ToSingle(properties["sp"]);
        playerInfo.wins = Convert.ToInt32(properties["W"]);
        playerInfo.losses = Convert.ToInt32(properties["L"]);
        playerInfo.winningStreak = Convert.ToInt32(properties["WS"]);
        playerInfo.longestWinningStreak = Convert.ToInt32(properties["LWS"]);
        playerInfo.headshots = Convert.ToInt32(properties["hd"]);
        playerInfo.totalYellowCoins = Convert.ToInt32(properties["AY"]);
        playerInfo.totalRedCoins = Convert.ToInt32(properties["AR"]);
        // FromId is called on the current Gender value to map the stored numeric ID back to a
        // gender.
        playerInfo.Gender = playerInfo.Gender.FromId(Convert.ToInt32(properties["sex"]));
        // Free is called before loading because the item loader below appends to Items and does
        // not clear it itself.
        playerInfo.inventory.Free();
        
        playerInfo.inventory.LoadFromJsonObject(properties["I"], instancedBody);
    }

    private static JsonObject ToJsonObject(this Inventory inventory)
    {
        var json = new JsonObject();
        json["Y"] = inventory.yellowCoins;
        json["R"] = inventory.redCoins;
        var itemsJsonArray = new JsonArray();
        foreach(var item in inventory.Items)
        {
            itemsJsonArray.Add(item.ToJsonObject());
        }
        json["I"] = itemsJsonArray;
        // hI is written only when a hot item exists, and on load its absence leaves hotItem null.
        if(inventory.hotItem != null)
        {
            json["hI"] = inventory.hotItem.ToJsonObject();
        }

        return json;
    }
    private static void LoadFromJsonObject(this Inventory inventory, object jsonObject, GameObject instancedBody)
    {
        var json = (JsonObject)jsonObject;
        inventory.yellowCoins = Convert.ToInt32(json["Y"]);
        inventory.redCoins = Convert.ToInt32(json["R"]);
        // Reset up front so that JSON without hI does not keep the previous hot item.
        inventory.hotItem = null;
        // OfType skips array entries that are not JSON objects; each loaded item is given the
        // inventory's PlayerInfo.
        foreach(var itemJsonObject in ((JsonArray)json["I"]).OfType<JsonObject>())
        {
            var itemInfo = new ItemInfo();
            itemInfo.LoadFromJsonObject(itemJsonObject, instancedBody);
            itemInfo.PlayerInfo = inventory.PlayerInfo;
            inventory.Items.Add(itemInfo);
        }
        if (json.ContainsKey("hI"))
        {
            var itemInfo = new ItemInfo();
            itemInfo.LoadFromJsonObject((JsonObject)json["hI"], instancedBody);
            itemInfo.PlayerInfo = inventory.PlayerInfo;
            inventory.hotItem = itemInfo;
        }
    }

    /// <summary>
    /// Fields at their defaults are left out to keep the JSON short: amount 1, equipped and
    /// visible. For example, an equipped, visible single item with store ID 42 is written as just
    /// its id, while a hidden stack of 5 adds n 5 and v false.
    /// </summary>
    private static JsonObject ToJsonObject(this ItemInfo itemInfo)
    {
        var json = new JsonObject();
        if(itemInfo.amount != 1)
        {
            json["n"] = itemInfo.amount;
        }

        if(itemInfo.IsEquipped != true)
        {
            json["q"] = itemInfo.IsEquipped;
        }

        if(itemInfo.Visible != true)
        {
            json["v"] = itemInfo.Visible;
        }

        json["id"] = itemInfo.StoreItemID;
        return json;
    }
    /// <summary>
    /// Mirrors the omission rules, so a missing n means amount 1, a missing q means equipped and a
    /// missing v means visible; SetEquipped and SetVisible receive instancedBody so the state is
    /// applied to that body.
    /// </summary>
    private static void LoadFromJsonObject(this ItemInfo itemInfo, JsonObject json, GameObject instancedBody)
    {
        if (json.ContainsKey("n"))
        {
            itemInfo.amount = Convert.ToInt32(json["n"]);
        }
        else
        {
            itemInfo.amount = 1;
        }
        itemInfo.StoreItemID = Convert.ToInt32(json["id"]);
        if(json.ContainsKey("q"))
        {
            itemInfo.SetEquipped(Convert.ToBoolean(json["q"]), instancedBody);
        }
        else
        {
            itemInfo.SetEquipped(true, instancedBody);
        }
        if (json.ContainsKey("v"))
        {
            itemInfo.SetVisible(Convert.ToBoolean(json["v"]), instancedBody);
        }
        else
        {
            itemInfo.SetVisible(true, instancedBody);
        }
    }
}
