/*
 * Sends chat text to the other clients through a Photon RPC, and passes each received message on
 * to `OnMessageSubmitEvent` subscribers as non-private, using the sender's name.
 */
using UnityEngine;

public class Chat : Photon.MonoBehaviour {

    public event OnMessageSubmitDelegate OnMessageSubmitEvent;
    public delegate void OnMessageSubmitDelegate(string sender, string messageContent, bool privateMsg);

    public void SendPublicMassege(string text) {
        photonView.RPC("Submit", PhotonTargets.Others, PhotonNetwork.player, text);
    }

    [RPC]
    private void Submit(PhotonPlayer player, string text, PhotonMessageInfo info) {
        // Uses `info.sender`, the sender that Photon reports, instead of the player object sent in
        // the RPC arguments.
        Submit(info.sender, text);
    }

    public void Submit(PhotonPlayer player, string text) {
        if (OnMessageSubmitEvent != null) {
            OnMessageSubmitEvent(player.name, text, false);
        }
    }

}
