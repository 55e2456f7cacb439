/*
 * Synchronizes a battle character over Photon. The owner writes its state, x position, upper tilt,
 * bend angle and a running flag. Remote copies store these values, and `FixedUpdate` eases them
 * toward the stored values. The write order and the read order must match exactly.
 */
using UnityEngine;

public class NetworkCharacter : Photon.MonoBehaviour {
    BattlePlayerController battlePlayerController;

    private float correctPlayerXPos = 0.0f;
    private float correctSpeed = 0.0f;
 
    private short correctUpperTilt;
    private short correctBendAngle;
    private Vector3 bulletDistination;
    private Transform myTransform;

    private void Awake() {
        // Puts this view into the network group from `InfoHolder` and turns on receiving for that
        // group.
        photonView.group = InfoHolder.NetworkGroup;

        PhotonNetwork.SetReceivingEnabled(photonView.group, true);
        battlePlayerController = transform.GetComponent<BattlePlayerController>();

        myTransform = transform;
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (battlePlayerController == null)
            return;

        if (stream.isWriting) {
            stream.SendNext((byte)battlePlayerController.characterState);
            stream.SendNext(transform.position.x);
            // Casting to `short` drops the fractional part of the angles before they are sent.
            stream.SendNext((short)battlePlayerController.UpperTilt);
            stream.SendNext((short)battlePlayerController.BendAngle);

            // Speed is sent as one bool. Remote copies see 1 when the owner's speed is at least
            // 0.5 and 0 otherwise, so 0.7 arrives as 1.
            if (battlePlayerController.Speed >= 0.5f)
                stream.SendNext(true);
            else
                stream.SendNext(false);

        } else {
            // The reads follow the write order above: byte state, float x, two shorts, then the
            // bool.
            battlePlayerController.characterState = (CharacterState)(byte)stream.ReceiveNext();
            correctPlayerXPos = (float)stream.ReceiveNext();
            correctUpperTilt = (short)stream.ReceiveNext();
            correctBendAngle = (short)stream.ReceiveNext();
            correctSpeed = ((bool)stream.ReceiveNext()) ? 1.0f : 0.0f;
        }
    }

    private void FixedUpdate() {
        if (!photonView.isMine) {
            if (battlePlayerController != null) {
                // Only x is corrected from the network, with a `deltaTime*5` share of the gap each
                // step. The y and z positions stay local.
                myTransform.position = new Vector3(Mathf.Lerp(myTransform.position.x, correctPlayerXPos, Time.deltaTime * 5),
                                              myTransform.position.y, myTransform.position.z);

                // `LerpAngle` takes the shorter way around 360, so an angle near the wrap does not
                // swing the long way.
                battlePlayerController.UpperTilt = Mathf.LerpAngle(battlePlayerController.UpperTilt, correctUpperTilt, Time.deltaTime * 5);
                battlePlayerController.BendAngle = Mathf.LerpAngle(battlePlayerController.BendAngle, correctBendAngle, Time.deltaTime * 5);
                battlePlayerController.Speed = Mathf.Lerp(battlePlayerController.Speed, correctSpeed, Time.deltaTime * 5);
            }
        }
    }
}
