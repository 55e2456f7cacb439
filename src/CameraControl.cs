/*
 * Places the camera each frame around a pivot that follows the target. Yaw and pitch come from
 * smoothed device tilt, recoil offsets and running jitter, or from a short forced look-at point,
 * and the camera then sits `distance` behind the pivot along that rotation. `Target` must be
 * assigned before anything else, because its setter creates the pivot that `LateUpdate`,
 * `MoveTargetTo` and `ResetTarget` use. Those two methods and `CameraFocus` each move only a
 * frame-scaled fraction of the way, so they must be called every frame to converge.
 */
using UnityEngine;
using System.Collections;

public class CameraControl: MonoBehaviour {

    #region Property

    public Transform Target {
        get { return target;  }
        set {
            target = value;

            // Creates a child pivot at the target's pose. Aiming moves this pivot, not the target,
            // and it still follows the target as its parent.
            activeTarget = new GameObject("activeTarget").transform;
            activeTarget.position = target.position;
            activeTarget.rotation = target.rotation;
            activeTarget.parent = target;
        }
    }

    public Vector3 ForceLookAt {
        get; set;
    }

    public bool IsRunning {
        get; set;
    }

    public bool IsTiltLocked;

    public bool IsReloadingLocked;

    #endregion

    #region Fields

    public float distance = 10f;
    public float xSpeed = 5f;
    public float ySpeed = 2.4f;

    public int yMinLimit = -20;
    public int yMaxLimit = 80;
    public int xMaxLimit = 35;

    private bool isActive = true;
    private int sign;
    private float vRecoil;
    private float hRecoil;
    private float x = 0f;
    private float y = 0f;
    private float round;
    private Vector2 random;

    // the game object the camera follows
    private Transform target;
    private Transform activeTarget;

    private Vector3 _lastAccel = Vector3.zero;
    #endregion

    #region Fields

    public bool IsLocked {
        get; set;
    }

    public bool Enabled {
        get; set;
    }

    public float RecoilRatio { get; set; }

    #endregion

    void Start() {

        IsTiltLocked = false;
        RecoilRatio = 1;

        Screen.showCursor = true;

        Vector3 angles = transform.eulerAngles;
        // `x` holds yaw and `y` holds pitch, in degrees, so the first frame starts from the
        // camera's scene orientation.
        x = angles.y;
        y = angles.x;

        if (rigidbody)
            rigidbody.freezeRotation = true;

        if (Settings.InvertY)
            ySpeed *= -1;

        Enabled = true;
    }

