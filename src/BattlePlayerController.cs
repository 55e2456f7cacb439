/*
 * Runs one fighter in a networked two-player battle. On the owning client, per-frame input drives
 * animator flags, sideways movement, shooting, reloading and powerup use. On the other client's
 * copy, the animator flags are rebuilt from whatever characterState holds. SetInput stores the
 * input. Update then, for the owner, runs the reload, throw, moving and standing checks in that
 * order, and afterwards derives characterState from the base animator state. Hits are applied on
 * the shooting client by calling RecieveShot on the enemy's controller, and shots and powerups are
 * echoed to the enemy through Photon RPCs. Timed resets go through Invoke with method names as
 * strings.
 */
using UnityEngine;

[RequireComponent(typeof(HealthManager))]
[RequireComponent(typeof(WeaponSelectorManager))]
[RequireComponent(typeof(BattlePlayerControllerKeyboard))]
public class BattlePlayerController : Photon.MonoBehaviour
{
    /// <summary>
    /// Written from the base animator state by UpdateCharacterState on the owning client. On a
    /// remote copy it is read by CheckForRemotePlayerState to choose which animator flags to set.
    /// </summary>
    public CharacterState characterState;
    /// <summary>
    /// When set, Awake creates a CameraTarget child 2.2 units up, and Start hands it to the main
    /// camera's CameraControl on the owning client.
    /// </summary>
    public bool UseAsCameraTarget;

    public Avatar oldAvatar;
    public Avatar newAvatar;
    /// <summary>
    /// The dying and getHit clips are guarded in PlayOneShot so that a new instance does not start
    /// while the previous one is still playing.
    /// </summary>
    public AudioClip dying;
    public AudioClip walking;
    public AudioClip running;
    public AudioClip getHit;

    /// <summary>
    /// Chosen by GetBodySound from the BodyTriggers value of the part that was hit.
    /// </summary>
    public AudioClip HitAtHeadSound;
    public AudioClip HitAtLimbsSound;

    private HealthManager healthManager;
    private CameraControl cameraControl;

    private Animator animator;
    private Weapon weapon;
    private PowerupsPouch powerupsPouch;

    private CharacterController characterController;
    private Transform myTransform;
    private Transform upperSpine;
    /// <summary>
    /// Position at the previous Update, used to derive Velocity. It starts at the origin, so the
    /// first Velocity measures from there.
    /// </summary>
    private Vector3 lastFramePosition;

    /// <summary>
    /// Horizontal input from SetInput, roughly -1..1. Zero means standing, and the sign picks the
    /// left or right strafe state.
    /// </summary>
    private float dir;
    private bool isReloading;
    private bool isShooting;
    private bool isActionKeyDown;
    private bool isSecondaryKeyDown;
    private bool isRunning;
    /// <summary>
    /// Scales animator playback while moving and is added into the sideways step, so 1 means no
    /// boost.
    /// </summary>
    private float speedBoostRatio = 1;

    /// <summary>
    /// Cleared when a shot is fired during a strafe and set again by SetActionKeyUp 0.1 s later.
    /// While it is false, the plain strafe state is not written, so the shooting strafe state
    /// outlasts the single frame of the click.
    /// </summary>
    private bool isActionKeyUp = true;
    /// <summary>
    /// When false, Update skips owner input handling and spine aiming, and UpperSpineLookAt leaves
    /// the last angles in place.
    /// </summary>
    private bool isActive;
    private bool isGetHitPlaying;
    private bool isDyingPlaying;
    /// <summary>
    /// Only ever set, never cleared, in this class, so the secondary key triggers a powerup once
    /// for this controller.
    /// </summary>
    private bool isPowerupUsed;
    private string hitBodyPart;

    /// <summary>
    /// Time the last reload attempt was accepted. Together with weapon.reloadTime it rate-limits
    /// bullets added by clicks.
    /// </summary>
    private float _lastReloadAttempt = 0;
    /// <summary>
    /// Child AudioSource created lazily by PlayOneShot for hit and death sounds, separate from the
    /// looping footstep source.
    /// </summary>
    private AudioSource _sfx;

    public float SpeedBoostRatio
    {
        get { return speedBoostRatio; }
        set
        {
            speedBoostRatio = value;
        }
    }

    public BattlePlayerController EnemyController
    {
        // This is looked up through BattleManager on every access and never cached, so the enemy
        // must already be registered there. The Enemy's enemy is the Player.
        get { var bm = PhotonSingleton<BattleManager>.Instance; return (gameObject == bm.Enemy ? bm.Player : bm.Enemy).GetComponent<BattlePlayerController>(); }
    }

