/*
 * Fills and shows a profile panel for either the local player or another saloon player, and
 * carries the challenge handshake between two Photon clients. OpenDialog shows level progress and
 * a coin animation only for the local player, and for another player stores them in InfoHolder as
 * the prospective enemy. Challenge sends ShowChallengeRequestGUI to that player's client, which
 * waits for the challenger's avatar, marks both busy, sends a LoadBattleScene RPC back and loads
 * the battle itself.
 */
using System.Collections;
using BackendService;
using UnityEngine;

public class PlayerProfileUI : Photon.MonoBehaviour
{
    public GameObject PanelRoot;

    public UIGrid ItemsRoot;

    public UILabel Name;

    public UILabel Level;

    public GameObject ExpProgressRoot;
    public UISlider ExpProgressBar;
    public UILabel ExpProgressText;

    public UILabel Weapon;

    public UILabel Powerup;

    public UILabel YellowCoins;

    public UILabel RedCoins;

    public AudioClip DropCoinsSound;

    public GameObject ChallengeButton;

    private SaloonManager _saloonManager;
    private string _enemyName;

    void Start()
    {
        _saloonManager = transform.GetComponent<SaloonManager>();
    }

    public void CloseDialog()
    {
        PanelRoot.SetActive(false);
        _saloonManager.IsGUIOn = false;
        UnitySingleton<AdManager>.Instance.DisableAds();
        _saloonManager.SetMainPanelActive(true, true);
    }

    /// <summary>
    /// A null player means the local player. For anyone else InfoHolder is filled at once, even if
    /// Challenge is never pressed.
    /// </summary>
    public void OpenDialog(SaloonPlayer player = null)
    {
        PanelRoot.SetActive(true);
        _saloonManager.IsGUIOn = true;
        _saloonManager.SetMainPanelActive(false, true);

        PlayerInfo pi;
        bool isMyPlayer = player == null;
        if (isMyPlayer)
        {
            pi = InfoHolder.GetPlayerInfo();
        }
        else
        {
            pi = player.GetPlayerInfo();
            InfoHolder.EnemyInfo = pi;
            InfoHolder.IsCurrentPlayerChallenger = true;
            // The challenger uses the challenged player's Photon ID plus one, and the challenged
            // side later uses its own ID plus one, so both agree: for ID 3 each side gets group 4.
            InfoHolder.NetworkGroup = player.GetPhotonPlayer().ID + 1;
        }

        _enemyName = isMyPlayer ? null : pi.userName;

        Name.text = pi.userName;
        Level.text = pi.level.ToString();

        ExpProgressRoot.SetActive(isMyPlayer);

        if(isMyPlayer)
        {
            int nextLvlExp = LevelingUpManager.GetLevelRequiredExp(pi.level + 1);
            ExpProgressBar.numberOfSteps = 100;
            // Fraction of the experience needed for the next level, e.g. 450 of 1000 gives 0.45;
            // with 100 steps the bar snaps to hundredths.
            ExpProgressBar.value = ((float)pi.experience) / nextLvlExp;
            ExpProgressText.text = string.Format("{0}/{1}", Utils.GetThousandString(pi.experience),
                                                    Utils.GetThousandString(nextLvlExp));
        }

        ItemInfo equippedWeapon = pi.inventory.GetEquippedItem(StoreItemType.Weapon);
        Weapon.text = equippedWeapon == null ? "No" : equippedWeapon.Name;

        // An equipped hot item takes precedence over a power-up.
        ItemInfo equippedPowerup = pi.inventory.GetEquippedItem(StoreItemType.HotItem);
        if(equippedPowerup == null)
        {
            equippedPowerup = pi.inventory.GetEquippedItem(StoreItemType.PowerUp);
        }
        Powerup.text = equippedPowerup == null ? "No" : equippedPowerup.Name;

        if (isMyPlayer)
        {
            // Opening one's own profile marks every Reward notification seen and refreshes the
            // notifications grid.
            foreach (BackendService.Notification.Notification notification in ServerHelper.NotificationServer.Notifications)
            {
                if (notification.Type == BackendService.Notification.NotificationType.Reward)
                {
                    ServerHelper.NotificationServer.MarkAsSeen(notification).Start();
                }
            }
            UnitySingleton<NotificationsPanelManager>.Instance.UpdateGrid();

            StartCoroutine(OnCoinAnimate(RedCoins, pi.inventory.redCoins, ServerHelper.RewardServer.NotObservedRedCoins));
            StartCoroutine(OnCoinAnimate(YellowCoins, pi.inventory.yellowCoins, ServerHelper.RewardServer.NotObservedYellowCoins));

            // instantly reset NotObserved coins
            ServerHelper.RewardServer.NotObservedRedCoins = 0;
            ServerHelper.RewardServer.NotObservedYellowCoins = 0;
        }
        else
        {
            RedCoins.text = Utils.GetThousandString(pi.inventory.redCoins);
            YellowCoins.text = Utils.GetThousandString(pi.inventory.yellowCoins);
        }

        // Challenging is offered only for another player who is not busy.
        ChallengeButton.SetActive(player != null && !player.IsBusy());

        ItemsRoot.repositionNow = true;

        UnitySingleton<AdManager>.Instance.TryToEnableAds();
    }

