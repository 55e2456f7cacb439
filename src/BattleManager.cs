/*
 * Runs one networked duel on each client. After a one-frame wait, it spawns the local fighter at a
 * spawn point chosen by challenger role and asks the opponent to spawn a mirror with the same view
 * ID. Once both fighters exist, the non-challenger tells the challenger, which starts the
 * pre-battle counter on both sides; when the counter ends, movement and keyboard control are
 * switched on. Flee, death and enemy disconnect all end through OnRpcLoadSaloon, which applies
 * rewards and stats to a copy of the player info, uploads it, then loads the saloon scene.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

internal sealed class BattleManager : PhotonSingleton<BattleManager>
{
    /// <summary>
    /// The first two flags are set by the local spawn and by the enemy-spawn RPC; Update waits for
    /// both before the non-challenger signals readiness.
    /// </summary>
    private bool _playerSpawned;
    private bool _enemySpawned;
    private bool _myPlayerReady;
    /// <summary>
    /// Makes OnRpcLoadSaloon apply its results at most once per battle.
    /// </summary>
    private bool _battleFinished;

    public int WaitDelay = 5;
    /// <summary>
    /// Seconds since the battle scene loaded, refreshed every frame in Update and stored with the
    /// win or loss record.
    /// </summary>
    [HideInInspector]
    public float BattleTime;

    public GameObject Player { get; private set; }
    [HideInInspector]
    public GameObject Enemy;

    public PhotonPlayer EnemyPhotonPlayer { get; private set; }

    public PhotonPlayer LocalPhotonPlayer { get; private set; }

    /// <summary>
    /// Working copy of the player's info that results are applied to; it must stay a separate
    /// instance, because UploadPlayerInfo rejects the cached one.
    /// </summary>
    public PlayerInfo PlayerPInfo;

    private IEnumerator Start()
    {
        yield return null;//get one frame beforehand 
        // Offline there is no opponent, so nothing is spawned and the counter is never started.
        if (PhotonNetwork.offlineMode)
        {
            Debug.LogWarning("Photon is offline");
            yield break;
        }

        UnitySingleton<BattleGuiManager>.Instance.SetStartBattleScreenVisible(true);

        // Only the non-challenger gets a flee button.
        UnitySingleton<BattleGuiManager>.Instance.SetFleeButtonVisible(!InfoHolder.IsCurrentPlayerChallenger);

        PlayerPInfo = InfoHolder.GetPlayerInfoAsCopy();

        // The ID goes to the opponent with the spawn RPC, so both clients' copies of this fighter
        // share one PhotonView ID.
        int photonID = PhotonNetwork.AllocateViewID();
        GenerateFightingCharacter(photonID);
    }

    public void OnStartBattleCounterDone()
    {
        GetComponent<CharacterMover>().enabled = true;
        Player.GetComponent<BattlePlayerControllerKeyboard>().enabled = true;
    }

    [RPC]
    private void OnRpcEnableStartCounter()
    {
        UnitySingleton<BattleGuiManager>.Instance.StartBattleCounter(true);
    }

    private void GenerateFightingCharacter(int photonID)
    {
        GameObject sp1 = GameObject.Find("SpawnPoint1");
        GameObject sp2 = GameObject.Find("SpawnPoint2");
        Vector3 posToSpawn;
        Quaternion rot;

        // The challenger uses SpawnPoint1 and the other side SpawnPoint2, so each client places
        // its own fighter at a different point.
        if(InfoHolder.IsCurrentPlayerChallenger)
        {
            posToSpawn = sp1.transform.position;
            rot = sp1.transform.rotation;
        }
        else
        {
            posToSpawn = sp2.transform.position;
            rot = sp2.transform.rotation;
        }

        Player = CreateCharacterVisuals(InfoHolder.GetPlayerInfo(), posToSpawn, rot);
        Player.GetPhotonView().viewID = photonID;

        LocalPhotonPlayer = PhotonNetwork.player;

        // The opponent is looked up by the enemy's user name, and the spawn RPC is sent only to
        // that player.
        PhotonPlayer enemyPhotonPlayer = PhotonSingleton<CloudConnect>.Instance.GetCorrespondingPhotonPlayer(InfoHolder.GetEnemyInfo().userName);

        // LocalPhotonPlayer is passed along so the receiver can store it as its EnemyPhotonPlayer.
        photonView.RPC("OnRpcSpawnOnNetwork", enemyPhotonPlayer, posToSpawn, rot, photonID, LocalPhotonPlayer);

        _playerSpawned = true;
    }

    private GameObject CreateCharacterVisuals(PlayerInfo playerInfo, Vector3 pos, Quaternion rot)
    {
        GameObject character = CharacterInstantiator.InstantiateCharacter(playerInfo, CharacterGenerator.BodyType.Battle);
        character.transform.position = pos;
        character.transform.rotation = rot;

        return character;
    }

    [RPC]
    private void OnRpcSpawnOnNetwork(Vector3 initialPosition, Quaternion initialRotation, int id, PhotonPlayer photonEnemy)
    {
        CloudConnect.DebugPhoton("Enemy character spawned");

        Enemy = CreateCharacterVisuals(InfoHolder.GetEnemyInfo(), initialPosition, initialRotation);

        // The mirror is tagged Enemy, and its keyboard controller is disabled with selfControl
        // off, so local input does not move it.
        Enemy.tag = "Enemy";
        Enemy.GetPhotonView().viewID = id;

        BattlePlayerControllerKeyboard bpc = Enemy.GetComponent<BattlePlayerControllerKeyboard>();

        bpc.enabled = false;
        bpc.selfControl = false;

        EnemyPhotonPlayer = photonEnemy;

        _enemySpawned = true;
    }

    [RPC]
    private void OnRpcOtherPlayerReady()
    {
        // Runs on the challenger: it starts the counter on the opponent and on itself, so both
        // count down together.
        photonView.RPC("OnRpcEnableStartCounter", EnemyPhotonPlayer);
        OnRpcEnableStartCounter();
    }

    public void Flee()
    {
        // Fleeing is a loss here and a win for the opponent, both with hadExp false.
        photonView.RPC("OnRpcLoadSaloon", EnemyPhotonPlayer, false, false);
        OnRpcLoadSaloon(true, false);

    }

    public void FinishBattle(bool isLose)
    {
        // The opponent gets the opposite outcome; both sides pass hadExp true.
        photonView.RPC("OnRpcLoadSaloon", PhotonSingleton<BattleManager>.Instance.EnemyPhotonPlayer, !isLose, true);
        OnRpcLoadSaloon(isLose, true);
    }

    [RPC]
    private void OnRpcLoadSaloon(bool losing, bool hadExp)
    {
        // A flee, a death and the enemy's leaving each end the battle; only the first one counts.
        if (_battleFinished) return;
        _battleFinished = true;

        GameObject enemy = PhotonSingleton<BattleManager>.Instance.Enemy;
        // If the enemy object is gone, its headshots count as 0, its weapon factor as 1 and its
        // powerup factor as -1.
        int enemyHeadshots = (enemy != null) ? enemy.GetComponent<HealthManager>().Headshots : 0;

        GameObject player = PhotonSingleton<BattleManager>.Instance.Player;
        // HP is truncated to an int, e.g. 37.6 becomes 37.
        int playerHPLeft = (int)player.GetComponent<HealthManager>().HP;

        PlayerInfo enemyInfo = InfoHolder.GetEnemyInfo();

        PlayerPInfo.headshots += enemyHeadshots;
        int enemyLevel = enemyInfo.level;
        int playerLevel = PlayerPInfo.level;
        int playerOldMoney = PlayerPInfo.inventory.yellowCoins;
        float playerWeaponFactor = player.GetComponent<WeaponSelectorManager>().UsedWeapon.WeaponFactor;
        float enemyWeaponFactor = (enemy != null) ? enemy.GetComponent<WeaponSelectorManager>().UsedWeapon.WeaponFactor : 1;
        Powerup playerEquippedPowerup = player.GetComponent<PowerupsPouch>().Powerup;
        Powerup enemyEquippedPowerup = (enemy != null) ? enemy.transform.GetComponent<PowerupsPouch>().Powerup : null;

        // -1 marks that no powerup is equipped.
        float playerPowerupFactor = (playerEquippedPowerup != null) ? playerEquippedPowerup.PowerupFactor : -1;
        float enemyPowerupFactor = (enemyEquippedPowerup != null) ? enemyEquippedPowerup.PowerupFactor : -1;

        // Sets LevelingUpManager.GainedExp and GainedMoney, which are read below.
        LevelingUpManager.CalculateExpMoney(losing, !hadExp, playerLevel, enemyLevel, playerOldMoney, playerHPLeft, playerWeaponFactor, enemyWeaponFactor, playerPowerupFactor, enemyPowerupFactor);

        LevelingUpManager.LastPlayerExp = PlayerPInfo.experience;
        // The level is recomputed from the old experience plus the gain; if it changed, the
        // level-up event runs and the level and group are updated before the experience is added.
        int newLevel = LevelingUpManager.CalculateLevel(PlayerPInfo.experience + LevelingUpManager.GainedExp);
        if (newLevel != playerLevel)
        {
            LevelingUpManager.ProcessLevelUpEvent(playerLevel, newLevel);
            PlayerPInfo.level = newLevel;
            PlayerPInfo.group = LevelingUpManager.GetLevelGroup(PlayerPInfo.level);
        }

        PlayerPInfo.inventory.yellowCoins += LevelingUpManager.GainedMoney;
        PlayerPInfo.experience += LevelingUpManager.GainedExp;

        // The lifetime total grows only on a positive gain; any other value changes only the
        // current balance.
        if (LevelingUpManager.GainedMoney > 0)
        {
            PlayerPInfo.totalYellowCoins += LevelingUpManager.GainedMoney;
        }

        ServerHelper.RewardServer.NotObservedYellowCoins += LevelingUpManager.GainedMoney;

        if (losing)
        {
            PlayerPInfo.losses++;
            PlayerPInfo.winningStreak = 0;

            InfoHolder.afterBattleStatus = AfterBattleStatus.Lose;
            InfoHolder.battleRecordsManager.AddLossToRecord(InfoHolder.EnemyInfo.userName, PhotonSingleton<BattleManager>.Instance.BattleTime);
        }
        else
        {
            PlayerPInfo.wins++;
            PlayerPInfo.winningStreak++;
            // E.g. a streak of 4 with longest 4 becomes 5 and 5 after this win.
            PlayerPInfo.longestWinningStreak = Mathf.Max(PlayerPInfo.longestWinningStreak, PlayerPInfo.winningStreak);

            InfoHolder.afterBattleStatus = AfterBattleStatus.Win;

            InfoHolder.battleRecordsManager.AddWinToRecord(InfoHolder.EnemyInfo.userName, PhotonSingleton<BattleManager>.Instance.BattleTime, !hadExp);
        }

        if (playerEquippedPowerup != null)
        {
            // A powerup flagged AutoUse is removed from the inventory after the battle.
            if (playerEquippedPowerup.AutoUse)
            {
                Player.GetComponent<PowerupsPouch>().RemovePowerupFromInventory();
            }
        }

        // The saloon loads whether or not the upload succeeded, because the callback ignores its
        // flag.
        InfoHolder.UploadPlayerInfo(PlayerPInfo, (s) =>
        {
            UnitySingleton<SceneTraversal>.Instance.LoadScene(Scenes.SaloonScene);
        });
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        CloudConnect.DebugPhoton("Battle Player disconnected: " + player);

        // Only the enemy's departure counts, as a win with hadExp true; the guard in
        // OnRpcLoadSaloon ignores it if the battle has already ended.
        if (String.CompareOrdinal(player.name, InfoHolder.EnemyInfo.userName) == 0)
        {
            OnRpcLoadSaloon(false, true);
        }
    }

    private void Update()
    {
        BattleTime = Time.timeSinceLevelLoad;

        // Only the non-challenger sends readiness, once, after both fighters exist; the challenger
        // answers through OnRpcOtherPlayerReady.
        if (!_myPlayerReady && !InfoHolder.IsCurrentPlayerChallenger)
        {
            if (_playerSpawned && _enemySpawned)
            {
                _myPlayerReady = true;
                photonView.RPC("OnRpcOtherPlayerReady", EnemyPhotonPlayer);
            }
        }
    }
}
