/*
 * Turns keyboard, mouse, gamepad or touch input into run, look, kick and shot values on
 * Player.Input on every physics step, then places the main camera behind the player. Walk keeps
 * the turn in InputRotation and the camera pitch in CameraUp. Each Walk call starts a setCamera
 * coroutine, which waits for the next fixed update and then eases CameraAngle toward InputAngle.
 * On mobile, a timer counts idle time so that a finger hint can be shown and later dismissed by a
 * touch drag. Start must run ResetController first so that the input turn begins at the object's
 * own rotation.
 */
using System.Collections;
using UnityEngine;

public class Controller : MonoBehaviour
{
    [HideInInspector]
    public Player Player;
    protected const float RotationSpeedTurn = 100;
    protected const float RotationSpeedUp = 33;
    protected float InputAngle;
    protected float CameraAngle;
    protected float CameraSmooth;
    protected float CurrentCameraVelocity;
    protected float CameraUp = 25;
    public Quaternion InputRotation;
    protected GUIManager GuiManager;
    public AnimationCurve CameraShake;
    [HideInInspector]
    public float CameraShakeTime;
    public bool Mouse = true;
    public bool KickLast;
    public bool ShotLast;
    public bool FingerShowNeeded;

    public float NoFingerAction;

    // Joystick Look Goal
    protected bool LastUseJoystick;
    protected bool JoystickHasLookAxis;
    protected Quaternion JoystickLookTarget;
    protected float JoystickDiff;
    protected float JoystickDiffVel;

    // Use this for initialization
    private void Start()
    {
        Player = GetComponent<Player>();
        GuiManager = FindObjectOfType<GUIManager>();
        ResetController();
        // The shake only plays while this is below 0.15, so a large start value keeps the camera
        // still until other code sets it back to 0.
        CameraShakeTime = 1000;

        // Disable Mouse on smartphones (only finger)
        if (Crossplattform.isMobile)
        {
            Mouse = false;
        }

        // The finger hint is needed only on mobile, and only while the save file says it has not
        // been shown yet.
        FingerShowNeeded = Crossplattform.isMobile && !SaveGame.Instance.FingerShown;
        NoFingerAction = 0;
    }

    private void FixedUpdate()
    {
        CameraShakeTime += Time.fixedDeltaTime;
        
        Walk();
        Shoot();

        if (FingerShowNeeded) {
            NoFingerAction += Time.fixedDeltaTime;
        }

        // Once more than 10 seconds of fixed steps have passed, ShowFinger is called on every step
        // until a touch drag in Walk resets the timer.
        if (NoFingerAction > 10)
        {
            GuiManager.ShowFinger();
        }
    }

    private void Shoot()
    {
        bool kick = false;
        if (!Crossplattform.isMobile)
        {
            kick = (Input.GetButton("Jump") || Input.GetButton("Fire1") || Input.GetMouseButton(0));
        } else
        {
            kick = GuiManager.Button.Pressed;
        }
        // The shot is read from buttons on every platform, mobile included.
        bool shot = Input.GetButton("Fire2") || Input.GetMouseButton(1);

        // This detects a rising edge: Kick is true only on the step where the button goes from up
        // to down, so holding it gives one kick.
        Player.Input.Kick = !KickLast && kick;
        KickLast = kick;

        Player.Input.Shot = !ShotLast && shot;
        ShotLast = shot;
    }