    /// <summary>
    /// Counts up from the previous total in ten steps of 0.2 s, then shows the exact total.
    /// Example: allCoins 1250, newCoins 100 gives 1150, 1160 … 1240, then 1250; with no new coins
    /// the total shows at once.
    /// </summary>
    private IEnumerator OnCoinAnimate(UILabel label, int allCoins, int newCoins)
    {
        if (newCoins > 0)
        {
            int oldCoins = allCoins - newCoins;
            for (int i = 0; i < 10; ++i)
            {
                NGUITools.PlaySound(DropCoinsSound);
                label.text = Utils.GetThousandString(oldCoins + i * newCoins / 10);
                yield return new WaitForSeconds(0.2f);
            }
        }
        label.text = Utils.GetThousandString(allCoins);
    }

    [RPC]
    private void ShowChallengeRequestGUI(PhotonPlayer player)
    {
        StartCoroutine(ShowChallengeRequestGUICoroutine(player));
    }

    /// <summary>
    /// Runs on the challenged client; a null player, missing info or this player already being busy
    /// ends it without starting a battle.
    /// </summary>
    private IEnumerator ShowChallengeRequestGUICoroutine(PhotonPlayer enemyPlayer)
    {
        CloudConnect.DebugPhoton(enemyPlayer.name + " is challenging you. Battle will begin now");
        SaloonPlayer sPlayer = _saloonManager.GetSaloonPlayer(enemyPlayer);

        if (sPlayer != null)
        {
            while (!sPlayer.PlayerSpawned)
            {
                // Waits one frame per pass until the challenger's avatar has spawned.
                yield return 1;
            }
        }
        else
        {
            Debug.LogWarning("Something went wrong while trying to connect players, Battle won't start.");
            yield break;
        }

        var info = sPlayer.GetPlayerInfo();
        if (info == null)
        {
            Debug.LogWarning("Something went wrong while trying to connect players, Battle won't start.");
            yield break;
        }

        // A challenge that comes while this player is already taking up another is dropped.
        if (_saloonManager.GetSaloonPlayer(PhotonNetwork.player).IsBusy())
        {
            yield break;
        }

        InfoHolder.EnemyInfo = info;

        // Both players are marked busy before the RPC, so a second incoming challenge is dropped.
        _saloonManager.SetMyPlayerBusy(true);
        sPlayer.SetBusy(true);

        photonView.RPC("LoadBattleScene", enemyPlayer);

        InfoHolder.IsCurrentPlayerChallenger = false;
        InfoHolder.NetworkGroup = PhotonNetwork.player.ID + 1;
        _saloonManager.LoadBattleScene();
    }

    public void OnClosePressed()
    {
        CloseDialog();
    }

    /// <summary>
    /// Looks the enemy up again by name, so a player who left or became busy is not challenged; the
    /// local PhotonPlayer is passed so the receiver knows who challenged.
    /// </summary>
    public void OnChallengePressed()
    {
        CloseDialog();
        if (!string.IsNullOrEmpty(_enemyName))
        {
            SaloonPlayer sPlayer = _saloonManager.GetSaloonPlayer(_enemyName);
            if (sPlayer != null && !sPlayer.IsBusy())
            {
                photonView.RPC("ShowChallengeRequestGUI", sPlayer.GetPhotonPlayer(), PhotonNetwork.player);
            }
        }
    }
}