    /// <summary>
    /// Set each Update from the position change over Time.deltaTime; for example, 0.05 units in a
    /// 0.02 s frame gives 2.5 units/s.
    /// </summary>
    public Vector3 Velocity { get; set; }
    /// <summary>
    /// Sent with each shot RPC to the enemy client; nothing in this class assigns it.
    /// </summary>
    public Vector3 BulletDistination { get; set; }
    /// <summary>
    /// UpperTilt is a yaw offset and BendAngle a roll offset; both are computed by UpperSpineLookAt
    /// and applied to the chest in LateUpdate.
    /// </summary>
    public float UpperTilt { get; set; }
    public float BendAngle { get; set; }
    /// <summary>
    /// Eased toward 1 while running and toward 0 otherwise. It feeds the animator Speed parameter
    /// and the movement step.
    /// </summary>
    public float Speed { get; set; }
    /// <summary>
    /// "WaterBottle" and "Health" are drunk and heal 20 at once; any other non-null name is thrown.
    /// </summary>
    public string PowerupName { get; set; }
    public bool IsActive { get { return isActive; } set { isActive = value; } }
    public Animator Animator { get { return animator; } }
    public Weapon Weapon { get { return weapon; } }

    /// <summary>
    /// Called each frame from BattlePlayerControllerKeyboard.Update. When the weapon cannot run,
    /// the running flag is not overwritten and keeps its previous value, which starts false.
    /// </summary>
    public void SetInput(float direction, bool isReloading, bool isRunning, bool isActionKeyDown, bool isSecondaryKeyDown)
    {
        dir = direction;
        this.isReloading = isReloading;

        if (weapon != null)
        {
            weapon.SetCrosshairActive(!isReloading);
            if (weapon.canRun) this.isRunning = isRunning;
        }

        this.isActionKeyDown = isActionKeyDown;
        this.isSecondaryKeyDown = isSecondaryKeyDown;

        // Only the owner's camera zooms: 30 while the action key is down and 50 otherwise. The
        // second argument is false while reloading.
        if (weapon != null && photonView.isMine)
            weapon.CameraFocus(isActionKeyDown ? 30 : 50, !isReloading);
    }

    public void Heal(int amount)
    {
        healthManager.Heal(amount);
    }

    /// <summary>
    /// Plays the sound for the part, then passes HealthManager the part's enum value, the weapon
    /// power, a random factor between 0.8 and 1.2, and the stun time. bodyPartName must be a
    /// BodyTriggers member name, because Enum.Parse in GetBodySound throws on any other.
    /// </summary>
    public void RecieveShot(string bodyPartName, float weaponPower, float stunTime = 0)
    {
        PlayOneShot(GetBodySound(bodyPartName));
        hitBodyPart = bodyPartName;
        healthManager.GetShot(
            EnumDesc<BodyTriggers>.GetValue(hitBodyPart), // Part that got shot
            weaponPower, // Power of weapon
            Random.Range(0.8f, 1.2f), // Damage dealt
            stunTime
            );
    }

    /// <summary>
    /// The head maps to HitAtHeadSound and any of the eight arm and leg parts to HitAtLimbsSound.
    /// Every other part falls back to getHit, which PlayOneShot keeps from overlapping itself.
    /// </summary>
    private AudioClip GetBodySound(string bodyPartName)
    {
        BodyTriggers aimedTarget = (BodyTriggers)System.Enum.Parse(typeof(BodyTriggers), bodyPartName);
        switch (aimedTarget)
        {
            case BodyTriggers.Head:
                return HitAtHeadSound;
            case BodyTriggers.LeftArm:
            case BodyTriggers.LeftForeArm:
            case BodyTriggers.RightArm:
            case BodyTriggers.RightForeArm:
            case BodyTriggers.RightLeg:
            case BodyTriggers.RightUpLeg:
            case BodyTriggers.LeftLeg:
            case BodyTriggers.LeftUpLeg:
                return HitAtLimbsSound;
            default:
                return getHit;
        }
    }

    /// <summary>
    /// Runs on the enemy client to replay a shot toward target. An empty part means a miss and uses
    /// "Default"; any named part uses "BodyTriggers". Damage is not applied here, because the
    /// shooter's client already called RecieveShot.
    /// </summary>
    [RPC]
    public void SetBulletDistination(Vector3 target, string part)
    {
        if (part == string.Empty)
            weapon.Shoot(target, "Default");
        else
            weapon.Shoot(target, "BodyTriggers");
    }

    /// <summary>
    /// Forces Idle, drops direction input, locks the owner's camera tilt and schedules Activate
    /// after activeAfter seconds. Unless stopSpine is true, isActive stays true, so Update keeps
    /// handling input and spine aiming during that time.
    /// </summary>
    [RPC]
    public void Deactivate(float activeAfter, bool stopSpine = false)
    {
        if (stopSpine) isActive = false;
        characterState = CharacterState.Idle;
        animator.SetBool(AnimatorHashes.DirectionInput, false);

        if (photonView.isMine)
            cameraControl.IsTiltLocked = true;

        Invoke("Activate", activeAfter);
    }

