/*
 * Gathers horizontal, run, fire, reload and powerup input each frame and passes it to
 * BattlePlayerController.SetInput. With selfControl it reads the keyboard. Otherwise it eases
 * toward the Direction and IsRunning values set from outside, while fire, reload and powerup still
 * come from the local mouse and device.
 */
using UnityEngine;

public class BattlePlayerControllerKeyboard : MonoBehaviour
{
    public bool selfControl; // For remote player no self control is required

    private BattlePlayerController _battlePlayerController;
    private CameraControl _cameraControl;

    /// <summary>
    /// The smoothed direction actually sent to the controller. Direction is only the remote target.
    /// </summary>
    private float _direction;

    // GUI Cheat
    private float _sliderVal = 1;

    public float Direction { get; set; }
    public bool IsRunning { get; set; }
    public bool IsSecondaryKeyDown { get; set; }
    public bool IsInReloading { get; private set; }
    public bool IsShootLocked { get; set; }

    void Start()
    {
        _battlePlayerController = transform.GetComponent<BattlePlayerController>();
        _cameraControl = FindObjectOfType(typeof (CameraControl)) as CameraControl;
    }

    // Update is called once per frame
    void Update()
    {
        bool isRunning;
        if (selfControl)
        {
            if (Input.anyKey)
            {
                // Eases by deltaTime*10 of the gap (about 17% per frame at 60 fps), then snaps
                // values under 0.05 to 0.
                _direction = Mathf.Lerp(_direction, Input.GetAxis("Horizontal"), Time.deltaTime * 10);
                _direction = Mathf.Abs(_direction) < 0.05f ? 0 : _direction;
            }
            else // Went through an impulse
            {
                // With no key held, the raw axis is used, so release is not smoothed.
                _direction = Input.GetAxis("Horizontal");
            }
            isRunning = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }
        else // Control is remote that way will receive input from network
        {
            _direction = Mathf.Lerp(_direction, Direction, Time.deltaTime * 10);
            _direction = Mathf.Abs(_direction) < 0.05f ? 0 : _direction;
            isRunning = IsRunning;
        }

        bool isActionKeyDown = Input.GetMouseButtonDown(0);
        bool isReloading = false;

        // Reloading is derived from device tilt: acceleration y above -0.3. It is overridden to
        // false while the camera's tilt or reloading lock is on.
        isReloading = Input.acceleration.y > -0.3f;

        if (_cameraControl != null)
        {
            if (_cameraControl.IsTiltLocked || _cameraControl.IsReloadingLocked)
            {
                isReloading = false;
            }
        }

        IsInReloading = isReloading;

        RaycastHit hit;
        // A click on a GUI-layer sprite named "powerup_on" becomes the secondary key and cancels
        // firing for that frame.
        if (isActionKeyDown && Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(Input.mousePosition),out hit,float.PositiveInfinity,1 << LayerMask.NameToLayer("GUI")))
        {
            UISprite sprite = hit.collider.GetComponent<UISprite>();

            if (sprite != null && sprite.spriteName == "powerup_on")
            {
                IsSecondaryKeyDown = true;
            }
        }
        if (IsSecondaryKeyDown) isActionKeyDown = false;

        // While shooting is locked, the click only passes during reloading, where it adds bullets.
        isActionKeyDown &= !IsShootLocked || isReloading
            ; // if locked we have to make sure it's not shootable


        _battlePlayerController.SetInput(
            _direction,
            isReloading,
            isRunning,
            isActionKeyDown,
            IsSecondaryKeyDown
            );
        // Cleared after each send, so a powerup press lasts one frame.
        IsSecondaryKeyDown = false;
    }


    void _OnGUI()
    {
        _sliderVal = GUI.HorizontalSlider(new Rect(10, Screen.height - 20, 200, 30), _sliderVal, 1, 2);
        GUI.Label(new Rect(215, Screen.height - 23, 150, 30), "Player Speed Boost");

        _battlePlayerController.SpeedBoostRatio = _sliderVal;

        if (GUI.Button(new Rect(Screen.width - 110, 10, 100, 30), "Reset"))
        {
            UnitySingleton<SceneTraversal>.Instance.RestartCurrentScene();
        }
    }

}
