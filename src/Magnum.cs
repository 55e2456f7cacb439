/*
 * Magnum is a Weapon variant with no shell ejector and no magazine. Init finds the tip, muzzle and
 * bulletHead children and an optional smoke child, loads the two trace prefabs from the Magnum
 * folder, and fills the clip. Shoot then spawns a bullet, an optional tracer and smoke toward the
 * given point. The inherited Shoot(ref) still aims through the crosshair and calls this Shoot.
 * Both magazine overrides are empty.
 */
using UnityEngine;

public class Magnum : Weapon
{
    public override string WeaponCategory
    {
        get { return "Magnum"; }
    }

    public override void Init(string name)
    {
        tip = Utils.FindChild(transform, "tip");
        muzzle = Utils.FindChild(transform, "muzzle");
        bulletHead = Utils.FindChild(transform, "bulletHead");

        Transform smk = Utils.FindChild(transform, "smoke");
        if (smk != null)
        {
            smoke = smk.particleSystem;
        }

        trace = Resources.Load("Prefabs/Weapons/" + WeaponCategory + "/BulletTrace", typeof(Transform)) as Transform;
        if (trace == null)
        {
            Debug.LogError("Trace not found in Prefabs/Weapons/" +
                        GetWeaponName() + "/BulletTrace");
        }

        traceHit = Resources.Load("Prefabs/Weapons/" + WeaponCategory + "/BulletTraceHit", typeof(Transform)) as Transform;
        if (traceHit == null)
        {
            Debug.LogError("Trace not found in Prefabs/Weapons/" +
                        GetWeaponName() + "/BulletTraceHit");
        }

        if (tip == null)
        {
            Debug.LogError("[tip] object was not found, make sure it is child of weapon");
        }

        if (muzzle == null)
        {
            Debug.LogError("[muzzle] object was not found, make sure it is child of weapon");
        }

        if (bulletHead == null)
        {
            Debug.LogError("[bulletHead] object was not found, make sure it is child of weapon");
        }

        CurrentBulletCount = clipCapacity;
        // Starting at -fireRate makes the first check in Shoot compare Time.time with 0, so the
        // first shot can fire at once; with fireRate 0.5 the value is -0.5.
        nextFireTime = -fireRate;
        crosshair = GetComponent<Crosshair>();
        camCtrl = Camera.main.GetComponent<CameraControl>();
    }

    public override bool Shoot(Vector3 point, string layer = "Default")
    {
        if (CurrentBulletCount > 0)
        {
            // With fireRate 0.5 and the last shot at 10.0, a call at 10.3 spawns nothing and
            // clears IsShooting, yet still returns true; false is returned only for an empty clip.
            if (Time.time > nextFireTime + fireRate)
            {
                nextFireTime = Time.time;
                transform.audio.PlayOneShot(shooting);
                StartCoroutine(ShowMuzzleFX());

                Transform bullet = Instantiate(bulletHead, tip.position, Quaternion.LookRotation(Vector3.up, -(point - tip.position))) as Transform;
                Transform tracer = null;
                // A BodyTriggers hit gets the hit tracer, an empty layer (nothing was hit) gets no
                // tracer, and any other layer name gets the plain tracer.
                if (layer == "BodyTriggers")
                {
                    tracer = Instantiate(traceHit, point, Quaternion.identity) as Transform;
                }
                else if (layer != string.Empty)
                {
                    tracer = Instantiate(trace, point, Quaternion.identity) as Transform;
                }

                if (smoke != null)
                {
                    smoke.Play();
                }
                bullet.rigidbody.AddForce((point - tip.position).normalized * 100, ForceMode.Impulse);

                if (tracer != null)
                {
                    Destroy(tracer.gameObject, 0.2f);
                }
                // The tracer disappears after 0.2 seconds and the bullet after one second,
                // whatever it hit.
                Destroy(bullet.gameObject, 1F);

                // Only the client that owns the player spends ammo and updates the GUI; remote
                // copies play the shot but never decrement their count here.
                if (player.photonView.isMine && !InfiniteBullets)
                {
                    CurrentBulletCount--;
                    BattleGuiManager.Instance.UpdateAmmosNumber(CurrentBulletCount);
                }

            }
            else
            {
                IsShooting = false;
            }
            return true;
        }
        else
        {
            IsShooting = false;
            return false;
        }
    }

    public override void UsePowerupItem(StoreItem item)
    {
        // Item 78 adds six rounds of capacity and one bonus round per reload, then refills the
        // clip, so capacity 6 becomes 12; any other Id changes nothing.
        if (item.Id == 78)
        {
            clipCapacity += 6;
            bulletsReloadingBonus = 1;
            CurrentBulletCount = clipCapacity;
        }
    }

    /// <summary>
    /// These overrides do nothing, so the base versions, which use the magazine field that this
    /// Init never sets, do not run.
    /// </summary>
    public override void MountMagazineToPlayerHand(Transform player)
    {

    }

    public override void PlugMagazineIntoWeapon()
    {

    }
}