    /// <summary>
    /// Reached only through the Invoke in Deactivate; it undoes the tilt lock and re-enables input.
    /// </summary>
    private void Activate()
    {
        isActive = true;

        if (photonView.isMine)
            cameraControl.IsTiltLocked = false;
    }

    /// <summary>
    /// Works out the world rotation from the chest toward target. eulerAngles.x runs 0..360, so
    /// aiming 30 degrees up gives x = 330 and BendAngle = -320, which is the same rotation as 40. A
    /// level target gives 10.
    /// </summary>
    public void UpperSpineLookAt(Vector3 target)
    {
        if (animator.GetBool(AnimatorHashes.IsReloading) || !isActive) return;

        var relativePos = (target - upperSpine.position).normalized;
        var rotation = Quaternion.LookRotation(relativePos);

        BendAngle = -rotation.eulerAngles.x + 10;
        // The body's own yaw is taken off the target's world yaw: LateUpdate adds UpperTilt to the
        // chest's world yaw, which already holds it.
        UpperTilt = rotation.eulerAngles.y - myTransform.eulerAngles.y;
    }

    /// <summary>
    /// Update does nothing until this is called, because it returns early while weapon is null.
    /// </summary>
    public void AssignWeaponController(Weapon weapon)
    {
        this.weapon = weapon;
        this.weapon.player = this;

        // Mount weapon
        StoreItemMesh.Mount(weapon.gameObject, myTransform.gameObject, true);
    }

    public void AssignAnimatorController(RuntimeAnimatorController animCtrl)
    {
        animator.runtimeAnimatorController = animCtrl;
    }

    /// <summary>
    /// Creates the CameraTarget child here, so that Start on this same object can find it by name
    /// and pass it to the camera.
    /// </summary>
    private void Awake()
    {
        // Setup the camera target
        if (UseAsCameraTarget)
        {
            var cameraTarget = new GameObject("CameraTarget");
            cameraTarget.transform.parent = this.transform;
            cameraTarget.transform.localPosition = new Vector3(0, 2.2f, 0);
            cameraTarget.transform.localRotation = Quaternion.identity;
            cameraTarget.transform.localScale = Vector3.one;
        }
    }

    // Use this for initialization
    void Start()
    {
        myTransform = transform;
        healthManager = myTransform.GetComponent<HealthManager>();
        animator = myTransform.GetComponent<Animator>();

        upperSpine = Utils.FindChild(myTransform, "Chest");
        characterController = GetComponent<CharacterController>();
        powerupsPouch = myTransform.GetComponent<PowerupsPouch>();
        // Camera.main must exist when Start runs. cameraControl is null when the camera carries no
        // CameraControl.
        cameraControl = Camera.main.GetComponent<CameraControl>();

        // This AudioSource becomes the looping footstep source reached through the audio property.
        // FixComponents configures it, so it has to be added first.
        gameObject.AddComponent<AudioSource>();

        // Runs after the CharacterController lookup, so that a missing controller is added instead
        // of duplicated.
        FixComponents();

        // Assign camera's target
        Transform cameraTarget = Utils.FindChild(myTransform, "CameraTarget");

        if (cameraControl != null && photonView.isMine && cameraTarget != null)
        {
            cameraControl.Target = cameraTarget;
        }

        // isActive is only turned on once every reference above has been cached.
        isActive = true;
    }