    private void Walk()
    {
        Vector3 impulse;
        Vector2 lookDistance = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
        // Look axes replace mouse movement, scaled by 3. JoystickHasLookAxis is only ever set to
        // true here, so it stays on from then on.
        if (Input.GetAxis("LookHorizontal") != 0 || Input.GetAxis("LookVertical") != 0)
        {
            lookDistance = new Vector2(Input.GetAxis("LookHorizontal"), Input.GetAxis("LookVertical")) * 3;
            JoystickHasLookAxis = true;
        }

        if (Input.GetAxis("JoystickHorizontal") != 0 || Input.GetAxis("JoystickVertical") != 0)
        {
            LastUseJoystick = true;
        }

        // This runs after the joystick check, so if both devices move in the same step, the
        // keyboard wins and LastUseJoystick ends up false.
        if (Input.GetAxis("KeyboardHorizontal") != 0 || Input.GetAxis("KeyboardVertical") != 0)
        {
            LastUseJoystick = false;
        }

        // While the cursor is not locked, every look input is dropped, including the look axes.
        if (Cursor.lockState != CursorLockMode.Locked)
        {
            lookDistance = Vector2.zero;
        }

        if (Crossplattform.isMobile)
        {
            // A touch drag made after the hint has been showing for over 10 seconds hides the hint
            // for good.
            if (GuiManager.TouchField.TouchDistFixedUpdate.magnitude > 0 && NoFingerAction > 10)
            {
                NoFingerAction = 0;
                FingerShowNeeded = false;
                GuiManager.HideFinger();
            }
            // A horizontal drag turns the yaw. For example, a drag of x = 20 with a step of 0.02
            // gives 20 / 10 * 100 * 0.02 = 4 degrees.
            InputRotation *= Quaternion.AngleAxis(GuiManager.TouchField.TouchDistFixedUpdate.x / 10 * RotationSpeedTurn * Time.fixedDeltaTime, Vector3.up);
            // Movement is relative to the facing and adds the keyboard axes to the on-screen
            // joystick.
            impulse = InputRotation * ((Vector3.forward * (Input.GetAxis("Vertical") + GuiManager.Joystick.AxisNormalized.y)) + (Vector3.right * ((Input.GetAxis("Horizontal") + GuiManager.Joystick.AxisNormalized.x))));

            CameraUp -= GuiManager.TouchField.TouchDistFixedUpdate.y / 8 * Time.fixedDeltaTime * RotationSpeedUp;
            CameraUp = Mathf.Clamp(CameraUp, -360, 360);
            CameraSmooth = 0.01f;
        } else
        {
            Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            InputRotation *= Quaternion.AngleAxis(lookDistance.x * RotationSpeedTurn * Time.fixedDeltaTime, Vector3.up);
            impulse = InputRotation * move;

            CameraUp -= lookDistance.y * Time.fixedDeltaTime * RotationSpeedUp;
            CameraUp = Mathf.Clamp(CameraUp, -360, 360);
            CameraSmooth = 0.01f;
            // If a stick is moving the player and there is no look axis, the facing turns toward
            // the direction of movement.
            if (LastUseJoystick && !JoystickHasLookAxis)
            {
                float angle = Quaternion.Angle(InputRotation, JoystickLookTarget);
                if (angle > 5)
                {
                    // The target fraction 90 * dt / angle turns the facing at about 90 degrees per
                    // second. For example, with dt = 0.02 and a 45 degree gap, it gives 0.04 per
                    // step, smoothed over 0.2 s.
                    JoystickDiff = Mathf.SmoothDamp(JoystickDiff, 90 * Time.fixedDeltaTime / angle, ref JoystickDiffVel, 0.2f);
                    InputRotation = Quaternion.Slerp(InputRotation, JoystickLookTarget, JoystickDiff);
                }

                
                if (impulse.magnitude > 0.1f)
                {
                    // The target is updated after the slerp from this step's impulse, and only
                    // when the stick is pushed past 0.1.
                    JoystickLookTarget = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.forward, impulse, Vector3.up), Vector3.up);
                }
            }
        }

        // A full diagonal such as (1, 0, 1) has a length of about 1.41 and is cut to 1, while
        // smaller analog values stay as they are.
        if (impulse.magnitude > 1)
        {
            impulse.Normalize();
        }
        Player.Input.RunX = impulse.x;
        Player.Input.RunZ = impulse.z;

        // change Camera
        // adjust CameraAngle to360 starting angle
        InputAngle = Vector3.SignedAngle(Vector3.forward, InputRotation * Vector3.forward, Vector3.up);
        // CameraAngle is shifted by whole turns until it is within 180 degrees of InputAngle. For
        // example, with 170 and -170 it becomes -190, so the smoothing moves 20 degrees instead of
        // 340.
        while (Mathf.Abs(CameraAngle - InputAngle) > Mathf.Abs(CameraAngle - 360 - InputAngle))
        {
            CameraAngle -= 360;
        }

        while (Mathf.Abs(CameraAngle - InputAngle) > Mathf.Abs(CameraAngle + 360 - InputAngle))
        {
            CameraAngle += 360;
        }

        // InputRotation is rebuilt as a pure yaw, which drops any tilt taken over from the
        // transform.
        InputRotation = Quaternion.AngleAxis(InputAngle, Vector3.up);

        // LookDirection
        var lookDirection = InputRotation * Vector3.forward;
        Player.Input.LookX = lookDirection.x;
        Player.Input.LookZ = lookDirection.z;
        // In joystick auto-turn mode the look follows the movement, so standing still gives a zero
        // look vector.
        if (LastUseJoystick && !JoystickHasLookAxis) {
            Player.Input.LookX = impulse.x;
            Player.Input.LookZ = impulse.z;
        }

        // One coroutine is started per fixed step, and each one waits one fixed update before it
        // moves the camera.
        StartCoroutine(setCamera());
    }

    IEnumerator setCamera()
    {
        // The camera is not moved while the FlyController object is active.
        if (this.Player.GameManager.FlyController.gameObject.activeSelf)
        {
            yield break;
        }
        yield return new WaitForFixedUpdate();

        // The smoothing time is 0.01 s and the speed is capped at 2000 degrees per second.
        CameraAngle = Mathf.SmoothDamp(CameraAngle, InputAngle, ref CurrentCameraVelocity, CameraSmooth, 2000, Time.fixedDeltaTime);
        // This stricter range of -10 to 85 overrides the ±360 clamp in Walk, so the stored pitch
        // stays within it.
        CameraUp = Mathf.Clamp(CameraUp, -10, 85);

        var turnRotation = Quaternion.AngleAxis(CameraAngle, Vector3.up);
        var upRotation = Quaternion.AngleAxis(CameraUp, turnRotation * Vector3.right);

        var lookAt = new Vector3(0, 2, 0);
        Vector3 up = Vector3.up;

        // For 0.15 s after CameraShakeTime is reset, the up vector tilts left by the curve value
        // at the normalized time.
        if (CameraShakeTime < 0.15f)
        {
            up += Vector3.left * CameraShake.Evaluate(CameraShakeTime / 0.15f);
        }

        // The camera sits 10 units back along the view direction from a point 2 units above the
        // player.
        Camera.main.transform.position = transform.position + lookAt - (upRotation * turnRotation * Vector3.forward) * 10;
        Camera.main.transform.rotation = Quaternion.LookRotation(transform.position + lookAt - Camera.main.transform.position, up);

    }

    internal void ResetController()
    {
        InputRotation = transform.rotation;
    }
}
