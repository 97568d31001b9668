/*
 * Soldier avatar built on the player base. Start wires bones and attachments and builds a hidden
 * ghost copy of the rigged model, and Init hides the owner's own head shadow materials. Each
 * LateUpdate either advances a petrification timer or, on the owning client, turns mouse and key
 * input into an attack or movement state. That state plays on the body, or on the ghost once
 * petrified, and is broadcast by RPC. LateUpdate then syncs body yaw, position and head rotation
 * to the rig and plays footsteps. OnGazeHit begins petrification and OnStruckByWeapon kills the
 * soldier; both detach the body and show effects on every copy, while the owner alone changes
 * animation, sends the RPC and alters movement.
 */
using UnityEngine;
using System;

public class SoldierController : PlayerController
{
    /// <summary>
    /// Copied in Start into a hidden second model. After petrification or death it is shown, and
    /// once _isTurnedToStone is set, animations and head rotation go to it instead of the stone
    /// body.
    /// </summary>
    public GameObject ghostPrefab = null;
    public Material invisibleShadowCaster = null;

    // Initiates the stone effect
    private bool _isBeingTurnedToStone = false;
    /// <summary>
    /// The flag above is true from OnGazeHit until _stoneTransitionTimePassed reaches
    /// stoneTransitionTime; then this one becomes true, and nothing here clears it.
    /// </summary>
    private bool _isTurnedToStone = false;
    private float _stoneTransitionTimePassed = 0.0f;
    /// <summary>
    /// Seconds of petrification before the ghost takes over; at 60 frames per second the default of
    /// 3 is about 180 LateUpdate calls.
    /// </summary>
    public float stoneTransitionTime = 3.0f;

    // Attack Logic
    public float attackAngle = 180.0f;

    // Body Logic
    private Transform _soldierBody = null;

    // Gaze Logic
    private Transform _gazeTarget = null;

    // Shield Logic
    private Transform _shieldMirror = null;
    /// <summary>
    /// Left elbow bone; Start parents the shield mirror to it so the mirror follows the arm's
    /// animation.
    /// </summary>
    private Transform _elbow = null;

    // Stone Transition Logic
    private GameObject _ghost = null;
    private Transform _ghostHeadTransform = null;
    private Animation _ghostAnimation = null;
    /// <summary>
    /// Head shadow materials saved by Init on the owning client and put back when the soldier dies
    /// or is petrified.
    /// </summary>
    private Material[] _originalHeadMaterials = null;
    private Transform _stoneEffect = null;
    public Texture2D stoneTexture;

    // Audio Logic
    private float _nextStepSoundTime;
    /// <summary>
    /// One clip is picked at random per footstep, so the array must not be empty while a movement
    /// state is active.
    /// </summary>
    public AudioClip[] footStepSounds;
    public AudioClip stoneEffectSound;
    public AudioClip arrowDeathSound;

    // Use this for initialization
    private void Start()
    {
        // The base setup creates the control-scheme list, starts the attack cooldown and registers
        // this avatar by slot.
        base.Start();

        // Head Logic
        _headTransform = transform.Find("Body/Soldier/SoldierRigged:Hips/SoldierRigged:SpineLower/SoldierRigged:SpineUpper/SoldierRigged:NeckBase/SoldierRigged:Neck");
        // Applied after the camera's rotation in LateUpdate when that rotation is copied onto the
        // neck bone.
        _headRotationOffset = Quaternion.Euler(0, 90, -90);

        // Gaze Logic
        _gazeTarget = transform.Find("Body/GazeTarget");
        // Reparenting to the neck makes the gaze target move with the head as LateUpdate rotates
        // it.
        _gazeTarget.parent = _headTransform;

        // Body Logic
        _soldierBody = transform.Find("Body/Soldier");

        // Shield Logic
        _elbow = transform.Find("Body/Soldier/SoldierRigged:Hips/SoldierRigged:SpineLower/SoldierRigged:SpineUpper/SoldierRigged:Clavicle_L/SoldierRigged:Shoulder_L/SoldierRigged:Elbow_L");
        _shieldMirror = transform.Find("Body/ShieldMirror");
        _shieldMirror.parent = _elbow;
        // The shield mirror rides on the elbow and takes its material from the game controller.
        _shieldMirror.renderer.material = GameController.Instance.GetShieldMirrorMaterial();

        // Stone Effect
        _stoneEffect = transform.Find("Body/StoneEffect");
        // The stone effect rides on the head; the owner destroys it when petrification finishes.
        _stoneEffect.parent = _headTransform;

        // Animations
        _currentState = STATE_IDLE;
        _animation = (Animation)_soldierBody.GetComponent(typeof(Animation));
        _animation.Play(STATE_IDLE);

        // Init Ghost
        _ghost = (GameObject)Instantiate(ghostPrefab, transform.position, transform.rotation);
        _ghost.transform.parent = transform.Find("Body");
        _ghost.transform.position = _soldierBody.transform.position;
        _ghost.transform.rotation = _soldierBody.transform.rotation;
        _ghostHeadTransform = _ghost.transform.Find("SoldierRigged:Hips/SoldierRigged:SpineLower/SoldierRigged:SpineUpper/SoldierRigged:NeckBase/SoldierRigged:Neck");
        _ghostAnimation = (Animation)_ghost.transform.GetComponent(typeof(Animation));
        _ghostAnimation.Play(STATE_IDLE);
        _ghost.SetActive(false);

        Debug.Log("Soldier Initialized.");
    }

