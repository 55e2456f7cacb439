// Stand-in for Photon PUN's PhotonPlayer, RoomInfo and ExitGames' Hashtable (Photon PUN is not available
// here), with the members the game calls. There is one PhotonPlayer per actor of the room (kept while the
// actor stays), and the local one is PhotonNetwork.player for the whole run, so == and dictionary keys work.
using Newtonsoft.Json.Linq;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's property table: a plain Hashtable.</summary>
	public class Hashtable : System.Collections.Hashtable
	{
	}
}

public class PhotonPlayer
{
	public readonly bool isLocal;

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		ID = actorID;
		this.name = name;
		customProperties = new ExitGames.Client.Photon.Hashtable();
	}

	/// <summary>The actor number in the room (-1 outside a room).</summary>
	public int ID { get; internal set; }
	public string name { get; internal set; }
	public ExitGames.Client.Photon.Hashtable customProperties { get; private set; }

	/// <summary>Merges the string keys into this player's properties and passes them on to the room
	/// (another player's properties may be set too; everybody else in the room gets them).</summary>
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
	{
		if (propertiesToSet == null)
			return;
		foreach (System.Collections.DictionaryEntry entry in propertiesToSet)
			if (entry.Key is string)
				customProperties[entry.Key] = entry.Value;
		if (ID > 0)
			PhotonNetwork.SendProperties(this, PhotonWire.EncodeProperties(propertiesToSet));
	}

	public override string ToString()
	{
		return string.IsNullOrEmpty(name) ? "#" + ID : "'" + name + "' (#" + ID + ")";
	}
}

/// <summary>A room as the lobby lists it: name, players, size and the properties listed in the lobby.</summary>
public class RoomInfo
{
	internal RoomInfo(JObject room)
	{
		name = (string)room["name"];
		playerCount = (int)room["count"];
		maxPlayers = (int)room["max"];
		customProperties = new ExitGames.Client.Photon.Hashtable();
		PhotonWire.MergeProperties(customProperties, (JObject)room["props"]);
	}

	public string name { get; private set; }
	public int playerCount { get; private set; }
	/// <summary>0 means no limit.</summary>
	public int maxPlayers { get; private set; }
	public ExitGames.Client.Photon.Hashtable customProperties { get; private set; }
}
