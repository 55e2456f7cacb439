/*
 * Rocket launcher that fires explosive rockets in turn from four barrels. Init fills the tip and
 * flame arrays, builds one inactive rocket template whose Grenade carries this weapon's power,
 * radius and owner, and records the magazine pose. Shoot(ref) aims through the crosshair and
 * passes a point and layer to Shoot(point). Shoot(point) clones the template, may re-aim at the
 * enemy's predicted position, pushes the rocket and steps to the next barrel. Reload is refused
 * while any of the reload animation states is running.
 */
using UnityEngine;
using System.Collections;

public class RocketLauncher : Weapon
{
    Transform[] tips;
    Transform[] flames;

    Transform backFlame;

    Vector3 initMagPos;

    public override string WeaponCategory
    {
        get { return "RocketLauncher"; }
    }

    public override void Init(string name)
    {
        tips = new Transform[4];
        flames = new Transform[4];
        // Children named tip1 to tip4 and flame1 to flame4 go to indices 0 to 3, and the first
        // shot leaves from tips[0].
        for (int i = 1; i <= 4; ++i)
        {
           tips[i - 1] = Utils.FindChild(transform, "tip" + i);
           flames[i - 1]  = Utils.FindChild(transform, "flame" + i);
        
        }

        tip = tips[0]; 
        // The prefab is instantiated once into the scene and kept inactive as a template that each
        // shot clones. IsLocal reads the player's photonView, so player must be set before Init.
        bulletHead = Instantiate(Resources.Load("Prefabs/Weapons/" + WeaponCategory + "/Bullet",typeof(Transform))) as Transform;
        Grenade gre = bulletHead.GetComponent<Grenade>();
        gre.IsLocal = IsLocal;
        gre.PowerupFactor = power;
        gre.ExplosionRadius = radius;

        backFlame = Resources.Load("Prefabs/Weapons/RocketLauncher/RLSmoke", typeof(Transform)) as Transform;

        magazine = Utils.FindChild(transform, "RocketLauncherMag");

        if (magazine == null)
        {
            Debug.LogError("[magazine] object was not found, make sure it is child of weapon");
            
        }

        if (tip == null)
        {
            Debug.LogError("[tip] object was not found, make sure it is child of weapon");
        }

        if (bulletHead == null)
        {
            Debug.LogError("[bulletHead] object was not found, make sure it exist in the right directory");
        }

        if (backFlame == null)
        {
            Debug.LogError("[backFalme] object was not found, make sure it exist in the right directory");
        }

        bulletHead.gameObject.SetActive(false);
        CurrentBulletCount = clipCapacity;
        nextFireTime = -fireRate;
        crosshair = GetComponent<Crosshair>();
        camCtrl = Camera.main.GetComponent<CameraControl>();

        // Both magazine pose values are recorded here so PlugMagazineIntoWeapon can restore them
        // later.
        magInitRot = magazine.localRotation;
        initMagPos = magazine.localPosition;
    }