    private void FixComponents()
    {
        if (characterController == null)
        {
            characterController = gameObject.AddComponent<CharacterController>();
        }

        // The capsule size is overwritten whether the controller was found or just added.
        characterController.center = new Vector3(0, 0.88f, 0);
        characterController.radius = 0.25f;
        characterController.height = 1.75f;

        // Looping suits the walk and run clips. One-shot sounds go through the separate _sfx
        // source so they do not replace them.
        audio.playOnAwake = false;
        audio.loop = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Every step below uses weapon, so nothing runs before AssignWeaponController.
        if (weapon == null) return; // Player is not ready yet

        Velocity = (myTransform.position - lastFramePosition) / Time.deltaTime;
        lastFramePosition = myTransform.position;

        // Layer 0 holds movement, shooting, reloading and hit states; layer 1 holds the throw and
        // drink states.
        int hashNameBase = animator.GetCurrentAnimatorStateInfo(0).nameHash;
        int hashNameLayer2 = animator.GetCurrentAnimatorStateInfo(1).nameHash;

        if (photonView.isMine) // Self player
        {
            // Owner input is handled only while active and not in a hit, head-shot, dying or
            // reload-end state. Otherwise the hit flags are cleared, so the animator can leave
            // those states.
            if (hashNameBase != AnimatorHashes.BaseGetShot
                && hashNameBase != AnimatorHashes.BaseHeadShot
                && hashNameBase != AnimatorHashes.BaseG22LockDying
                && hashNameBase != AnimatorHashes.BaseReloadEnd
                && isActive)
            {
                // The reload check runs first, because the moving and standing checks take its
                // result and the throw check takes the reload input.
                bool isReloadState = CheckForReloadingState(hashNameBase);
                bool isThrowState = CheckForThrowingState(hashNameLayer2, isReloading);
                CheckForMovingStates(isReloadState, isThrowState);
                // Standing shots are blocked while either reloading or in a throw or drink state.
                CheckForStandStates(isReloadState || isThrowState);
            }
            else
            {
                SwitchGetShotsOff(hashNameBase);
            }
            // Runs even in the blocked states above, so dying and hit states still reach
            // characterState.
            UpdateCharacterState(hashNameBase, hashNameLayer2);
        }
        else // Remote player
        {
            // Unlike the owner branch, reload-end and isActive are not checked here.
            if (hashNameBase != AnimatorHashes.BaseGetShot
                && hashNameBase != AnimatorHashes.BaseHeadShot
                && hashNameBase != AnimatorHashes.BaseG22LockDying)
            {
                CheckForRemotePlayerState();
            }
            else
            {
                SwitchGetShotsOff(hashNameBase);
            }
        }

        if (isActive && photonView.isMine)
        {
            // Aims at a point 100 units along the camera's forward direction, measured from the
            // world origin.
            UpperSpineLookAt(Camera.main.transform.forward * 100);
        }

        // Fix the transform y position
        if (myTransform.position.y > 0)
            myTransform.position = new Vector3(myTransform.position.x, 0, myTransform.position.z);
    }

    /// <summary>
    /// Runs after animation, so the yaw and roll offsets are applied on top of the pose the
    /// animator wrote this frame.
    /// </summary>
    private void LateUpdate()
    {
        upperSpine.rotation = Quaternion.Euler(
            upperSpine.eulerAngles.x,
            UpperTilt + upperSpine.eulerAngles.y,
            upperSpine.eulerAngles.z + BendAngle
        );
    }

    /// <summary>
    /// While reloading, it locks the camera, moves the magazine to the hand and zeroes the movement
    /// and shoot flags. Outside reloading it unlocks the camera, plugs the magazine back and marks
    /// bullet adding finished on every frame. Returns the reload input unchanged.
    /// </summary>
    private bool CheckForReloadingState(int hashName)
    {
        bool isReloadState = isReloading;
        animator.SetBool(AnimatorHashes.IsReloading, isReloadState);
        if (isReloadState)
        {
            cameraControl.IsLocked = true;
            weapon.MountMagazineToPlayerHand(transform);

            animator.SetBool(AnimatorHashes.DirectionInput, false);
            animator.SetBool(AnimatorHashes.Shoot, false);
            animator.SetFloat(AnimatorHashes.Direction, 0);
            animator.SetFloat(AnimatorHashes.Speed, 0);

            // The action key is a one-frame click, so each click can add one bullet. With
            // reloadTime 0.5 and the last attempt at 10.0, a click at 10.3 is ignored and one at
            // 10.6 is accepted.
            if (Time.time - _lastReloadAttempt > weapon.reloadTime && isActionKeyDown)
            {
                _lastReloadAttempt = Time.time;

                // Add 1 bullet to magazine
                if (weapon.Reload(1))
                {
                    animator.SetBool(AnimatorHashes.FinishAddingBullets, false);
                    // A bullet went in, so the add-bullet animation is requested. A false result
                    // means the magazine takes no more, so FinishAddingBullets ends the loop.
                    animator.SetBool(AnimatorHashes.ClickToReload, true);
                }
                else // End adding bullets to magazine
                {
                    animator.SetBool(AnimatorHashes.FinishAddingBullets, true);
                }
            }
            else if (hashName == AnimatorHashes.BaseG22AddBulletPause)
            {
                // Clearing ClickToReload in the pause state lets the next accepted click request
                // it again.
                animator.SetBool(AnimatorHashes.ClickToReload, false);
            }
        }
        else
        {
            cameraControl.IsLocked = false;

            weapon.PlugMagazineIntoWeapon();
            animator.SetBool(AnimatorHashes.FinishAddingBullets, true);
        }
        return isReloadState;
    }

