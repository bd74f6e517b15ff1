/*
 * Drives the player on the ground and in the air. Input callbacks store the move vector and start
 * jumps, Update runs per-state checks and mouse look, and FixedUpdate applies forces and caps
 * horizontal speed. All three share m_curState, m_moveValue, m_canJump and m_canCheckGround, and
 * they use the manager and action map cached in Awake, so Awake must run before EnterState. While
 * the state is jumping, side raycasts that find a wall pass the hit normal to the manager's
 * StartWallRun.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using System.Threading.Tasks;

public class PlayerMovingState : PlayerBaseState
{
    /// <summary>
    /// Set in Awake. The input callbacks receive no manager, so they act through this reference.
    /// </summary>
    PlayerStateManager player;

    /// <summary>
    /// The action map named Player on the object's PlayerInput, found once in Awake. Handlers are
    /// attached on entry and detached on exit.
    /// </summary>
    InputActionMap m_inputPlayer;

    private float _playerSpeed;
    private float _playerMaxGroundVelocity;
    private float _playerMaxAirVelocity;

    public float _sensX;
    public float _sensY;

    private float _fallMultiplier;
    private float m_fallValue;
    private float _lowJumpMultiplier;

    bool wallRight = false;
    bool wallLeft = false;

    float m_yRot = 0f;
    float m_xRot = 0f;

    float m_xAddRot = 0f;

    float m_zRotSpeed = 10f;

    /// <summary>
    /// Seconds the propulsed state lasts before Update returns it to jumping.
    /// </summary>
    float m_propulsedTimer = 0.3f;

    public float m_baseRotZ = 0f;
    float m_curJumpDecreaseSpeed = 0f;

    bool m_haveTouchedGround = false;

    float m_propulsedTime = 0f;

    /// <summary>
    /// Yaw reference: Update adds the accumulated mouse yaw to this rotation's y angle.
    /// </summary>
    public Quaternion m_lastCameraHandlerRotation;
    /// <summary>
    /// Pitch reference. Update eases it toward m_lastPlayerRotation, which has no pitch, so the
    /// base pitch drifts toward level.
    /// </summary>
    public Quaternion m_startCameraHandlerRotation;
    public Quaternion m_lastPlayerRotation;

    RaycastHit rightWallHit;
    RaycastHit leftWallHit;
    Vector3 moveDirection;

    /// <summary>
    /// Cleared for 400 ms after a jump so that FixedUpdate does not read the ground still under the
    /// feet as a landing.
    /// </summary>
    bool m_canCheckGround = true;

    Vector2 m_moveValue;

    bool m_canJump = true;
    public PlayerMoveState m_curState;

    /// <summary>
    /// onCreep and falling have no case in any switch here, so they take the default branches: no
    /// move force, and the ground speed cap.
    /// </summary>
    public enum PlayerMoveState
    {
        grounded,
        jumping,
        onCreep,
        propulsed,
        falling
    }

    public override void Awake(PlayerStateManager playerManager)
    {
        player = playerManager;
        m_inputPlayer = playerManager.gameObject.GetComponent<PlayerInput>().actions.FindActionMap("Player");

        Override();
    }

    public override void EnterState(PlayerStateManager playerManager)
    {
        m_inputPlayer.Enable();


        m_inputPlayer.FindAction("Move").performed += GetMoveInput;
        m_inputPlayer.FindAction("Move").canceled += StopGetMoveInput;

        m_inputPlayer.FindAction("Space").performed += Jump;
        m_inputPlayer.FindAction("Space").canceled += StopJump;

        Debug.Log("enable input");

        // Starting as jumping leaves the first switch to grounded to the ground check in
        // FixedUpdate.
        m_haveTouchedGround = false;
        m_curState = PlayerMoveState.jumping;
        m_xRot = 0f;
        m_yRot = 0f;

        _sensX = playerManager.m_sensX;
        _sensY = playerManager.m_sensY;

        // Roll is kept signed so the Lerp in Update eases it the short way to zero: 350 becomes
        // -10.
        m_baseRotZ = playerManager.m_playerCameraHandler.transform.rotation.eulerAngles.z;
        if(m_baseRotZ > 181f)
        {
            m_baseRotZ -= 360f;
        }
        m_lastCameraHandlerRotation = player.m_playerCameraHandler.transform.rotation;
        m_startCameraHandlerRotation = player.m_playerCameraHandler.transform.rotation;

        player.m_cameraGO.transform.localRotation = Quaternion.identity;

        if(m_lastCameraHandlerRotation.eulerAngles.x > 180f)
        {
            // A pitch above 180 is an upward look in 0-360 form: 350 gives (360-350)*-1 = -10.
            m_xAddRot = (360 - m_lastCameraHandlerRotation.eulerAngles.x) * -1;
        }
        // The orientation keeps only the camera yaw. FixedUpdate copies it onto the body, so the
        // movement axes follow the look direction.
        Quaternion lookOnPlayer = Quaternion.Euler(new Vector3(0, m_lastCameraHandlerRotation.eulerAngles.y, 0));

        player.m_orientation.transform.rotation = lookOnPlayer;
        m_lastPlayerRotation = player.m_orientation.transform.rotation;
    }

    public override void ExitState(PlayerStateManager playerManager)
    {
        m_inputPlayer.FindAction("Move").performed -= GetMoveInput;
        m_inputPlayer.FindAction("Move").canceled -= StopGetMoveInput;

        m_inputPlayer.FindAction("Space").performed -= Jump;
        m_inputPlayer.FindAction("Space").canceled -= StopJump;
        m_inputPlayer.Disable();


        
        // Clearing the move vector stops FixedUpdate from pushing with stale input on the next
        // entry.
        m_moveValue = Vector2.zero;
    }

    /// <summary>
    /// Sets every rotation reference, the orientation and the body to one rotation, and drops the
    /// stored pitch offset. The accumulated mouse offsets are kept and added on top in the next
    /// Update.
    /// </summary>
    public void ResetAll(PlayerStateManager playerManager, Quaternion rotation)
    {
        m_lastCameraHandlerRotation = rotation;
        m_startCameraHandlerRotation = rotation;
        player.m_orientation.transform.rotation = rotation;
        player.transform.rotation = rotation;
        m_lastPlayerRotation = rotation;

        m_xAddRot = 0;
    }

    public override void OnCollisionEnter(PlayerStateManager playerManager, Collision other)
    {
    }

    public override void OnCollisionExit(PlayerStateManager playerManager, Collision other)
    {
    }

    public override void OnTriggerEnter(PlayerStateManager playerManager, Collider other)
    {
    }

    public override void OnTriggerExit(PlayerStateManager playerManager, Collider other)
    {
    }

    public override void Start(PlayerStateManager playerManager)
    {
    }

    public override void Update(PlayerStateManager playerManager)
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            Debug.Log("CheatModeIsOff");
        }
        // Update player variable
        _playerMaxGroundVelocity = playerManager.m_playerMaxGroundVelovity;
        // Speed caps are re-read every frame, so changes on the manager apply at once. The other
        // tuning values are copied in Override, and sensitivity is copied again on entry.
        _playerMaxAirVelocity = playerManager.m_playerMaxAirVelovity;
        switch (m_curState)
        {
            case PlayerMoveState.grounded:
                if (!m_haveTouchedGround)
                {
                    m_haveTouchedGround = true;
                }

                break;
            case PlayerMoveState.jumping:
                Transform playerTransform = playerManager.transform;
                Debug.DrawRay(playerTransform.position + Vector3.up * playerManager.m_yOffSetRaycast, playerTransform.right * player.m_wallCheckDistance, Color.blue);
                Debug.DrawRay(playerTransform.position + Vector3.up * playerManager.m_yOffSetRaycast, -playerTransform.right * player.m_wallCheckDistance, Color.green);
                // Side raycasts start m_yOffSetRaycast above the origin and reach
                // m_wallCheckDistance along the body's right and left, and they hit only the wall
                // layer mask.
                wallLeft = Physics.Raycast(playerTransform.position + Vector3.up * playerManager.m_yOffSetRaycast, -playerTransform.right,
                    out leftWallHit, player.m_wallCheckDistance, playerManager.m_wallLayerMask);
                wallRight = Physics.Raycast(playerTransform.position + Vector3.up * playerManager.m_yOffSetRaycast, playerTransform.right,
                    out rightWallHit, player.m_wallCheckDistance, playerManager.m_wallLayerMask);

                // The half-height casts count where the pair above missed.
                wallLeft = wallLeft || Physics.Raycast(playerTransform.position + Vector3.up * playerManager.m_yOffSetRaycast / 2, -playerTransform.right,
                    out leftWallHit, player.m_wallCheckDistance, playerManager.m_wallLayerMask);
                wallRight = wallRight || Physics.Raycast(playerTransform.position + Vector3.up * playerManager.m_yOffSetRaycast / 2, playerTransform.right,
                    out rightWallHit, player.m_wallCheckDistance, playerManager.m_wallLayerMask);

                // When both sides hit, the right-hand normal is used. Backward input (y below
                // zero) flags the wall run as reversed. StartWallRun is called on every Update
                // that finds a wall while the state is jumping.
                if (wallLeft || wallRight)
                {
                    Vector3 wallNormal = wallRight ? rightWallHit.normal : leftWallHit.normal;
                    if(m_moveValue.y < 0)
                    {
                        player.m_reverseWallRun = true;
                    }
                    else
                    {
                        player.m_reverseWallRun = false;
                    }
                    playerManager.StartWallRun(wallNormal);
                }


                break;
            case PlayerMoveState.propulsed:
                // At 0.04 s per frame the timer reads 0.28 after seven frames and 0.32 after
                // eight, which ends the propulsed state.
                m_propulsedTime += Time.deltaTime;
                if(m_propulsedTime > m_propulsedTimer)
                {
                    m_propulsedTime = 0f;
                    m_curState = PlayerMoveState.jumping;
                }
                break;
            default:
                break;
        }
        // With a deltaTime of 0.02 each frame keeps 80% of the roll, so 20 degrees becomes 16 and
        // then 12.8.
        m_baseRotZ = Mathf.Lerp(m_baseRotZ, 0, m_zRotSpeed * Time.deltaTime);


        // Mouse deltas are scaled by the fixed timestep rather than the frame time, and by the
        // sensitivity copied on entry.
        float rotX = Input.GetAxisRaw("Mouse X") * Time.fixedDeltaTime * _sensX;
        float rotY = Input.GetAxisRaw("Mouse Y") * Time.fixedDeltaTime * _sensY;

        m_yRot += rotX;
        m_xRot -= rotY;
        m_xRot = Mathf.Clamp(m_xRot, -90f, 90f);

        // Pitch is the reference pitch plus the clamped offset. It is read before the reference is
        // eased this frame, and the sum itself is not clamped.
        float xRot = m_startCameraHandlerRotation.eulerAngles.x + m_xRot;
        m_startCameraHandlerRotation = Quaternion.Lerp(m_startCameraHandlerRotation, m_lastPlayerRotation, playerManager.m_lerpChangeWallCameraSpeed * Time.deltaTime);

        player.m_playerCameraHandler.transform.rotation = Quaternion.Euler(xRot, m_lastCameraHandlerRotation.eulerAngles.y + m_yRot, m_baseRotZ);

        player.m_orientation.rotation = Quaternion.Euler(0, m_lastCameraHandlerRotation.eulerAngles.y + m_yRot, 0);

        // The scroll wheel calls the same Jump as the Space action, and Jump only acts when the
        // state is grounded.
        if (Input.mouseScrollDelta != Vector2.zero && m_canJump)
        {
            Jump(new InputAction.CallbackContext());
        }
    }

    public override void FixedUpdate(PlayerStateManager playerManager)
    {
        // Body yaw follows the orientation, so transform.forward and transform.right below point
        // where the player looks.
        player.gameObject.transform.rotation = Quaternion.Euler(0f, player.m_orientation.transform.rotation.eulerAngles.y, 0f);
        // While m_canCheckGround is false the else branch runs, so a grounded state right after a
        // jump becomes jumping with zero drag.
        if (m_canCheckGround && playerManager.CheckIfOnGround())
        {
            switch (m_curState)
            {
                case PlayerMoveState.grounded:
                    break;
                case PlayerMoveState.jumping:
                    // Ground drag is set on landing only when there is no move input; with input,
                    // the zero drag from GetMoveInput stays. Landing also re-enables jumping and
                    // clears the last creep jumped from.
                    if (m_moveValue == Vector2.zero)
                    {
                        player.m_playerRigidbody.drag = player.m_playerGroundDrag;
                    }
                    m_curState = PlayerMoveState.grounded;
                    m_canJump = true;
                    playerManager.m_lastCreepJumped = null;
                    break;
                case PlayerMoveState.propulsed:
                    
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (m_curState)
            {
                case PlayerMoveState.grounded:
                    player.m_playerRigidbody.drag = 0;
                    m_curState = PlayerMoveState.jumping;
                    break;
                case PlayerMoveState.jumping:
                    break;
                default:
                    break;
            }
        }

        

        // Input y drives forward motion and x sideways motion. An input of (1,1) gives a vector
        // about 1.41 long.
        moveDirection = player.transform.forward * m_moveValue.y +
            player.transform.right * m_moveValue.x;

        switch (m_curState)
        {
            case PlayerMoveState.grounded:
                player.m_playerRigidbody.AddForce(moveDirection * player.m_playerSpeed * 10f, ForceMode.Force);
                break;
            case PlayerMoveState.jumping:
                player.m_playerRigidbody.AddForce(moveDirection * player.m_playerAirSpeed * 10f, ForceMode.Force);
                break;
            default:
                break;
        }

        // Only horizontal speed is capped, and vertical speed is kept: (6, y, 8) has speed 10 and
        // becomes (3, y, 4) under a cap of 5.
        Vector3 flatVel = new Vector3(player.m_playerRigidbody.velocity.x, 0f, player.m_playerRigidbody.velocity.z);
        // The ground cap is the default, so propulsed and the states without a case are held to it
        // too.
        float maxVelocity = _playerMaxGroundVelocity;
        switch (m_curState)
        {
            case PlayerMoveState.grounded:
                maxVelocity = _playerMaxGroundVelocity;
                break;
            case PlayerMoveState.jumping:
                maxVelocity = _playerMaxAirVelocity;
                break;
            case PlayerMoveState.propulsed:
                break;
            default:
                break;
        }

        if (flatVel.magnitude > maxVelocity)
        {
            Vector3 limitedVel = flatVel.normalized * maxVelocity;
            player.m_playerRigidbody.velocity = new Vector3(limitedVel.x, player.m_playerRigidbody.velocity.y, limitedVel.z);
        }
    }

    void Override()
    {
        _playerSpeed = player.m_playerSpeed;
        _playerMaxGroundVelocity = player.m_playerMaxGroundVelovity;
        _playerMaxAirVelocity = player.m_playerMaxAirVelovity;
        _fallMultiplier = player.m_fallMultiplier;
        _lowJumpMultiplier = player.m_lowJumpMultiplier;
        _sensY = player.m_sensY;
        _sensX = player.m_sensX;
    }

    // Function bind to input performed
    void GetMoveInput(InputAction.CallbackContext context)
    {
        player.m_playerRigidbody.drag = 0f;
        m_moveValue = context.ReadValue<Vector2>();
        // m_firstInput lives on the manager, so SetOnPlayerMove runs only for the first move
        // input, whichever entry brings it.
        if (!player.m_firstInput)
        {
            player.SetOnPlayerMove();
            player.m_firstInput = true;
        }
    }

    // Function bind to input canceled
    void StopGetMoveInput(InputAction.CallbackContext context)
    {
        m_moveValue = Vector2.zero;

        // On release, ground drag slows the player to a stop, while in the air drag stays zero.
        switch (m_curState)
        {
            case PlayerMoveState.grounded:
                player.m_playerRigidbody.drag = player.m_playerGroundDrag;
                break;
            case PlayerMoveState.jumping:
                player.m_playerRigidbody.drag = 0;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Declared async void so the 400 ms wait does not hold up the input callback. The continuation
    /// still runs if the state has been left by then.
    /// </summary>
    async void Jump(InputAction.CallbackContext context)
    {
        if (m_curState == PlayerMoveState.grounded)
        {
            if (!m_canJump)
            {
                return;
            }
            m_canJump = false;
            m_curJumpDecreaseSpeed = player.m_jumpDecreaseSpeed;
            player.m_canLongJump = true;

            // Zeroing vertical velocity first gives every jump the same start, whatever the rise
            // or fall before it. The impulse is a quarter of m_playerJumpForce.
            player.m_playerRigidbody.velocity = new Vector3(player.m_playerRigidbody.velocity.x, 0f, player.m_playerRigidbody.velocity.z);
            player.m_playerRigidbody.AddForce(player.transform.up * player.m_playerJumpForce / 4, ForceMode.Impulse);

            m_canCheckGround = false;
            await Task.Delay(400);
            m_canCheckGround = true;
            m_canJump = true;
        }
    }

    void StopJump(InputAction.CallbackContext context)
    {
        // Releasing Space ends the long jump on the manager and resets its timer.
        player.m_canLongJump = false;
        player.m_longJumpTime = 0f;
    }

    /// <summary>
    /// Pushes along the input direction at ground speed, whatever the current state.
    /// </summary>
    void MovePlayer()
    {
        moveDirection = player.transform.forward * m_moveValue.y +
            player.transform.right * m_moveValue.x;

        player.m_playerRigidbody.AddForce(moveDirection * player.m_playerSpeed * 10f, ForceMode.Force);
    }

    /// <summary>
    /// Applies the same horizontal cap as FixedUpdate and logs the clamped vector when the cap
    /// applies.
    /// </summary>
    void SpeedControl()
    {
        Vector3 flatVel = new Vector3(player.m_playerRigidbody.velocity.x, 0f, player.m_playerRigidbody.velocity.z);
        float maxVelocity = _playerMaxGroundVelocity;
        switch (m_curState)
        {
            case PlayerMoveState.grounded:
                maxVelocity = _playerMaxGroundVelocity;
                break;
            case PlayerMoveState.jumping:
                maxVelocity = _playerMaxAirVelocity;
                break;
            default:
                break;
        }

        if (flatVel.magnitude > maxVelocity)
        {
            Vector3 limitedVel = flatVel.normalized * maxVelocity;
            player.m_playerRigidbody.velocity = new Vector3(limitedVel.x, player.m_playerRigidbody.velocity.y, limitedVel.z);
            Debug.Log(limitedVel);
        }
    }
}
