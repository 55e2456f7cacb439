/*
 * Labels the device's current acceleration on screen each GUI pass.
 */
using UnityEngine;


internal class AccellerometerTest : MonoBehaviour {
    private void OnGUI() {
        GUILayout.Label("\n\n" + Input.acceleration.ToString());
    }
}