    public override bool Shoot(ref string bodyPart,ref float hitAfter)
    {
        // hitAfter is set to 0.7 on every call, even when no shot is fired.
        hitAfter = 0.7f;
        if (CurrentBulletCount > 0)
        {
             
            if (Time.time > nextFireTime + fireRate)
            {
                Transform hitObj = null;

                Vector3 point = crosshair.GetRayIntersectionPoint(radius, ref hitObj);
                // Any hit clears bodyPart, and with no hit it keeps the caller's value.
                if (hitObj != null)
                { 
                        bodyPart = string.Empty; 
                    Debug.Log(bodyPart);
                
                }
                Debug.DrawLine(tip.position, point, Color.magenta);

                // The recoil field is divided by 75, so recoil 30 gives a camera kick of 0.4.
                camCtrl.Recoil(recoil / 75f, true);

 

                if (hitObj != null)
                {
                    return Shoot(point, LayerMask.LayerToName(hitObj.gameObject.layer));
                }
                else
                {
                    player.BulletDistination = transform.position + transform.forward * 100f;
                    // With no hit the target is a point 100 units along the weapon's forward axis,
                    // with an empty layer.
                    return Shoot(transform.position + transform.forward * 100f, string.Empty);
                }    
            }
            else
            {
                // Unlike Shoot(point), a call inside the fire-rate window returns false here.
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
    public override void PlugMagazineIntoWeapon()
    {
        base.PlugMagazineIntoWeapon();

        // The base call reparents the magazine, resets its rotation and zeroes its position, and
        // this line then restores the position recorded in Init.
        magazine.localPosition = initMagPos;
    }
    public override void CameraFocus(float fov,bool shooting = false)
    {
        // Focus happens only while shooting, and the base method still skips it when the clip is
        // empty.
        if (shooting)
        {
            base.CameraFocus(fov);
        }
    }

    public override bool Shoot(Vector3 point, string layer = "Default")
    {        
        if (CurrentBulletCount > 0)
        {
            if (Time.time > nextFireTime + fireRate)
            {

                nextFireTime = Time.time;
                // The shot sound is skipped while the audio source is already playing or has no
                // clip assigned.
                if (transform.audio.clip != null && transform.audio.isPlaying == false)
                {
                    transform.audio.PlayOneShot(shooting);
                } 
                player.BulletDistination = point;
                Vector3 dir =-(point - tip.position);

                // dir points from the target back to the tip. The rotation puts the rocket's up
                // axis along dir and its forward axis perpendicular to both dir and the tip's
                // right axis.
                Transform bullet = Instantiate(bulletHead, tip.position, Quaternion.LookRotation(Vector3.Cross(dir,tip.right), dir)) as Transform;
                bullet.gameObject.SetActive(true);
                // The clone is activated, and its Grenade explodes after 5 seconds if the clone
                // still exists by then.
                bullet.GetComponent<Grenade>().Invoke("Explode", 5F);  



                GameObject enemy = PhotonSingleton<BattleManager>.Instance.Enemy;
                Transform enemyTran = null;
                if (enemy != null)
                    enemyTran = enemy.transform;


                // Against the enemy's body triggers, the destination and the rocket's rotation are
                // recomputed toward the position that Utils.PredictPosition returns from the
                // enemy's position and velocity.
                if (enemyTran != null && layer == "BodyTriggers")
                {
            
                    Vector3 predictedEnemyPos = Utils.PredictPosition(enemyTran.position, enemyTran.GetComponent<BattlePlayerController>().Velocity, 0.65f, 5.0f, -5.0f);
                    player.BulletDistination = predictedEnemyPos;
                    dir = -(predictedEnemyPos - tip.position);
                    bullet.rotation = Quaternion.LookRotation(Vector3.Cross(dir, tip.right), dir);
                    
                }

                // ForceMode.Acceleration ignores mass, and this push of 1500 along the aim is
                // applied for one physics step.
                bullet.rigidbody.AddForce((-dir).normalized * 15*100, ForceMode.Acceleration);

                // The index counts shots already fired from this clip. With capacity 4 and count
                // 4, flame 0 is used; after the decrement the next tip becomes tips[1]. When the
                // count is not decremented (remote copies, infinite bullets), the same barrel is
                // reused.
                Transform flame = flames[(clipCapacity - CurrentBulletCount) % 4];

                Instantiate(backFlame, flame.position, Quaternion.LookRotation(flame.forward));


                Destroy(bullet.gameObject, 3F);
                if (player.photonView.isMine && InfiniteBullets == false)
                {
                    CurrentBulletCount--;
                    BattleGuiManager.Instance.UpdateAmmosNumber(CurrentBulletCount);
                }

                tip = tips[(clipCapacity - CurrentBulletCount) % 4];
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

    void PlayReloadingSound()
    {
        transform.audio.PlayOneShot(reloading);
    }

    public override bool Reload(int bullets)
    {
        Animator anim = transform.root.GetComponent<Animator>();

        int stateHash = anim.GetCurrentAnimatorStateInfo(0).nameHash;
        // No reload starts while layer 0 is in any of these three reload states, so a running
        // reload cannot be stacked.
        if (stateHash != AnimatorHashes.BaseG22AddBullet && stateHash != AnimatorHashes.BaseReloadStart && stateHash != AnimatorHashes.BaseReloadEnd)
        {
            if (CurrentBulletCount < clipCapacity)
            {
                // The sound is delayed by 0.35 seconds, but the ammo change below happens at once.
                Invoke("PlayReloadingSound", 0.35f);

                // Clamped to capacity. With 1 left, 2 added, bonus 3 and capacity 4, the sum is 6 and
                // becomes 4. Only the owner stores it, but every copy plays the sound and returns
                // true.
                var newCount = CurrentBulletCount + bullets + bulletsReloadingBonus;

                if (player.photonView.isMine)
                {
                    CurrentBulletCount = newCount > clipCapacity ? clipCapacity : newCount;
                    BattleGuiManager.Instance.UpdateAmmosNumber(CurrentBulletCount);
                }
                
               
                return true;
            }
            return false;
        }
        return false;
       

    }

    public override void UsePowerupItem(StoreItem item)
    {
        // Items 92, 89 and 80 enlarge the clip, set a per-reload bonus and refill the clip, so
        // capacity 4 with item 80 becomes 8; any other Id changes nothing.
        switch (item.Id)
        {
            case 92:
                clipCapacity += 2;
                bulletsReloadingBonus = 1;
                CurrentBulletCount = clipCapacity;
                break;
            case 89:
                clipCapacity += 2;
                bulletsReloadingBonus = 2;
                CurrentBulletCount = clipCapacity;
                break;
            case 80:
                clipCapacity += 4;
                bulletsReloadingBonus = 3;
                CurrentBulletCount = clipCapacity;
                break;
        }
    }
    protected override IEnumerator ShowMuzzleFX()
    {
        // Yields at once, so there is no muzzle flash; this class never looks up a muzzle child.
        yield break;
    }
}