    /// <summary>
    /// Check for powerup throwing and returns true if it is throwing state
    /// </summary>
    /// <returns><c>true</c>, if for throwing state was checked, <c>false</c> otherwise.</returns>
    /// <param name="hashName">Hash name.</param>
    /// <param name="isReloadState">If set to <c>true</c> is reload state.</param>
    private bool CheckForThrowingState(int hashName, bool isReloadState)
    {
        // A powerup needs the secondary key, no reload, and no earlier use.
        if (isSecondaryKeyDown && !isReloadState && !isPowerupUsed)
        {
            float timeForThrowOrDrink = 0;
            bool isDrinkPowerup = false;
            if (PowerupName == "WaterBottle" || PowerupName == "Health")
            {
                isDrinkPowerup = true;
                animator.SetBool(AnimatorHashes.Drink, true);
                timeForThrowOrDrink = weapon.timeToDrink;
                // Drinking heals at once on the press, before any animation has played.
                Heal(20);
            }
            else if (PowerupName != null)
            {
                animator.SetBool(AnimatorHashes.Throw, true);
                timeForThrowOrDrink = weapon.timeToThrow;
            }
            // The pouch is only used if layer 1 is not already in the throw or drink state.
            if (hashName != AnimatorHashes.ThrowThrow && hashName != AnimatorHashes.ThrowDrink)
            {
                powerupsPouch.Use(
                    PowerupName,
                    !animator.GetBool(AnimatorHashes.DirectionInput) ? 1 : SpeedBoostRatio,
                    timeForThrowOrDrink,
                    // Some powerups contains attached partical systems, so the weapon will use them, otherwise it will be used as throw and so the weapon will attach it as a particle
                    weapon.GetWeaponName() == "FlamesThrower" ? false : true);

                // just if not offline
                if (!PhotonNetwork.offlineMode)
                    photonView.RPC("OnRpcUsePowerup", PhotonSingleton<BattleManager>.Instance.EnemyPhotonPlayer, hashName, isDrinkPowerup);
            }
            // Set whether or not the pouch call above ran, so the press counts as the one use.
            isPowerupUsed = true;
        }
        else
        {
            animator.SetBool(AnimatorHashes.Drink, false);
            animator.SetBool(AnimatorHashes.Throw, false);
        }
        // Returns true while layer 1 plays throw or drink. Callers treat this as the throw state
        // that limits movement and blocks standing shots.
        if (hashName == AnimatorHashes.ThrowThrow || hashName == AnimatorHashes.ThrowDrink) return true;
        return false;
    }

    /// <summary>
    /// Mirrors the powerup on the enemy client's copy. It uses this copy's own PowerupName, not a
    /// sent one, and treats anything that is not a drink as a throw.
    /// </summary>
    [RPC]
    private void OnRpcUsePowerup(int hashName,bool drink)
    {
        float timeForThrowOrDrink = 0;
        if (drink)
        {
            animator.SetBool(AnimatorHashes.Drink, true);
            timeForThrowOrDrink = weapon.timeToDrink;
        }
        else
        {
            animator.SetBool(AnimatorHashes.Throw, true);
            timeForThrowOrDrink = weapon.timeToThrow;
        }

        if (hashName != AnimatorHashes.ThrowThrow && hashName != AnimatorHashes.ThrowDrink)
        {
            powerupsPouch.Use(
                PowerupName,
                !animator.GetBool(AnimatorHashes.DirectionInput) ? 1 : SpeedBoostRatio,
                timeForThrowOrDrink,
                // Some powerups contains attached partical systems, so the weapon will use them, otherwise it will be used as throw and so the weapon will attach it as a particle
                weapon.GetWeaponName() == "FlamesThrower" ? false : true);
        }
        // The drink and throw flags are cleared 0.1 s later, long enough for the animator to pick
        // them up.
        Invoke("SetThrowingAnimationsOff", 0.1f);
    }

    private void SetThrowingAnimationsOff()
    {
        animator.SetBool(AnimatorHashes.Drink, false);
        animator.SetBool(AnimatorHashes.Throw, false);
    }

