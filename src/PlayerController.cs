/*
 * Base component for a networked player avatar whose body follows a separate VR camera rig. Start
 * registers the avatar with the game controller under its slot, and Init must then be given the
 * rig so its camera, forward-direction and crosshair parts can be found. Until Init runs,
 * LateUpdate does nothing. CheckControlScheme sets up the rig for the chosen scheme and records a
 * yaw offset and a starting yaw. On the owning client only, LateUpdate uses those each frame to
 * steer the camera yaw. Subclasses use SetAnimation, CanAttack and the shared state names to drive
 * animations and attacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
    public static int CONTROL_SCHEME_MOUSE_BODY = 0;
    public static int CONTROL_SCHEME_BODY_FOLLOW = 1;

    public int controlScheme = CONTROL_SCHEME_BODY_FOLLOW;
    public int slot = 0;

    public float attackTime = 1.0f;
    public float attackRange = 1.0f;

    protected static string STATE_IDLE = "Idle";
    protected static string STATE_WALKING = "Walking";
    protected static string STATE_WALKING_BACKWARDS = "WalkingBackwards";
    protected static string STATE_RUNNING = "Running";
    protected static string STATE_RUNNING_BACKWARDS = "RunningBackwards";
    protected static string STATE_STRAFING_LEFT = "StrafingLeft";
    protected static string STATE_RUNNING_STRAFING_LEFT = "RunningStrafingLeft";
    protected static string STATE_STRAFING_RIGHT = "StrafingRight";
    protected static string STATE_RUNNING_STRAFING_RIGHT = "RunningStrafingRight";
    protected static string STATE_ATTACKING = "Attacking";
    protected static string STATE_PETRIFIED1 = "Petrified1";
    protected static string STATE_PETRIFIED2 = "Petrified2";
    protected static string STATE_DEAD = "Death";

    /// <summary>
    /// Holds the schemes that F2 cycles through; Start fills it with only the mouse-body scheme.
    /// </summary>
    protected List<int> _controlSchemes = null;
    protected Quaternion _headRotationOffset = Quaternion.identity;
    protected float _bodyRotationSpeed = 3.0f;
    /// <summary>
    /// Yaw offset between camera rig and body, set by CheckControlScheme and subtracted whenever
    /// LateUpdate sets the camera yaw.
    /// </summary>
    protected float _cameraOffset;
    protected GameObject _controller;
    protected Transform _headTransform;
    protected Transform _headTransformTarget;
    protected Transform _forwardDirection;
    protected OVRCameraController _cameraControllerScript;
    protected float _initialRotation;
    /// <summary>
    /// Body yaw in degrees; the mouse scheme adds mouse X to it each frame, and subclasses apply it
    /// to the body.
    /// </summary>
    protected float _yRotation;
    protected float _lastAttackTime;

    protected Animation _animation;
    protected string _currentState = null;

    protected Vector3 _lastPosition = Vector3.zero;

    protected bool _TEMPDEBUG = true;

    public AudioSource soundController;

    // Use this for initialization
    public virtual void Start()
    {
        _controlSchemes = new List<int>();
        _controlSchemes.Add(CONTROL_SCHEME_MOUSE_BODY);
        // Starting the cooldown here means the first attack is allowed only attackTime seconds
        // after Start.
        _lastAttackTime = Time.time;

        // Registers the root object of this avatar under its slot number.
        GameController.Instance.AddPlayerReference(transform.root.gameObject, slot);
    }

    public virtual void Init(GameObject controller, float initialRotation)
    {
        _controller = controller;
        _initialRotation = initialRotation;
        // These child names must exist under the rig object passed in.
        _headTransformTarget = _controller.transform.Find("OVRCameraController/CameraRight");
        _forwardDirection = _controller.transform.Find("ForwardDirection");
        _cameraControllerScript = (OVRCameraController)_controller.transform.Find("OVRCameraController").GetComponent("OVRCameraController");

        // Must run after the lookups above, since it uses the camera script and the initial
        // rotation.
        CheckControlScheme();
    }

    // Update is called once per frame
    public virtual void LateUpdate()
    {
        // Only the owning client steers, and only once Init has supplied the rig.
        if (networkView.isMine && _controller != null)
        {
            if (Input.GetKeyDown(KeyCode.F2))
            {
                // F2 wraps to 0 after the last entry; with the single entry Start adds, Count - 1
                // is 0, so every press sets the scheme to 0.
                if (controlScheme < _controlSchemes.Count - 1)
                {
                    controlScheme++;
                }
                else
                {
                    controlScheme = 0;
                }

                CheckControlScheme();
            }

            float controllerYRotation = 0;
            _cameraControllerScript.GetYRotation(ref controllerYRotation);

            if (controlScheme == CONTROL_SCHEME_MOUSE_BODY)
            {
                // Mouse X is scaled by _bodyRotationSpeed of 3, so an axis value of 0.5 adds 1.5
                // degrees of yaw.
                float mouseX = Input.GetAxis("Mouse X") * _bodyRotationSpeed;
                _yRotation += mouseX;
                _cameraControllerScript.SetYRotation(controllerYRotation + _yRotation - _cameraOffset);
            }
            else if (controlScheme == CONTROL_SCHEME_BODY_FOLLOW)
            {
                // Stored so the subclass can tell whether the rig moved since the body was last
                // placed.
                _lastPosition = transform.position;
                _cameraControllerScript.SetYRotation(controllerYRotation - _cameraOffset);
            }
        }
    }

    public virtual void CheckControlScheme()
    {
        OVRCrosshair crosshair = (OVRCrosshair)_controller.GetComponent("OVRCrosshair");

        if (controlScheme == CONTROL_SCHEME_MOUSE_BODY)
        {
            OVRPlayerController.MouseRotationOn = false;
            _cameraControllerScript.SetTrackerRotatesY(false);
            crosshair.enabled = false;
            // In the mouse scheme the tracker no longer turns yaw, the crosshair is hidden, and
            // the offset is the spawn rotation.
            _cameraOffset = _initialRotation;
        }
        else if (controlScheme == CONTROL_SCHEME_BODY_FOLLOW)
        {
            OVRPlayerController.MouseRotationOn = true;
            _cameraControllerScript.SetTrackerRotatesY(true);
            crosshair.enabled = true;
            float controllerYRotation = 0;
            _cameraControllerScript.GetYRotation(ref controllerYRotation);
            // In the follow scheme the offset is the gap between camera yaw and body yaw at the
            // switch; camera 120 and body 90 give 30.
            _cameraOffset = controllerYRotation - transform.rotation.eulerAngles.y;
        }

        // Mouse accumulation starts from the body's current yaw.
        _yRotation = transform.rotation.eulerAngles.y;
    }

    public virtual void SetAnimation(string animation)
    {
        _currentState = animation;

        // Attacking starts at once; every other state blends in over 0.3 seconds.
        if (animation == STATE_ATTACKING)
        {
            _animation.Play(animation);
        }
        else
        {
            _animation.CrossFade(animation, 0.3f);
        }
    }

    public virtual void OnStruckByWeapon() { }

    public virtual bool CanAttack()
    {
        // Needs both a passed cooldown and a live local player. With attackTime 1 and a last
        // attack at 10.0, attacks are allowed again from 11.0. The dead check reads the local
        // network player's server data, not this avatar.
        return Time.time - _lastAttackTime >= attackTime && !UnityMasterServer.Instance.GetPlayerDataByNetworkPlayer(Network.player).isDead;
    }
}