    public override void Init(GameObject controller, float initialRotation)
    {
        base.Init(controller, initialRotation);

        if (networkView.isMine && _controller != null)
        {
            // Only the owning client saves the head shadow materials and fills both slots with
            // invisibleShadowCaster; OnStruckByWeapon and OnGazeHit restore them.
            _originalHeadMaterials = transform.Find("Body/Soldier/SoldierRigged:ShadowHead").gameObject.renderer.materials;
            transform.Find("Body/Soldier/SoldierRigged:ShadowHead").gameObject.renderer.materials = new Material[] { invisibleShadowCaster, invisibleShadowCaster };
        }
    }

    // Update is called once per frame
    private void LateUpdate()
    {
        // While petrifying, input and the base camera update are skipped, as is the sync block
        // below; only the timer advances.
        if (_isBeingTurnedToStone)
        {
            _stoneTransitionTimePassed += Time.deltaTime;

            // With the default of 3 this is reached after 3 seconds; from then on _isTurnedToStone
            // routes animations to the ghost.
            if (_stoneTransitionTimePassed >= stoneTransitionTime)
            {
                _animation.Stop();
                _isBeingTurnedToStone = false;
                _isTurnedToStone = true;

                if (networkView.isMine && _controller != null)
                {
                    // Owner only: removes the stone effect, shows the ghost, and lets the rig move
                    // at an Acceleration of 0.06, where OnGazeHit had set it to 0.
                    Destroy(_stoneEffect.gameObject);
                    _ghost.SetActive(true);

                    OVRPlayerController playerController = (OVRPlayerController)_controller.GetComponent(typeof(OVRPlayerController));
                    playerController.Acceleration = 0.06f;
                }
            }
        }
        else
        {
            // The base camera yaw and F2 scheme switching run on every frame that is not
            // petrifying; the base checks ownership itself.
            base.LateUpdate();

            if (networkView.isMine && _controller != null)
            {
                // Input is checked in a fixed order: a left click that passes CanAttack, then
                // W/Up, S/Down, A/Left, D/Right, else idle. Only the first match acts each frame.
                if (CanAttack() && Input.GetMouseButtonDown(0))
                {
                    // Attack
                    _lastAttackTime = Time.time;
                    // Stamping the time restarts the cooldown that CanAttack checks.
                    _currentState = STATE_ATTACKING;

                    if (!_isTurnedToStone)
                    {
                        _animation.CrossFade(STATE_ATTACKING, 0.3f);
                    }
                    else
                    {
                        _ghostAnimation.CrossFade(STATE_ATTACKING, 0.3f);
                    }

                    // OthersBuffered sends the state to the other clients and keeps it for players
                    // who connect later; this client has already played it above.
                    GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_ATTACKING });

                    // Determine Whether or Not It is a Hit.
                    if (!_isTurnedToStone)
                    {
                        // The hit test only looks at the player in slot 0 and is skipped once
                        // petrified, so a stone soldier's ghost can swing but never hit.
                        GameObject playerGameObject = UnityMasterServer.Instance.GetPlayerInSlot(0).model;

                        // Direction of attack
                        Vector3 toTarget = (playerGameObject.transform.position - transform.position);
                        // Distance between attacker and target
                        float distance = Vector3.Distance(playerGameObject.transform.position, transform.position);

                        // Angle between facing and target
                        float angle = Vector3.Angle(toTarget, transform.forward);

                        // A hit needs both range and a cone. With attackAngle 180 the half-angle
                        // is 90, so a target 0.8 away at 60 degrees off forward is hit when
                        // attackRange is 1; one straight behind, at 180 degrees, is not.
                        // AllBuffered also runs the hit RPC on this client.
                        if (distance <= attackRange && angle <= attackAngle / 2)
                        {
                            // Hit!
                            GameController.Instance.networkView.RPC("HandleSwordHit", RPCMode.AllBuffered, new System.Object[] { slot });
                        }
                    }
                }
                else if ((Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) && (_isTurnedToStone ? _ghostAnimation : _animation).IsPlaying(STATE_ATTACKING) == false)
                {
                    // Movement keys are ignored while the active model still plays Attacking, so
                    // an attack finishes before movement resumes; Shift picks the running variant.
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        // This guard fires the crossfade and RPC only when the state changes, not
                        // on every frame the key is held, and Death blocks the change.
                        if (_currentState != STATE_RUNNING && _currentState != STATE_DEAD)
                        {
                            _currentState = STATE_RUNNING;
                            if (!_isTurnedToStone)
                            {
                                _animation.CrossFade(STATE_RUNNING, 0.3f);
                            }
                            else
                            {
                                _ghostAnimation.CrossFade(STATE_RUNNING, 0.3f);
                            }

                            GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_RUNNING });
                        }
                    }
                    else
                    {
                        if (_currentState != STATE_WALKING && _currentState != STATE_DEAD)
                        {
                            _currentState = STATE_WALKING;
                            if (!_isTurnedToStone)
                            {
                                _animation.CrossFade(STATE_WALKING, 0.3f);
                            }
                            else
                            {
                                _ghostAnimation.CrossFade(STATE_WALKING, 0.3f);
                            }

                            GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_WALKING });
                        }
                    }
                }
                else if ((Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) && (_isTurnedToStone ? _ghostAnimation : _animation).IsPlaying(STATE_ATTACKING) == false)
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        // Same guarded change as forward movement, using the backward states.
                        if (_currentState != STATE_RUNNING_BACKWARDS && _currentState != STATE_DEAD)
                        {
                            _currentState = STATE_RUNNING_BACKWARDS;
                            if (!_isTurnedToStone)
                            {
                                _animation.CrossFade(STATE_RUNNING_BACKWARDS, 0.3f);
                            }
                            else
                            {
                                _ghostAnimation.CrossFade(STATE_RUNNING_BACKWARDS, 0.3f);
                            }

                            GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_RUNNING_BACKWARDS });
                        }
                    }
                    else
                    {
                        if (_currentState != STATE_WALKING_BACKWARDS && _currentState != STATE_DEAD)
                        {
                            _currentState = STATE_WALKING_BACKWARDS;
                            if (!_isTurnedToStone)
                            {
                                _animation.CrossFade(STATE_WALKING_BACKWARDS, 0.3f);
                            }
                            else
                            {
                                _ghostAnimation.CrossFade(STATE_WALKING_BACKWARDS, 0.3f);
                            }

                            GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_WALKING_BACKWARDS });
                        }
                    }
                }
                else if ((Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) && (_isTurnedToStone ? _ghostAnimation : _animation).IsPlaying(STATE_ATTACKING) == false)
                {
                    // Strafing has no Shift check, so the RunningStrafing states are never chosen
                    // here.
                    if (_currentState != STATE_STRAFING_LEFT && _currentState != STATE_DEAD)
                    {
                        _currentState = STATE_STRAFING_LEFT;

                        if (!_isTurnedToStone)
                        {
                            _animation.CrossFade(STATE_STRAFING_LEFT, 0.3f);
                        }
                        else
                        {
                            _ghostAnimation.CrossFade(STATE_STRAFING_LEFT, 0.3f);
                        }

                        GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_STRAFING_LEFT });
                    }
                }
                else if ((Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) && (_isTurnedToStone ? _ghostAnimation : _animation).IsPlaying(STATE_ATTACKING) == false)
                {
                    if (_currentState != STATE_STRAFING_RIGHT && _currentState != STATE_DEAD)
                    {
                        _currentState = STATE_STRAFING_RIGHT;
                        if (!_isTurnedToStone)
                        {
                            _animation.CrossFade(STATE_STRAFING_RIGHT, 0.3f);
                        }
                        else
                        {
                            _ghostAnimation.CrossFade(STATE_STRAFING_RIGHT, 0.3f);
                        }

                        GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_STRAFING_RIGHT });
                    }
                }
                else if (UnityMasterServer.Instance.GetPlayerDataByNetworkPlayer(Network.player).isDead == false && _currentState != STATE_IDLE && _currentState != STATE_DEAD && (_isTurnedToStone ? _ghostAnimation : _animation).IsPlaying(STATE_ATTACKING) == false)
                {
                    // Reached when no key matched: falls back to Idle unless the server data marks
                    // this player dead, the state is already Idle or Death, or an attack is still
                    // playing.
                    _currentState = STATE_IDLE;
                    
                    if (!_isTurnedToStone)
                    {
                        _animation.CrossFade(STATE_IDLE, 0.3f);
                    }
                    else
                    {
                        _ghostAnimation.CrossFade(STATE_IDLE, 0.3f);
                    }

                    GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_IDLE });
                }
            }
        }

        // Skipped during petrification, so the body stays where it was hit while the timer runs.
        if (networkView.isMine && _controller != null && !_isBeingTurnedToStone)
        {
            if (controlScheme == CONTROL_SCHEME_MOUSE_BODY)
            {
                // The mouse scheme snaps both body and forward marker to the yaw the base builds
                // up from mouse X.
                transform.rotation = Quaternion.Euler(0, _yRotation, 0);
                _forwardDirection.rotation = Quaternion.Euler(0, _yRotation, 0);
            }
            else if (controlScheme == CONTROL_SCHEME_BODY_FOLLOW)
            {
                // The base LateUpdate stored this body's position before the copy below, so this
                // compares the rig with where the body ended last frame. Moving more than 0.01
                // units turns the body toward the forward marker by deltaTime times 3, about 0.05
                // of the gap per frame at 60 fps.
                if (Vector3.Distance(_controller.transform.position, _lastPosition) > 0.01)
                {
                    transform.rotation = Quaternion.Slerp(transform.rotation, _forwardDirection.rotation, Time.deltaTime * _bodyRotationSpeed);
                }
            }
            // The body always sits at the rig's position.
            transform.position = _controller.transform.position;

            if (!_isTurnedToStone)
            {
                // The head follows the camera; once petrified, the ghost's neck gets the rotation
                // instead.
                _headTransform.rotation = _headTransformTarget.rotation * _headRotationOffset;
            }
            else
            {
                _ghostHeadTransform.rotation = _headTransformTarget.rotation * _headRotationOffset;
            }
        }

        // Footsteps have no ownership check and run on every copy, keyed by _currentState. Idle,
        // Attacking and Petrified states leave interval at 0, so no step plays and the countdown
        // pauses.
        if (_currentState != STATE_DEAD)
        {
            float interval = 0;
            float volume = 1.0f;
            if (_currentState == STATE_WALKING || _currentState == STATE_WALKING_BACKWARDS || _currentState == STATE_STRAFING_LEFT || _currentState == STATE_STRAFING_RIGHT)
            {
                interval = 0.75f;
                volume = 0.75f;
            }
            else if (_currentState == STATE_RUNNING || _currentState == STATE_RUNNING_BACKWARDS || _currentState == STATE_RUNNING_STRAFING_LEFT || _currentState == STATE_RUNNING_STRAFING_RIGHT)
            {
                interval = 0.25f;
                volume = 1.0f;
            }

            if (interval > 0)
            {
                // The countdown carries over between frames and starts at 0, so the first frame of
                // movement plays a step at once. Walking then repeats every 0.75 seconds at volume
                // 0.75, running every 0.25 seconds at full volume.
                _nextStepSoundTime -= Time.deltaTime;

                if (_nextStepSoundTime <= 0.0f)
                {
                    System.Random randomizer = new System.Random();
                    // Next(Length) returns 0 to Length - 1, a valid index into the clips.
                    AudioClip footStepSound = footStepSounds[randomizer.Next(footStepSounds.Length)];
                    _nextStepSoundTime = interval;

                    soundController.volume = volume;
                    soundController.PlayOneShot(footStepSound);
                }
            }
        }
    }

    public override void SetAnimation(string animation)
    {
        // The state is recorded even when nothing plays. Once petrified, every state except Death
        // crossfades on the ghost; before that, the base plays it on the body.
        _currentState = animation;

        if (!_isTurnedToStone)
        {
            base.SetAnimation(animation);
        }
        else if (animation != STATE_DEAD)
        {
            _ghostAnimation.CrossFade(animation, 0.3f);
        }
    }

    public override void OnStruckByWeapon()
    {
        base.OnStruckByWeapon();

        // Detaching the body leaves it where it fell, while LateUpdate keeps moving this
        // transform.
        _soldierBody.parent = null;

        // The death sound plays on every copy.
        soundController.volume = 1.0f;
        soundController.PlayOneShot(arrowDeathSound);

        if (networkView.isMine && _controller != null)
        {
            // Owner only: restores the materials Init swapped, enters Death, which the movement
            // and idle branches will not replace, and tells the other clients.
            _soldierBody.Find("SoldierRigged:ShadowHead").gameObject.renderer.materials = _originalHeadMaterials;
            _currentState = STATE_DEAD;
            _animation.CrossFade(STATE_DEAD, 0.3f);
            GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, STATE_DEAD });
            // Shows the ghost as the owner's spirit after the body dies.
            _ghost.SetActive(true);
        }
    }

    public virtual void OnKilledMedusa()
    {
        Debug.Log("OnKilledMedusa");
    }

    public virtual void OnGazeHit()
    {
        // The flag hands the next LateUpdate over to the petrification timer, and the body is
        // detached so it stays put.
        _isBeingTurnedToStone = true;
        _soldierBody.parent = null;

        if (networkView.isMine && _controller != null)
        {
            _soldierBody.Find("SoldierRigged:ShadowHead").gameObject.renderer.materials = _originalHeadMaterials;
        }

        // Turn to stone
        CrossFade crossFade = (CrossFade)_soldierBody.Find("SoldierRigged:Head").GetComponent(typeof(CrossFade));
        // Head, shadow head and body each crossfade to stoneTexture over the full UV range 0 to 1,
        // so all three must carry a CrossFade component.
        crossFade.CrossFadeTo(stoneTexture, Vector2.zero, Vector2.one);
        CrossFade crossFade2 = (CrossFade)_soldierBody.Find("SoldierRigged:ShadowHead").GetComponent(typeof(CrossFade));
        crossFade2.CrossFadeTo(stoneTexture, Vector2.zero, Vector2.one);
        CrossFade crossFade3 = (CrossFade)_soldierBody.Find("SoldierRigged:Body").GetComponent(typeof(CrossFade));
        crossFade3.CrossFadeTo(stoneTexture, Vector2.zero, Vector2.one);

        soundController.volume = 0.25f;
        soundController.PlayOneShot(stoneEffectSound);

        if (networkView.isMine && _controller != null)
        {
            System.Random randomizer = new System.Random();
            // Next(2) yields 0 or 1: 1 picks Petrified1 and 0 picks Petrified2. The choice plays
            // on both body and ghost, so the ghost matches when it is shown.
            string animation = randomizer.Next(2) > 0 ? STATE_PETRIFIED1 : STATE_PETRIFIED2;
            _currentState = animation;
            _animation.CrossFade(animation, 0.3f);
            _ghostAnimation.CrossFade(animation, 0.3f);
            GameController.Instance.networkView.RPC("HandleAnimation", RPCMode.OthersBuffered, new System.Object[] { slot, animation });

            OVRPlayerController playerController = (OVRPlayerController)_controller.GetComponent(typeof(OVRPlayerController));
            // Zero acceleration for the transition; LateUpdate sets it to 0.06 when the transition
            // ends.
            playerController.Acceleration = 0.0f;
        }
    }
}