    /// <summary>
    /// Handles a frame with sideways input and no reload: it sets the movement flags, eases Speed,
    /// switches footstep audio, fires while moving, and moves the controller. Standing or reloading
    /// frames only reset animator speed.
    /// </summary>
    private void CheckForMovingStates(bool isReloadState, bool isThrowState)
    {
        if (dir != 0 && !isReloadState)
        {
            // Cancels every pending SwitchDirectionInputOff queued by standing frames, so a brief
            // zero-input frame does not drop the walk.
            CancelInvoke("SwitchDirectionInputOff");
            animator.SetBool(AnimatorHashes.ShootFromStandPos, false);
            animator.SetBool(AnimatorHashes.DirectionInput, true);
            animator.SetFloat(AnimatorHashes.Direction, dir);
            animator.SetFloat(AnimatorHashes.Speed, Speed);

            if (isRunning && !isThrowState)
            {
                // Eases toward the target by deltaTime*5 of the gap; at 60 fps that is about 8%
                // per frame.
                Speed = Mathf.Lerp(Speed, 1, Time.deltaTime * 5);
                if (cameraControl != null) cameraControl.IsRunning = true;

                //sfx
                if (audio.clip != running || !audio.isPlaying)
                {
                    audio.clip = running;
                    audio.Play();
                }
            }
            else
            {
                // Throwing with a weapon that cannot run stops the walk flag and footsteps, and
                // returns before the move, so the character does not move that frame.
                if (isThrowState && !weapon.canRun)
                {
                    animator.SetBool(AnimatorHashes.DirectionInput, false);

                    //sfx
                    if (audio.clip != null && audio.isPlaying)
                    {
                        audio.clip = null;
                        audio.Stop();
                    }
                    return;
                }

                Speed = Mathf.Lerp(Speed, 0, Time.deltaTime * 5);
                if (cameraControl != null) cameraControl.IsRunning = false;

                //sfx
                if (audio.clip != walking || !audio.isPlaying)
                {
                    audio.clip = walking;
                    audio.Play();
                }
            }

            if (!isThrowState)
            {
                // Read before shooting, so the run and run-shooting states can be swapped at the
                // same point in the cycle.
                float presentNormalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

                if (isActionKeyDown)
                {
                    string bodyPart = string.Empty;
                    float timeToWait = 0;

                    // A non-empty bodyPart names the part hit. Damage goes to the
                    // enemy's controller here on the shooting client, with timeToWait as its stun
                    // time.
                    isShooting = weapon.Shoot(ref bodyPart, ref timeToWait);

                    // A non-empty part means the shot hit and damage has gone to the enemy. The
                    // part name is also sent in the RPC, so the enemy can replay hit or miss.
                    if (bodyPart != string.Empty)
                    {
                        EnemyController.RecieveShot(
                            bodyPart,
                            weapon.power,
                            timeToWait
                            );
                    }

                    if (isShooting)
                    {
                        // Callbacks client methods
                        if (!PhotonNetwork.offlineMode)
                            photonView.RPC("SetBulletDistination", PhotonSingleton<BattleManager>.Instance.EnemyPhotonPlayer, BulletDistination, bodyPart);

                        // Update local animation
                        animator.SetBool(AnimatorHashes.Shoot, isShooting);
                    }
                    else
                        animator.SetBool(AnimatorHashes.Shoot, false);

                    bodyPart = string.Empty;
                    timeToWait = 0;
                }
                else animator.SetBool(AnimatorHashes.Shoot, false);

                // Instead of blending between running and running-shooting, the target state is
                // played directly from the captured time advanced by Time.deltaTime.
                int transitionHash = animator.GetAnimatorTransitionInfo(0).nameHash;
                if (transitionHash == AnimatorHashes.RunShootingTransition)
                {
                    animator.Play(AnimatorHashes.BaseWalksAndRunsShooting, 0, presentNormalizedTime + Time.deltaTime);
                }
                else if (transitionHash == AnimatorHashes.ShootingRunTransition)
                {
                    animator.Play(AnimatorHashes.BaseWalksAndRuns, 0, presentNormalizedTime + Time.deltaTime);
                }
            }

            // fix speed while starfing
            if (Speed > 0.5f && !weapon.canRun)
            {
                // For weapons that cannot run, Speed above 0.5 snaps back to 0.
                Speed = 0;
            }

            // move
            characterController.Move(myTransform.rotation * new Vector3(dir * (Speed / weapon.weightFactor + speedBoostRatio) * 1.5f * Time.deltaTime, 0, 0));

            // The Move above steps along local x at dir*(Speed/weightFactor + speedBoostRatio)*1.5
            // units per second. For example, dir 1, Speed 0 and boost 1 gives 1.5 units/s.
            // Animator playback uses the same boost.
            animator.speed = speedBoostRatio;

        }
        else
        {
            animator.speed = 1;
        }
    }

    /// <summary>
    /// Called by Invoke 0.05 s after a standing frame, unless a moving frame cancels it first.
    /// </summary>
    private void SwitchDirectionInputOff()
    {
        animator.SetBool(AnimatorHashes.DirectionInput, false);
    }

