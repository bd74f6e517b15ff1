/*
 * Drives the player through interchangeable state objects. Update and FixedUpdate are forwarded to
 * the current PlayerBaseState, and SwitchState runs ExitState on the old state before EnterState
 * on the new one. The manager also holds the tuning values and shared fields the states read. It
 * keeps cooldowns for wall running and for grabbing a creep, a ConfigurableJoint that ties the
 * body to a creep's rigidbody, and the respawn logic. Other code reaches it through GameManager
 * events for spawn points, death and pause, and through the static onPlayerMove and onResetTimer
 * delegates.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
/// <summary>A function that determine the first state of the rigidbodythe state and the action of the actual state.</summary>
[RequireComponent(typeof(Rigidbody))]
public class PlayerStateManager : MonoBehaviour
{
    
    #region Variable
    #region Delegate
    /// <summary>
    /// These delegates are static, so their subscribers are shared by every instance; the SetOn
    /// methods invoke them, and an invocation with no subscribers does nothing.
    /// </summary>
    public delegate void OnPlayerMove();
    public static OnPlayerMove onPlayerMove =null;
    public delegate void OnResetTimer();
    public static OnResetTimer onResetTimer = null;
    #endregion
    #region Player state 
    /// <summary>
    /// Start accepts only these two values as the starting state; the other states are entered only
    /// through SwitchState.
    /// </summary>
    public enum PlayerStateEnum
        { MovingState, WallRunnigState }
    [HeaderAttribute("//—-------—------- References —-------—-------//")]
    [SpaceAttribute(10)]
    public Rigidbody m_playerRigidbody = null;
    public Transform m_orientation = null;
    public GameObject m_playerCameraHandler = null;
     public GameObject m_playerCameraChild= null;
    public GameObject m_cameraGO = null;
    public TextMeshProUGUI m_SpeedText = null;
    public GameObject m_playerPhantomPrefab = null;
   

    [HeaderAttribute("//—-------—------- INPUTS —-------—-------//")]
    [SpaceAttribute(10)]
    public PlayerInput m_playerInput = null;
    public InputActionMap m_actionMapUi = null;
  

    [HeaderAttribute("//—-------—------- Properties —-------—-------//")]
    [SpaceAttribute(10)]
    [Tooltip("")]public  PlayerStateManager.PlayerStateEnum m_playerStartState = PlayerStateManager.PlayerStateEnum.MovingState;
     public float m_longJumpTime = 0;
     public LayerMask m_groundLayers;
    #endregion

    #region MovementValues and Stade
    [HeaderAttribute("//—-------—------- WallRun —-------—-------//")]
    [SpaceAttribute(10)]
    [HeaderAttribute(" Movement ")]
    [Tooltip("")] public float m_wallRunSpeed;
    [Tooltip("")] public float m_reverseWallRunSpeed;
    [Tooltip("")] public LayerMask m_wallLayerMask;
    [HeaderAttribute(" Movement ")]
    [Tooltip("")] public float m_playerSpeed = 10f;
    [Tooltip("")] public float m_playerAirSpeed = 4f;
    [Tooltip("")] public float m_playerJumpForce = 20f;
    [Tooltip("")] public float m_fallMultiplier = 2.5f;
    [Tooltip("")]
    public float m_lowJumpMultiplier = 2f;
    [Tooltip("max time to longjump again;")]
    public float m_longJumpTimer = 0.3f;

    [Tooltip("the time we can hold long jump")]
    public float m_canHoldLongJump = 1f;
    [Tooltip("bool if we can long jump")]
    public bool m_canLongJump = true;
    [Tooltip("speed where the speed will decrease")]
    public float m_jumpDecreaseSpeed = 1f;
    [Tooltip("speed where the speed will decrease")]
    public float m_jumpDecreaseTime = 1f;



    [HeaderAttribute(" Max Velocity ")]
    [Tooltip("")] public float m_playerMaxGroundVelovity = 7f;
    [Tooltip("")] public float m_playerMaxAirVelovity = 8f;


    [HeaderAttribute(" Ground ")]
    [Tooltip("")] public float m_playerGroundDrag = 5f;
    public float m_groundCheckDistance = 2f;

    [HeaderAttribute(" Raycast ")]
    [Tooltip("")] public float m_yOffSetRaycast = 0.3f;
    [Tooltip("")] public float m_lerpCameraSpeed = 1f;
    [Tooltip("")] public float m_lerpChangeWallCameraSpeed = 3f;


    [HeaderAttribute(" Jump ")]
    [Tooltip("")] public float m_wallJumpForce = 3f;
    [Tooltip("")] public float m_forwardForceMultiplier = 1f;
    [Tooltip("")] public float m_upForceMultiplier = 1f;
    [Tooltip("")] public float m_wallNormalMultiplier = 1f;


    [HeaderAttribute(" Check ")]
    [Tooltip("")] public float m_wallCheckDistance = 1f;

    [HeaderAttribute(" ExitTime ")]
    [Tooltip("")] public float m_exittingWallTime = 1f;
    /// <summary>
    /// Seconds elapsed since m_canWallRun was cleared; Update sets it back to zero when the
    /// cooldown ends.
    /// </summary>
    private float m_canWallRunTime = 0f;
    [Tooltip("")] public float m_canWallRunTimer = 0.8f;
    public bool m_reverseWallRun =false;
    #endregion
    #region Base state

    public PlayerMovingState playerMovingState = new PlayerMovingState();
    public PlayerWallRunningState playerWallRunningState = new PlayerWallRunningState();
    public PLayerCreepState pLayerCreepState = new PLayerCreepState();
    public PlayerCheatState playerCheatState = new PlayerCheatState();
    /// <summary>
    /// Set by SwitchState. Start assigns it, and Unity runs Start before this component's first
    /// Update and FixedUpdate, which both call into it without a null check.
    /// </summary>
    [HideInInspector] public PlayerBaseState m_playerCurrentState = null;
    #endregion

    #region Creep
    [HeaderAttribute("//—-------—------- Creep —-------—-------//")]
    [SpaceAttribute(10)]
    [Header(" Movement ")]

    [HeaderAttribute(" Jump ")]
    [Tooltip("")] public float m_creepClimbSpeed = 1f;
    [Tooltip("")] public float m_creepJumpForce = 3f;
    [Tooltip("")] public float m_creepPlayerForwardJumpForce = 4f;
    [Tooltip("")] public float m_creeForwardForceMultiplier = 1f;
    [Tooltip("")] public float m_creepUpForceMultiplier = 1f;
    /// <summary>
    /// Cleared when OnTriggerEnter grabs a creep, and set again by Update after m_timeToGetOnCreep
    /// seconds with no creep held.
    /// </summary>
    [HideInInspector] public bool m_canGetCreep = true;
    [Tooltip("")] public float m_timeToGetOnCreep = 0.3f;
    /// <summary>
    /// Starts at 1, above the default m_timeToGetOnCreep of 0.3, so the first qualifying Update
    /// already restores m_canGetCreep.
    /// </summary>
    [HideInInspector] public float m_timerToGetCreep = 1f;
    [Tooltip("")] public float m_creepAddForce = 1f;
    [Tooltip("")] public float m_creepAngleView = 50f;


    #endregion

    #region  Camera
    [HeaderAttribute("//—-------—------- Camera —-------—-------//")]
    [SpaceAttribute(10)]

    [Tooltip("")] public float m_sensX = 100f;
    public float m_sensY = 100f;
    #endregion

    #region Bool
    /// <summary>
    /// Cleared by JumpFromWall. While it is false, StartWallRun and JumpFromWall return at once,
    /// until Update's cooldown sets it again.
    /// </summary>
    [HideInInspector] bool m_canWallRun = true;
    #endregion

   [HideInInspector] public GameObject m_currentWall = null;
    [HideInInspector] public Transform m_currentSpawnPoint;

    private SpeedTextUi m_speedText = null;

    /// <summary>
    /// The creep parent the player last jumped from. OnTriggerEnter ignores triggers whose m_parent
    /// matches it, and ResetInput clears it.
    /// </summary>
    [HideInInspector] public CreepCreator m_lastCreepJumped = null;
    [HideInInspector] public UnityEngine.InputSystem.InputActionMap m_inputPlayer;
    /// <summary>
    /// Non-null while a creep is held; it blocks new grabs and pauses the creep cooldown in Update.
    /// </summary>
    [HideInInspector] public CreepTrigger m_lastCreep= null;
    [HideInInspector] public float m_xRot = 0f;
     public float m_yRot = 0f;
    /// <summary>
    /// Awake replaces this with a joint added to this GameObject, and that joint is the one
    /// SetJoints configures.
    /// </summary>
    [HideInInspector] public ConfigurableJoint m_creepJoint = new ConfigurableJoint();


    [HideInInspector] public Vector3 m_respawnPosition;
    [HideInInspector] public bool m_firstInput = false;
    #endregion

    #region Method
    /// <summary>
    /// Lets the moving, wall running and creep states clean up; the cheat state gets no ExitState
    /// call here.
    /// </summary>
    private void OnDestroy()
    {
        Debug.Log("player has been destroyed");
        playerMovingState.ExitState(this);
        playerWallRunningState.ExitState(this);
        pLayerCreepState.ExitState(this);
    }

    /// <summary>
    /// The states' Awake runs before any EnterState. m_inputPlayer must be found here because
    /// OnEnable, which Unity calls right after Awake, subscribes to its Escape action.
    /// </summary>
    void Awake()
    {
        playerMovingState.Awake(this);
        playerWallRunningState.Awake(this);
        pLayerCreepState.Awake(this);

        m_inputPlayer = this.gameObject.GetComponent<UnityEngine.InputSystem.PlayerInput>().actions.FindActionMap("Player");

        m_creepJoint = this.gameObject.AddComponent<ConfigurableJoint>();
        // A zero spring on the Y drive means the joint does not pull the body vertically until
        // SetJoints locks it; the damper and maximum force are copied from the X drive.
        JointDrive drive = new JointDrive { positionSpring = 0,
                                            positionDamper = m_creepJoint.xDrive.positionDamper,
                                            maximumForce = m_creepJoint.xDrive.maximumForce
                                          };
        m_creepJoint.yDrive = drive;


    }

    private void OnEnable()
    {
        // OnDisable undoes each of these subscriptions, so a disabled or destroyed player stops
        // receiving the events.
        GameManager.onPlayerGetNewSpawn += GameManager_OnPlayerGetNewSpawn;
        GameManager.onPlayerDeath += GameManager_OnPlayerDeath;



        m_inputPlayer.FindAction("Escape", false).performed += PlayerStateManager_performed;


    }
    private void OnDisable()
    {
        GameManager.onPlayerGetNewSpawn -= GameManager_OnPlayerGetNewSpawn;
        GameManager.onPlayerDeath -= GameManager_OnPlayerDeath;

        m_inputPlayer.FindAction("Escape", false).performed -= PlayerStateManager_performed;
    }

    /// <summary>
    /// Escape toggles pause. When GameManager.m_isInGameSettings is set, it raises onGameResume and
    /// clears the flag; otherwise it raises onGamePause and sets the flag.
    /// </summary>
    private void PlayerStateManager_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (GameManager.m_isInGameSettings!=false)
        {
                    GameManager.onGameResume?.Invoke();
        Debug.Log(m_playerInput.currentActionMap.name);

        // Ajouté à la fin pour ne pas avoir de souci dans joueur character et camera si on pause dans un laps de temps de x-secondes, ca ne bloque pas le resume
                    GameManager.m_isInGameSettings= false;
        }
        else
        {
            GameManager.onGamePause?.Invoke();
            GameManager.m_isInGameSettings=true;
        }
    }

    void GameManager_OnPlayerGetNewSpawn(Transform _spawnPoint)
    {
        m_currentSpawnPoint = _spawnPoint;
    }
    void GameManager_OnPlayerDeath()
    {
        // Without a spawn point the player is placed at (0, 2, 0). Unlike Respawn, this leaves the
        // current state unchanged and does no rotation reset.
        transform.position = m_currentSpawnPoint != null ? m_currentSpawnPoint.position : Vector3.up * 2;
        m_playerRigidbody.velocity = Vector3.zero;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The speed readout is optional: FixedUpdate writes to it only if a SpeedTextUi instance
        // existed when Start ran.
        if (SpeedTextUi.instance)
        {
            m_speedText = SpeedTextUi.instance;
        }
        switch (m_playerStartState)
        {
            case PlayerStateEnum.MovingState:
                SwitchState(playerMovingState);
                break;
            case PlayerStateEnum.WallRunnigState:
                SwitchState(playerWallRunningState);
                break;
            default:
                break;
        }

        SetCursor(false);
        if (SingletonSceneManager.Instance != null)
        {
            // This is the starting spawn point; GameManager's onPlayerGetNewSpawn replaces it
            // later.
            m_currentSpawnPoint = SingletonSceneManager.Instance.m_playerStartPosition;
        }
        else
        {
            Debug.LogWarning("Aucun Moyen de set le spawnPoint du joueur ? \n Pas de scene Manager ?");
        }
    }

    void FixedUpdate()
    {
        m_playerCurrentState.FixedUpdate(this);

        // Speed is the magnitude of the velocity, shown with one decimal, so 12.04 is displayed as
        // Speed : 12.0.
        float playerSpeed = m_playerRigidbody.velocity.magnitude;

        if (m_speedText)
        {
            m_speedText.m_text.text = "Speed : " + playerSpeed.ToString("0.0");
        }


    }
    // Update is called once per frame
    void Update()
    {

        m_playerCurrentState.Update(this);

        if (!m_canWallRun)
        {
            // Cooldown example: with m_canWallRunTimer at 0.8 and 60 frames per second, wall
            // running is allowed again after about 48 frames.
            m_canWallRunTime += Time.deltaTime;
            if (m_canWallRunTime >= m_canWallRunTimer)
            {
                m_canWallRun = true;
                m_canWallRunTime = 0;
            }
        }

        // The creep cooldown runs only while no creep is held and the creep state is not the
        // current state.
        if ((m_lastCreep == null) && (m_playerCurrentState != pLayerCreepState))
        {
            m_timerToGetCreep += Time.deltaTime;
            if (m_timerToGetCreep >= m_timeToGetOnCreep)
            {
                m_canGetCreep = true;
                m_timerToGetCreep = 0;
            }
        }
        // Pressing R, read through the legacy input API, triggers a full reset through ResetInput.
        if (Input.GetKeyDown(KeyCode.R))
        {
            ResetInput();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // A grab needs four things: the cooldown finished, a CreepTrigger on the collider, no
        // creep already held, and a trigger whose parent differs from the one last jumped from.
        if (m_canGetCreep == false) { return; }
        CreepTrigger _creepTrigger;
        if (other.gameObject.TryGetComponent<CreepTrigger>(out _creepTrigger)
            && (m_lastCreep == null) && m_lastCreepJumped != _creepTrigger.m_parent)
        {
            // The joint connects to the trigger object's own rigidbody. Without one, the
            // connection is cleared and the method returns with no state change.
            if (_creepTrigger.gameObject.TryGetComponent<Rigidbody>(out Rigidbody _rb))
            {
                m_creepJoint.connectedBody = _rb;
            }
            else
            {
                m_creepJoint.connectedBody = null;
            }
            if (m_creepJoint.connectedBody == null)
            {
                return;
            }

            // The creep is recorded and the cooldown restarted before SwitchState, so the creep
            // state's EnterState already sees them.
            m_lastCreep = _creepTrigger;
            m_canGetCreep = false;
            m_timerToGetCreep = 0;

            SwitchState(pLayerCreepState);
        }
    }


    /// <summary>
    /// ExitState runs before the field changes, so the old state cleans up while it is still
    /// current; on the first call from Start there is nothing to exit.
    /// </summary>
    public void SwitchState(PlayerBaseState state)
    {
        if (m_playerCurrentState != null)
        {
            m_playerCurrentState.ExitState(this);
        }

        m_playerCurrentState = state;
        m_playerCurrentState.EnterState(this);
    }

    public void DieFromLava()
    {
        // may change as we do not know if we actually want to get back to the moving state... But it looks easier than predicting every state over 30
        SwitchState(playerMovingState);
        // Respawn switches to the moving state again, so the moving state's ExitState and
        // EnterState run twice on this path.
        Respawn();
    }

    public void StartWallRun(Vector3 normal)
    {
        if (m_canWallRun == false) { return; }
        // The wall normal and the current velocity are stored on the wall running state before it
        // is entered, so they are in place when its EnterState runs.
        playerWallRunningState.m_wallNormal = normal;
        playerWallRunningState.m_lastSpeed = m_playerRigidbody.velocity;
        SwitchState(playerWallRunningState);
    }

    public void ExitWallRun(Vector3 lastSpeed, float force = 1)
    {
        SwitchState(playerMovingState);
        // The impulse comes after the switch, so it adds to whatever the moving state's EnterState
        // did to the body.
        PlayerAddForce(lastSpeed, force);
    }
    public void JumpFromWall(Vector3 dir)
    {
        if (m_canWallRun == false) { return; }
        // Example: a direction of (0, 1, 1) with the default m_wallJumpForce of 3 gives an impulse
        // of (0, 3, 3). The cooldown starts only after the jump.
        ExitWallRun(dir, m_wallJumpForce);
        m_canWallRun = false;
    }
    public void JumpFromCreep(Vector3 dir, float force = 1)
    {
        SwitchState(playerMovingState);
        PlayerAddForce(dir, force);
    }



    public void PlayerAddForce(Vector3 dir, float force)
    {
        // ForceMode.Impulse changes the velocity at once by the impulse divided by the body's
        // mass.
        m_playerRigidbody.AddForce(dir * force, ForceMode.Impulse);
    }

    public bool CheckIfOnGround()
    {
        // The debug ray only shows in the editor. The result comes from a raycast straight down,
        // m_groundCheckDistance units long, starting at the object's pivot and hitting only
        // m_groundLayers.
        Debug.DrawRay(transform.position, Vector3.down * m_groundCheckDistance, Color.red);
        return Physics.Raycast(transform.position, Vector3.down, m_groundCheckDistance, m_groundLayers);
    }



    /// <summary>
    /// True frees and shows the cursor; false locks it to the window centre and hides it.
    /// </summary>
    public void SetCursor(bool bol)
    {
        if (bol)
        {
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
        }


        Cursor.visible = bol;
    }
    public void Respawn()
    {

        transform.position = m_currentSpawnPoint != null ? m_currentSpawnPoint.position : Vector3.up * 2;
        // The level's start rotation, or none without a SingletonSceneManager.
        Quaternion origineQua = SingletonSceneManager.Instance != null ? SingletonSceneManager.Instance.m_playerStartPosition.rotation : Quaternion.identity;
        // ResetAll runs after the switch, so the moving state applies the start rotation once it
        // is already current.
        m_firstInput = false;
        SwitchState(playerMovingState);
        playerMovingState.ResetAll(this, origineQua);

        // Velocity is zeroed last, so no momentum from before the respawn carries over.
        m_playerRigidbody.velocity = Vector3.zero;
    }
    public enum jointsStates
    {
        locked,
        free
    }
    public void SetJoints(jointsStates state)
    {
        switch (state)
        {
            case jointsStates.locked:


                // Locked blocks all rotation and X/Z sliding, leaves Y motion at its current
                // setting, and uses a Y drive spring of 200 to pull the body toward the joint's
                // target along Y.
                m_creepJoint.angularXMotion = ConfigurableJointMotion.Locked;
                m_creepJoint.angularYMotion = ConfigurableJointMotion.Locked;
                m_creepJoint.angularZMotion = ConfigurableJointMotion.Locked;
                m_creepJoint.xMotion = ConfigurableJointMotion.Locked;
                m_creepJoint.zMotion = ConfigurableJointMotion.Locked;

                JointDrive drivelocked = new JointDrive
                {
                    positionSpring = 200,
                    positionDamper = m_creepJoint.xDrive.positionDamper,
                    maximumForce = m_creepJoint.xDrive.maximumForce
                };

                m_creepJoint.yDrive = drivelocked;



                break;
            case jointsStates.free:

                // Free releases every axis and removes the Y spring, so the joint no longer holds
                // the body against the connected creep.
                m_creepJoint.angularXMotion = ConfigurableJointMotion.Free;
                m_creepJoint.angularYMotion = ConfigurableJointMotion.Free;
                m_creepJoint.angularZMotion = ConfigurableJointMotion.Free;
                m_creepJoint.xMotion = ConfigurableJointMotion.Free;
                m_creepJoint.yMotion = ConfigurableJointMotion.Free;
                m_creepJoint.zMotion = ConfigurableJointMotion.Free;
                JointDrive driveFree = new JointDrive
                {
                    positionSpring = 0,
                    positionDamper = m_creepJoint.xDrive.positionDamper,
                    maximumForce = m_creepJoint.xDrive.maximumForce
                };

                m_creepJoint.yDrive = driveFree;

                break;

        }
    }
    // Temporaire
    public void ResetInput()
    {
        // Respawn restores position, state and velocity. The steps after it reset the cursor and
        // the creep memory, and notify any timer listening to onResetTimer.
        Respawn();

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        // Clearing this lets OnTriggerEnter accept the creep last jumped from again.
        m_lastCreepJumped = null;
        //require refeencce of the UI timer reference
        SetOnResetTimer();


    }
    public void SetOnPlayerMove()
    {
        onPlayerMove?.Invoke();

    }

    public void SetOnResetTimer()
    {
        onResetTimer?.Invoke();

    }
    #endregion


}
