/*
 * Keeps the rocket's collider off for its first 0.04 seconds after spawning, then turns it on and
 * starts emitting from the Flames child.
 */
using UnityEngine;
using System.Collections;

public class Rocket : MonoBehaviour
{
    float activeTime = 0.04f;

    private IEnumerator Start()
    {
        ParticleEmitter pe = Utils.FindChild(transform, "Flames").GetComponent<ParticleEmitter>();
        Collider collider = transform.GetComponent<Collider>();
        collider.enabled = false;

        yield return new WaitForSeconds(activeTime);

        collider.enabled = true;
        pe.emit = true;
    }
}