    /// <summary>
    /// Handles a frame with no sideways input: it clears the movement flags, fires from the
    /// standing pose, and stops footsteps. The argument is true while reloading or throwing.
    /// </summary>
    private void CheckForStandStates(bool isReloadState)
    {
        if (dir == 0)
        {
            animator.SetFloat(AnimatorHashes.Direction, 0);
            
            // A new Invoke is queued on every standing frame. The delay lets a single zero-input
            // frame pass without dropping the walk flag.
            Invoke("SwitchDirectionInputOff", 0.05f);

            animator.SetBool(AnimatorHashes.Shoot, false);
            if (cameraControl != null) cameraControl.IsRunning = false;

            // Follows the same hit path as shooting on the move, but drives ShootFromStandPos
            // instead of Shoot.
            if (isActionKeyDown && !isReloadState)
            {
                string bodyPart = string.Empty;
                float timeToWait = 0;
                isShooting = weapon.Shoot(ref bodyPart, ref timeToWait);

                if (bodyPart != string.Empty)
                {
                    EnemyController.RecieveShot(
                        bodyPart,
                        weapon.power,
                        timeToWait
                        );
                }

                if (isShooting)
                {
                    if(!PhotonNetwork.offlineMode)
                    photonView.RPC("SetBulletDistination", PhotonSingleton<BattleManager>.Instance.EnemyPhotonPlayer, BulletDistination, bodyPart);
                    animator.SetBool(AnimatorHashes.ShootFromStandPos, isShooting);
                }


                bodyPart = string.Empty;
                timeToWait = 0;
            }
            else
                animator.SetBool(AnimatorHashes.ShootFromStandPos, false);

            // Fix the audio's clip
            if (audio.clip != null && audio.isPlaying)
            {
                audio.clip = null;
                audio.Stop();
            }
        }
    }

    /// <summary>
    /// Clears the GetShot or HeadShot flag once the animator is in the matching state, so the flag
    /// does not stay set after the state is reached.
    /// </summary>
    private void SwitchGetShotsOff(int hashName)
    {
        if (hashName == AnimatorHashes.BaseGetShot)
        {
            animator.SetBool(AnimatorHashes.GetShot, false);
        }
        else if (hashName == AnimatorHashes.BaseHeadShot)
        {
            animator.SetBool(AnimatorHashes.HeadShot, false);
        }
    }

    /// <summary>
    /// Maps the base-layer state hash to characterState; an unmatched hash leaves it unchanged.
    /// Dying and hit states also play their sounds, which PlayOneShot keeps from overlapping.
    /// </summary>
    private void UpdateCharacterState(int hashName, int hashName2)
    {
        if (hashName == AnimatorHashes.BaseG22LockDying)
        {
            characterState = CharacterState.Dying;

            audio.Stop();
            PlayOneShot(dying);
        }
        else if (hashName == AnimatorHashes.BaseGetShot)
        {
            characterState = CharacterState.GetShot;
            PlayOneShot(getHit);
        }
        else if (hashName == AnimatorHashes.BaseHeadShot)
        {
            characterState = CharacterState.GetHeadShot;
            PlayOneShot(getHit);
        }
        else if (hashName == AnimatorHashes.BaseIdle)
        {
            characterState = CharacterState.Idle;
        }
        else if (hashName == AnimatorHashes.BaseShoot)
        {
            characterState = CharacterState.Shooting;
        }
        else if (hashName == AnimatorHashes.BaseWalksAndRuns)
        {
            if (isActionKeyDown)
            {
                // dir 0 falls to the left branch here and below.
                if (dir > 0)
                {
                    characterState = CharacterState.StarfeRightShooting;
                }
                else
                {
                    characterState = CharacterState.StarfeLeftShooting;
                }
                isActionKeyUp = false;
                // Because the action key is down for only one frame, this hold keeps the shooting
                // strafe state for 0.1 s after each shot.
                Invoke("SetActionKeyUp", 0.1f);
            }
            else if (isActionKeyUp)
            {
                if (dir > 0)
                {
                    characterState = CharacterState.StrafeRight;
                }
                else
                {
                    characterState = CharacterState.StrafeLeft;
                }
            }
        }
        else if (hashName == AnimatorHashes.BaseReloadStart)
        {
            characterState = CharacterState.ReloadingStart;
        }
        else if (hashName == AnimatorHashes.BaseG22AddBullet)
        {
            characterState = CharacterState.Reloading;
        }
        else if (hashName == AnimatorHashes.BaseG22AddBulletPause)
        {
            characterState = CharacterState.ReloadingPause;
        }
        else if (hashName == AnimatorHashes.BaseReloadEnd)
        {
            characterState = CharacterState.ReloadingEnd;
        }
    }

    private void SetActionKeyUp()
    {
        // Drops any other queued calls, so a single reset ends the hold.
        CancelInvoke("SetActionKeyUp");
        isActionKeyUp = true;
    }