    void LateUpdate() {
        if (!Enabled)
            return;

        // Does nothing until `Target` has been set. While `IsLocked` is true the camera keeps its
        // last pose.
        if (target && !IsLocked) {
            Quaternion rotation;
            Vector3 negDistance;

            if (isActive) {
                if (ForceLookAt == Vector3.zero) {
                    if (!IsTiltLocked) {
                        // Low-pass filters the accelerometer. At 60 fps, `deltaTime*4` is about
                        // 0.067, so each frame covers that share of the gap to the new reading.
                        var acceleration = Vector3.Lerp(_lastAccel, Input.acceleration, Time.deltaTime * 4);
                        _lastAccel = acceleration;
                        // necessary since acceleration is a tri-state vector {0, 0, 0} and causes problems
                        if (acceleration.sqrMagnitude > 0) {
                            // The sideways tilt maps to yaw. For example, `acceleration.x` = 0.225
                            // gives 0.5, which times `xMaxLimit` 35 gives 17.5 degrees. Any tilt
                            // past ±0.45 saturates at ±35.
                            x = Mathf.Clamp(acceleration.x / 0.45f, -1.0f, 1.0f) * xMaxLimit;
                            y = Mathf.Clamp((Mathf.Abs(acceleration.y) - 0.5f) * 2, 0, 1);

                            if (Settings.InvertY)
                                y = 1 - y;

                            y = Mathf.Lerp(yMinLimit, yMaxLimit, y);
                        }
                    }

                    // Recoil is added after the tilt mapping, so it offsets the aim without being
                    // filtered. `sign` of -1, 0 or 1 picks the kick direction, and 0 cancels it.
                    x = Utils.ClampAngle(x + (hRecoil * sign / 4 * RecoilRatio), -xMaxLimit, xMaxLimit);
                    y = Utils.ClampAngle(y + vRecoil * RecoilRatio, yMinLimit, yMaxLimit); // vertical plane

                    if (IsRunning) {
                        // Draws a new jitter target every 0.1 s, inside a circle of radius 2
                        // degrees. Each frame then eases a `deltaTime*5` share of that offset onto
                        // yaw and pitch.
                        if (Time.time - round >= 0.1f) {
                            round = Time.time;
                            random = Random.insideUnitCircle * 2;
                        }
                        x = Mathf.Lerp(x, x + random.x, Time.deltaTime * 5);
                        y = Mathf.Lerp(y, y + random.y, Time.deltaTime * 5);
                    }
                } else {
                    // Turns the camera toward `ForceLookAt` and reads the result back into yaw and
                    // pitch. When the forced look ends, the normal path continues from there.
                    var lookAtRotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(ForceLookAt - transform.position), Time.deltaTime * 10);

                    x = lookAtRotation.eulerAngles.y;
                    // Euler yaw is in the range 0..360. This shifts it into -180..180, so that for
                    // example 350 becomes -10, matching the signed range the tilt branch uses.
                    x = x > 180 ? x - 360 : x;

                    y = lookAtRotation.eulerAngles.x;

                    // The check keeps only one reset pending, so the forced look ends about 0.5 s
                    // after its first frame instead of being pushed back every frame.
                    if (!IsInvoking("ResetForceLookAt"))
                        Invoke("ResetForceLookAt", 0.5f);
                }

                // set camera rotation
                rotation = Quaternion.Euler(y + activeTarget.eulerAngles.x, x + activeTarget.eulerAngles.y, 0);

                // calculate the desired distance
                negDistance = new Vector3(0.0f, 0.0f, -distance);
            } else {
                // While `MoveTargetTo` has made the camera inactive, the camera takes the pivot's
                // rotation directly and ignores tilt and recoil.
                rotation = activeTarget.rotation;
                negDistance = new Vector3(0.0f, 0.0f, -distance);
            }

            // set camera rotation
            transform.rotation = rotation;

            // set camera position
            transform.position = rotation * negDistance + activeTarget.position;
        }
    }

    /// <summary>
    /// Clearing to zero makes `LateUpdate` use the tilt-driven path again, because zero means no
    /// forced point.
    /// </summary>
    void ResetForceLookAt() {
        ForceLookAt = Vector3.zero;
    }

    /// <summary>
    /// Used to smoothly move the target object (default aim)
    /// </summary>
    public void MoveTargetTo(Vector3 pos, Quaternion rot) {
        isActive = false;
        // Eases the distance toward 1 and the pivot toward `pos`/`rot` by `deltaTime*5` per call.
        // Only repeated calls reach the goal.
        distance = Mathf.Lerp(distance, 1, Time.deltaTime * 5);
        activeTarget.position = Vector3.Lerp(activeTarget.position, pos, Time.deltaTime * 5);
        activeTarget.rotation = Quaternion.Lerp(activeTarget.rotation, rot, Time.deltaTime * 5);
    }

    public void ResetTarget() {
        isActive = true;
        // Restores tilt control and eases the distance toward 3 and the pivot back onto the
        // target's pose. Like `MoveTargetTo`, it has to be called repeatedly.
        distance = Mathf.Lerp(distance, 3, Time.deltaTime * 5);
        activeTarget.position = Vector3.Lerp(activeTarget.position, target.position, Time.deltaTime * 5);
        activeTarget.rotation = Quaternion.Lerp(activeTarget.rotation, target.rotation,  Time.deltaTime * 5);
    }

    public void Recoil(float weaponRecoil, bool vertical = true) {
        // `Random.Range` on ints excludes the upper bound, so `sign` is -1, 0 or 1.
        sign = Random.Range(-1, 2); // signal for horizontal lerp ( -1 left, 0 none, 1 right )

        // Cancels any running recoil. The next one starts from whatever offset the cancelled one
        // left.
        StopAllCoroutines();

        if (vertical)
            StartCoroutine("VerticalLerpRecoil", weaponRecoil);
        else 
            StartCoroutine("HorizontalLerpRecoil", weaponRecoil);
    }

    IEnumerator VerticalLerpRecoil(float weaponRecoil) {
        // First the offset is driven toward `-weaponRecoil`, then toward `weaponRecoil` minus
        // 0..0.3, and then it snaps to 0. For example, with `weaponRecoil` = 2 the offset goes to
        // about -2, then to 1.7..2, then to 0. At 60 fps, `deltaTime*30` closes half the gap each
        // frame.
        while (vRecoil > -weaponRecoil + .01f) {
            vRecoil = Mathf.Lerp(vRecoil, -weaponRecoil, Time.deltaTime * 30);
            yield return 1;
        }

        var random = Random.Range(0, 0.3f);

        while (vRecoil < weaponRecoil - random - .01f) {
            vRecoil = Mathf.Lerp(vRecoil, weaponRecoil - random, Time.deltaTime * 30);
            yield return 1;
        }

        vRecoil = 0;
    }

    IEnumerator HorizontalLerpRecoil(float weaponRecoil) {
        while (hRecoil > -weaponRecoil + .01f) {
            hRecoil = Mathf.Lerp(hRecoil, -weaponRecoil, Time.deltaTime * 30);
            yield return 1;
        }

        var random = Random.Range(0, 0.3f);

        while (hRecoil < weaponRecoil - random - .01f) {
            hRecoil = Mathf.Lerp(hRecoil, weaponRecoil - random, Time.deltaTime * 30);
            yield return 1;
        }

        hRecoil = 0;
    }


    /// <summary>
    /// Used to smoothly zoom 
    /// </summary>
    public void CameraFocus(float targetFov) {
        // Moves the main camera's field of view a `deltaTime*5` fraction toward `targetFov` on
        // each call.
        Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, targetFov, Time.deltaTime * 5);
    }

}
