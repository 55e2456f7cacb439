using UnityEngine;

/// <summary>
/// The tutorial's power-up pouch: offline and without the player's inventory, it holds one grenade
/// (Equip) that the secondary key throws forward.
/// </summary>
public class GrenadePouchOffline : PowerupsPouch
{
    /// <summary>The grenade's prefab name under Prefabs/Powerups.</summary>
    public string GrenadeName = "Grenade";

    public Powerup Grenade { get; private set; }

    // Takes the place of PowerupsPouch.Start, which reads the inventory and loads the equipped weapon.
    private void Start()
    {
    }

    public void Equip()
    {
        Grenade = Instantiate(Resources.Load("Prefabs/Powerups/" + GrenadeName, typeof(Powerup))) as Powerup;
        Grenade.name = GrenadeName;
        Grenade.Mount(gameObject);
        GetComponent<BattlePlayerController>().PowerupName = GrenadeName;
    }

    public override void Use(string itemName, float speed, float timeToThrow, bool leftHanded)
    {
        Grenade.Executer = transform;
        Grenade.Use(speed, timeToThrow, leftHanded);
    }
}
