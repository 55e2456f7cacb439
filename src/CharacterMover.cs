/*
 * Steers the local fighter automatically during battle. It reverses the fighter's direction
 * whenever it strays beyond allowedRange on x. On the challenger, it periodically picks a speed
 * order and sends it to both players. Each client applies the order to its own fighter in
 * GetOrder, choosing a random direction locally. BattleManager enables it when the start counter
 * finishes.
 */
using UnityEngine;

public class CharacterMover : Photon.MonoBehaviour
{
    private BattlePlayerController playerConrtoller;
    private BattlePlayerControllerKeyboard playerControllerInput;
    private float lastOrderTime;
    private bool recentlyFlipped;
    private bool moverEnabled;

    public float allowedRange = 5f;

    struct PlayerSpeedDirCombination
    {
        public float dir;
        public float speed;
        public BattlePlayerControllerKeyboard player;
    }

    /// <summary>
    /// Starts at -2 so the first order can't be a stop; -1 means stop, 0 means move without
    /// running, and 1 means run.
    /// </summary>
    private int lastToss = -2;

    private float orderRate = 4f;

    private void OnEnable()
    {
        playerConrtoller = PhotonSingleton<BattleManager>.Instance.Player.GetComponent<BattlePlayerController>();
        playerControllerInput = PhotonSingleton<BattleManager>.Instance.Player.GetComponent<BattlePlayerControllerKeyboard>();

        moverEnabled = true;
    }

    private void Update()
    {
        if (!moverEnabled)
        {
            return;
        }

        // After a flip, further flips wait one second, until ResetFlag, so the fighter can walk
        // back inside the range.
        if (Mathf.Abs(playerConrtoller.transform.position.x) > allowedRange && !recentlyFlipped)
        {
            playerControllerInput.Direction = -playerControllerInput.Direction;
            recentlyFlipped = true;
            Invoke("ResetFlag", 1);
            CloudConnect.DebugPhoton("Flipped");
        }

        if (InfoHolder.IsCurrentPlayerChallenger && Time.time - lastOrderTime > orderRate)
        {
            lastOrderTime = Time.time;

            // A stop is re-drawn as 0 or 1 when the last order was also a stop or when no order
            // has been given yet.
            int speedOrder = Random.Range(-1, 2);
            if (speedOrder == -1 && lastToss <= -1)
                speedOrder = Random.Range(0, 2);

            lastToss = speedOrder;

            if (PhotonSingleton<BattleManager>.Instance.EnemyPhotonPlayer != null && PhotonSingleton<BattleManager>.Instance.LocalPhotonPlayer != null)
            {
                photonView.RPC("GetOrder", PhotonSingleton<BattleManager>.Instance.LocalPhotonPlayer, new object[] { speedOrder });
                photonView.RPC("GetOrder", PhotonSingleton<BattleManager>.Instance.EnemyPhotonPlayer, new object[] { speedOrder });
            }
            else
            {
                // Without both players known, the timer is rewound so the order is retried next
                // frame.
                lastOrderTime = Time.time - orderRate;
            }

            ResetFlag();
        }

        // A stop lasts about one second: the timer is rewound so the next frame issues a new
        // order.
        if (InfoHolder.IsCurrentPlayerChallenger && Time.time - lastOrderTime > 1f && lastToss == -1)
        {
            lastOrderTime = Time.time - orderRate;
        }
    }

    private void ResetFlag()
    {
        // CancelInvoke drops every pending Invoke on this component, including a scheduled reset.
        CancelInvoke();
        recentlyFlipped = false;
    }

    [RPC]
    private void GetOrder(int speed, PhotonMessageInfo info)
    {
        // A fighter under its own control ignores orders.
        if (playerControllerInput == null || playerControllerInput.selfControl)
        {
            return;
        }

        // Random.Range(-1, 1) yields -1 or 0, and Mathf.Sign(0) is 1, so the direction is -1 or 1;
        // a stop gives 0.
        float dir = speed == -1 ? 0 : Mathf.Sign(Random.Range(-1, 1));

        playerControllerInput.Direction = dir;
        playerControllerInput.IsRunning = speed == 1 ? true : false;
    }
}