    /// <summary>
    /// Sets five base-layer flags at once, so each remote state below fully defines them.
    /// </summary>
    private void UpdateAnimatorParameters(bool finishAddingBullet, bool isReloading, bool shootFromStandPosition, bool directionInput, bool shoot)
    {
        animator.SetBool(AnimatorHashes.FinishAddingBullets, finishAddingBullet);
        animator.SetBool(AnimatorHashes.IsReloading, isReloading);
        animator.SetBool(AnimatorHashes.ShootFromStandPos, shootFromStandPosition);
        animator.SetBool(AnimatorHashes.DirectionInput, directionInput);
        animator.SetBool(AnimatorHashes.Shoot, shoot);
    }

    /// <summary>
    /// Rebuilds animator flags on a remote copy from characterState. Strafe states give direction
    /// -1 or 1, and while moving the animator plays at speedBoostRatio.
    /// </summary>
    private void CheckForRemotePlayerState()
    {
        float playerDir = 0;
        if (characterState == CharacterState.StrafeLeft || 
            characterState == CharacterState.StarfeLeftShooting)
        {
            playerDir = -1;
        }
        else if (characterState == CharacterState.StrafeRight || 
            characterState == CharacterState.StarfeRightShooting)
        {
            playerDir = 1;
        }

        if (playerDir != 0)
        {
            animator.speed = speedBoostRatio;
        }
        else
        {
            animator.speed = 1;
        }

        if (characterState == CharacterState.Idle)
        {
            UpdateAnimatorParameters(true, false, false, false, false);

            animator.SetFloat(AnimatorHashes.Direction, playerDir);
        }
        else if (characterState == CharacterState.Shooting)
        {
            UpdateAnimatorParameters(true, false, true, false, false);
        }
        else if (characterState == CharacterState.StrafeLeft ||
            characterState == CharacterState.StrafeRight)
        {
            UpdateAnimatorParameters(true, false, false, true, false);

            animator.SetFloat(AnimatorHashes.Speed, Speed);
            animator.SetFloat(AnimatorHashes.Direction, playerDir);
        }
        else if (characterState == CharacterState.StarfeLeftShooting ||
            characterState == CharacterState.StarfeRightShooting)
        {
            UpdateAnimatorParameters(true, false, false, true, true);

            animator.SetFloat(AnimatorHashes.Speed, Speed);
            animator.SetFloat(AnimatorHashes.Direction, playerDir);

        }
        else if (characterState == CharacterState.ReloadingStart)
        {
            UpdateAnimatorParameters(true, true, false, false, false);

            weapon.MountMagazineToPlayerHand(transform);
        }
        else if (characterState == CharacterState.Reloading)
        {
            UpdateAnimatorParameters(false, true, false, false, false);

            // Adds one bullet to this copy's weapon on every frame spent in Reloading, and sets
            // ClickToReload to the negation of the result.
            animator.SetBool(AnimatorHashes.ClickToReload, !weapon.Reload(1));
        }
        else if (characterState == CharacterState.ReloadingPause)
        {
            UpdateAnimatorParameters(false, true, false, false, false);

            animator.SetBool(AnimatorHashes.ClickToReload, false);
        }
        else if (characterState == CharacterState.ReloadingEnd)
        {
            UpdateAnimatorParameters(true, false, false, false, false);

            weapon.PlugMagazineIntoWeapon();
        }
        else if (characterState == CharacterState.Dying)
        {
            audio.Stop();
            PlayOneShot(dying);
        }

    }

    /// <summary>
    /// dying and getHit are skipped while their last play is still running; their flags are cleared
    /// after the clip's length. Other clips always play. The sound source follows the character's
    /// position.
    /// </summary>
    private void PlayOneShot(AudioClip clip)
    {
        // just one time play for some sounds
        if (clip == dying && isDyingPlaying || clip == getHit && isGetHitPlaying) return;

        // do if there is any sfx attached
        if (_sfx == null)
        {
            _sfx = new GameObject("Sfx_" + gameObject.name, typeof(AudioSource)).audio;
            _sfx.transform.parent = transform;
            // 128 is the middle of AudioSource's 0..256 priority range.
            _sfx.priority = 128;
        }

        _sfx.transform.position = transform.position;
        _sfx.PlayOneShot(clip);

        if (clip == dying)
        {
            isDyingPlaying = true;
            Invoke("SetIsDyingPlayingOff", clip.length);
        }
        else if (clip == getHit)
        {
            isGetHitPlaying = true;
            Invoke("SetIsGetHitPlayingOff", clip.length);
        }
    }

    private void SetIsDyingPlayingOff()
    {
        isDyingPlaying = false;
    }

    private void SetIsGetHitPlayingOff()
    {
        isGetHitPlaying = false;
    }
}
