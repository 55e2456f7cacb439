/*
 * Base weapon behaviour shared by the battle weapons, tuned by the public fields on each prefab.
 * Init must run once before use: it finds the named children, loads the trace prefabs for
 * WeaponCategory, fills the clip, and caches the crosshair and camera control. Shoot(ref) casts
 * the crosshair ray, reports the body part hit and applies recoil. It then hands a point and layer
 * to the virtual Shoot(point), which spawns the bullet, shell, tracer and effects. Ammo changes
 * only on the client whose photonView owns the player, and that client also updates the battle
 * GUI.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Crosshair))]
public class Weapon : MonoBehaviour
{
    public float weightFactor = 1;

    public float WeaponFactor;
    public int clipCapacity;
    public float power;
    public float reloadTime;
    public int radius;
    public int recoil;
    public float timeToThrow = 0.5f;
    public float timeToDrink = 0.5f;

    public float fireRate;
    public bool InfiniteBullets;

    public bool canRun = true;

    public AudioClip shooting;
    public AudioClip emptyMag;
    public AudioClip reloading;


    /// <summary>
    /// This is the owning controller. IsLocal, Shoot and Reload read its photonView, so it must be
    /// assigned before any of them runs.
    /// </summary>
    protected BattlePlayerController _player;
    protected Crosshair crosshair;

    protected float nextFireTime;

    /// <summary>
    /// Extra rounds added on each reload; it is set by power-up items and stays 0 unless one was
    /// used.
    /// </summary>
    protected int bulletsReloadingBonus;

    protected Transform tip;
    protected Transform bulletHead;
    protected Transform magazine;
    protected Quaternion magInitRot;

    protected CameraControl camCtrl;

    protected Transform muzzle;
    protected Transform trace;
    protected Transform traceHit;
    private Transform ejector;
    private Transform bulletShell;
    protected ParticleSystem smoke;

    /// <summary>
    /// Names the Resources folder and the animator used for this weapon, and Awake renames the
    /// object to it.
    /// </summary>
    public virtual string WeaponCategory
    {
        get { return "G22Lock"; }
    }

    public bool IsShooting
    {
        get;
        set;
    }

    public bool IsLocal
    {
        get { return _player.photonView.isMine; }
    }

    public BattlePlayerController player
    {
        get { return _player; }
        set { _player = value; }
    }

    public int CurrentBulletCount
    {
        get;
        protected set;
    }

    /// <summary>
    /// Runs when the object is instantiated, before Init, so Init's magazine lookup uses the
    /// category name; for G22Lock it searches for a child named G22LockMag.
    /// </summary>
    private void Awake()
    {
        gameObject.name = WeaponCategory;
    }

    public virtual void Init(string name)
    {
        tip = Utils.FindChild(transform, "tip");
        muzzle = Utils.FindChild(transform, "muzzle");
        ejector = Utils.FindChild(transform, "ejector");
        magazine = Utils.FindChild(transform, transform.name + "Mag");
        bulletHead = Utils.FindChild(transform, "bulletHead");
        bulletShell = Utils.FindChild(transform, "bulletShell");

        Transform smk = Utils.FindChild(transform, "smoke");
        if (smk != null)
        {
            smoke = smk.particleSystem;
        }

        trace = Resources.Load("Prefabs/Weapons/" + WeaponCategory + "/BulletTrace", typeof(Transform)) as Transform;
        traceHit = Resources.Load("Prefabs/Weapons/" + WeaponCategory + "/BulletTraceHit", typeof(Transform)) as Transform;
        
        if (trace == null) 
        {
            Debug.LogError("Trace not found in Prefabs/Weapons/" +
                        WeaponCategory + "/BulletTrace");
        }

        if (traceHit == null)
        {
            Debug.LogError("Trace not found in Prefabs/Weapons/" +
                        WeaponCategory + "/BulletTraceHit");
        }

        if (tip == null) 
        {
            Debug.LogError("[tip] object was not found, make sure it is child of weapon");
        } 

        if (muzzle == null) 
        {
            Debug.LogError("[muzzle] object was not found, make sure it is child of weapon");
        } 

        if (ejector == null) 
        {
            Debug.LogError("[ejector] object was not found, make sure it is child of weapon");
        }

        if (magazine == null)
        {
            Debug.LogError("[magazine] object was not found, make sure it is child of weapon");
        }
        
        if (bulletHead == null)
        {
            Debug.LogError("[bulletHead] object was not found, make sure it is child of weapon");
        }

        if (bulletShell == null)
        {
            Debug.LogError("[bulletShell] object was not found, make sure it is child of weapon");
        }
        
        CurrentBulletCount = clipCapacity;
        // Starting at -fireRate makes the first fire-rate check compare Time.time with 0, so the
        // weapon can fire at once; with fireRate 0.2 the value is -0.2.
        nextFireTime = -fireRate;
        crosshair = GetComponent<Crosshair>();
        camCtrl = Camera.main.GetComponent<CameraControl>();

        // This rotation is recorded for PlugMagazineIntoWeapon, and the line needs the magazine to
        // have been found.
        magInitRot = magazine.localRotation;
    }

    public virtual void MountMagazineToPlayerHand(Transform player)
    {
        // Passes the magazine's and the given transform's game objects to StoreItemMesh.Mount;
        // PlugMagazineIntoWeapon reparents the magazine back afterwards.
        StoreItemMesh.Mount(magazine.gameObject, player.gameObject, true);
    }

    public virtual void PlugMagazineIntoWeapon()
    {
        // The magazine returns under the weapon at zero offset, with the rotation recorded in
        // Init.
        magazine.parent = transform;

        magazine.localPosition = Vector3.zero;
        magazine.localRotation = magInitRot;
    }

    public virtual bool Shoot(ref string bodyPart, ref float hitAfter)
    {
        if (CurrentBulletCount > 0)
        {
            if (Time.time > nextFireTime + fireRate)
            {
                Transform hitObj = null;

                Vector3 point = crosshair.GetRayIntersectionPoint(radius, ref hitObj);
                if (hitObj != null)
                { 
                   // A hit on the BodyTriggers layer reports the hit object's name as the body
                   // part. Other hits report an empty string, and no hit leaves bodyPart
                   // unchanged.
                   if(hitObj.gameObject.layer == LayerMask.NameToLayer("BodyTriggers"))
                   {
                        bodyPart = hitObj.name; 
                   }
                    else
                   {
                       bodyPart = string.Empty; 
                   }
                }

                // The recoil field is divided by 75, so recoil 30 kicks the camera by 0.4.
                camCtrl.Recoil(recoil / 75.0f, true);

                if (hitObj != null)
                {
                    this.player.BulletDistination = point;
                    return Shoot(point, LayerMask.LayerToName(hitObj.gameObject.layer));
                }
                else
                {
                    // With no hit the shot goes to a point 100 units along the weapon's forward
                    // axis, with an empty layer, so Shoot(point) spawns no tracer.
                    player.BulletDistination = transform.position + transform.forward * 100.0f;
                    return Shoot(transform.position + transform.forward * 100.0f, string.Empty);
                }    
            }
            else
            {
                IsShooting = false;
                return false;
            }           
        }
        else
        {
            transform.audio.PlayOneShot(emptyMag);
            IsShooting = false;
            return false;
        }
    }

    public virtual void SetCrosshairActive(bool state)
    {
        crosshair.SetSpriteActive(state);
    }

    public virtual void CameraFocus(float fov, bool shooting = false)
    {
        // Zooming is skipped when the clip is empty.
        if (CurrentBulletCount != 0)
        {
            camCtrl.CameraFocus(fov);
        }
    }

    public virtual bool Shoot(Vector3 point, string layer = "Default")
    {        
        if (CurrentBulletCount > 0)
        {
            // Inside the fire-rate window nothing is spawned and IsShooting is cleared, but the
            // method still returns true; false is returned only for an empty clip.
            if (Time.time > nextFireTime + fireRate)
            {
                nextFireTime = Time.time;
                transform.audio.PlayOneShot(shooting);
                StartCoroutine(ShowMuzzleFX());

                Transform bullet = Instantiate(bulletHead, tip.position, Quaternion.LookRotation(Vector3.up, -(point - tip.position))) as Transform;
                Transform shell = Instantiate(bulletShell, ejector.position, bulletShell.rotation) as Transform;
                Transform tracer = null;
                // BodyTriggers hits get the hit tracer, any other named layer gets the plain
                // tracer, and an empty layer gets none.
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
                // The bullet gets an impulse of 100 toward the point. The shell is pushed along
                // the ejector's forward axis and spun with a random torque of magnitude up to 500.
                bullet.rigidbody.AddForce((point - tip.position).normalized * 100, ForceMode.Impulse);
                shell.rigidbody.AddForce(ejector.forward * 100);
                shell.rigidbody.AddTorque(Random.insideUnitSphere * 500);


                if (tracer != null)
                {
                    Destroy(tracer.gameObject, 0.2F);
                }
                // Tracers disappear after 0.2 seconds, and bullets and shells after one second.
                Destroy(bullet.gameObject, 1F);
                Destroy(shell.gameObject, 1F);

                // Remote copies show the shot but never spend ammo, and InfiniteBullets stops the
                // owner spending it too.
                if (player.photonView.isMine && InfiniteBullets == false)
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

    public virtual void UsePowerupItem(StoreItem item)
    {
        // Item 87 adds six rounds of capacity and one bonus round per reload, then refills the
        // clip; any other Id does nothing.
        if (item.Id == 87)
        {
            clipCapacity += 6;
            bulletsReloadingBonus = 1;
            CurrentBulletCount = clipCapacity;
        }
    }

    protected virtual IEnumerator ShowMuzzleFX()
    {
        muzzle.gameObject.SetActive(true);
        // Each flash turns the muzzle by 0.5 degrees and stays visible for 0.05 seconds.
        muzzle.Rotate(muzzle.forward, 0.5F);
        yield return new WaitForSeconds(0.05F);
        muzzle.gameObject.SetActive(false);
    }

    public virtual bool Reload(int bullets)
    {      
        // Every copy plays the sound and returns true when the clip is not full. Only the owner
        // stores the new count, clamped to capacity: 3 left, 2 added, bonus 1 and capacity 12
        // gives 6.
        if (CurrentBulletCount < clipCapacity)
        {
            transform.audio.PlayOneShot(reloading);
 
            if (player.photonView.isMine)
            {
                CurrentBulletCount = CurrentBulletCount + bullets + bulletsReloadingBonus > clipCapacity ? clipCapacity : CurrentBulletCount + bullets + bulletsReloadingBonus ;
                BattleGuiManager.Instance.UpdateAmmosNumber(CurrentBulletCount);
            }

            return true;
        }
        return false;

    }

    public void RemoveAllBullets()
    {
        // Empties the clip without updating the GUI.
        CurrentBulletCount = 0;
    }

    public string GetWeaponName()
    {
        // Returns the object's name, which Awake set to WeaponCategory.
        return transform.name;
    }
}
