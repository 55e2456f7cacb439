/*
 * Builds and tracks one room member's saloon body. The local player spawns at once from a copy of
 * its info, while a remote player is fetched from the server by name and spawns when the fetch
 * returns. PlayerSpawned turns true only after the body, weapon and any power-up are in place, and
 * SaloonManager waits on it before acting on the body. Busy state travels as a Photon custom
 * property.
 */
using UnityEngine;
using System.Collections;

public class SaloonPlayer
{
	public bool PlayerSpawned { get; private set; }

	GameObject instancedBody;

	PhotonPlayer photonPlayer;
	PlayerInfo playerInfo;

	public SaloonPlayer(PhotonPlayer player)
	{
		this.PlayerSpawned = false;
		photonPlayer = player;

		if(player.isLocal)
		{
			playerInfo = InfoHolder.GetPlayerInfoAsCopy();
			InstantiateSaloonPlayer(playerInfo);
		}
		else
		{
			// If the fetch returns null, no body is built and PlayerSpawned stays false.
			ServerUtils.FetchPlayerInfoFromServer(player.name, OnDone);
		}
	}

	void OnDone(PlayerInfo fetchedInfo)
	{
		if(fetchedInfo != null)
		{
			playerInfo = fetchedInfo;
			InstantiateSaloonPlayer(playerInfo);
		}
	}

	void InstantiateSaloonPlayer(PlayerInfo info)
	{
		instancedBody = CharacterInstantiator.InstantiateCharacter(info, CharacterGenerator.BodyType.Saloon);
		CharacterInstantiator.Refresh(info, ref instancedBody);
		instancedBody.name = photonPlayer.name;

		// Load the character animations
		SaloonPlayerController playerController = instancedBody.GetComponent<SaloonPlayerController>();
		playerController.AssignAnimation(playerInfo.Gender);
		// The label shows the name and level on two lines; for example, a level 7 player shows the
		// name above Lvl.7.
		playerController.SetPlayerNameLabel(playerInfo.userName + "\nLvl." + playerInfo.level);

		// Spawn the weapon
		Weapon weapon = playerController.SpawnWeapon(info.inventory.GetEquippedItem(StoreItemType.Weapon));
		StoreItemMesh.Mount(weapon.gameObject, instancedBody, true);
		playerController.SetWeaponInHand(weapon);

		// A hot item is shown in preference to a regular power-up, and at most one is mounted.
		GameObject powerup = InstantiatePowerupItem(info.inventory.GetEquippedItem(StoreItemType.HotItem));
		if(powerup == null)
		{
			powerup = InstantiatePowerupItem(info.inventory.GetEquippedItem(StoreItemType.PowerUp));
		}
		if(powerup != null)
		{
			StoreItemMesh.Mount(powerup, instancedBody, true);
		}

		this.PlayerSpawned = true;
	}

	/// <summary>
	/// Returns null when there is no item, when the item is displayed as a 2D sprite, or when the
	/// prefab is missing under Prefabs/Powerups, which also logs a warning.
	/// </summary>
	GameObject InstantiatePowerupItem(ItemInfo powerupInfo)
	{
		GameObject storeItem = null;

		if(powerupInfo != null && powerupInfo.StoreItem.displayMode != DisplayMode.Sprite2D)
		{
			switch(powerupInfo.StoreItem.displayMode)
			{
				case DisplayMode.Sprite2D:
					return null;
			}

			string prefab = powerupInfo.StoreItem.PrefabName;
			GameObject prefabObject = Resources.Load("Prefabs/Powerups/" + prefab) as GameObject;

			if(prefabObject != null)
			{
				storeItem = UnityEngine.Object.Instantiate(prefabObject) as GameObject;
				storeItem.name = prefab;
			}
			else
			{
				Debug.LogWarning("CANT FIND RESOURCE: " + "Prefabs/Powerups/" + prefab);
			}
		}

		return storeItem;
	}

	/// <summary>
	/// Entries are compared by Photon player name, not by object identity.
	/// </summary>
	public bool CheckUserName(PhotonPlayer player)
	{
		if(photonPlayer.name.CompareTo(player.name) == 0)
			return true;

		return false;
	}

	public bool CheckUserName(string name)
	{
		if(photonPlayer.name.CompareTo(name) == 0)
			return true;
		
		return false;
	}

	public void SetPlayerInfo(PlayerInfo info)
	{
		playerInfo = info.Clone();
	}

	public PlayerInfo GetPlayerInfo()
	{
		return playerInfo;
	}

	public bool IsBusy()
	{
		return (bool)photonPlayer.customProperties["isBusy"];
	}

	/// <summary>
	/// Sends only the isBusy key, which IsBusy reads back from the player's properties.
	/// </summary>
	public void SetBusy(bool state)
	{
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
		properties.Add("isBusy", state);
		photonPlayer.SetCustomProperties(properties);
	}

	public string GetPlayerName()
	{
		return playerInfo.userName;
	}
	
	public PhotonPlayer GetPhotonPlayer()
	{
		return photonPlayer;
	}
	
	public GameObject GetGameObject()
	{
		return instancedBody;
	}

	public Transform GetTransform()
	{
		if(instancedBody != null)
		{
			return instancedBody.transform;
		}

		return null;
	}
}
