/*
 * Holds the player on a creep joint and lets them look around and leap off it. On entry it turns
 * gravity off, stops the body, locks the joints, pushes the attached creep body forward and
 * records the camera handler's rotation as the look reference. Exit undoes these steps and clears
 * the joint. Update turns mouse motion into a bounded look around that reference. Jump, reached
 * from the Space action or the scroll wheel, aims the body along the camera yaw and passes a
 * combined direction to the manager's JumpFromCreep.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class PLayerCreepState : PlayerBaseState
{
    /// <summary>
    /// Cached in Awake so Jump, which as an input callback gets no manager argument, can reach the
    /// manager.
    /// </summary>
    private PlayerStateManager m_player;
    private Quaternion m_lastCameraHandlerRotation;
    private bool m_canJump = true;

    private float m_yRot = 0f;
    private float m_xRot = 0f;
    private float _angleView = 45f;
    private float _creepClimbSpeed = 1f;

    /// <summary>
    /// Entry pitch as a signed angle, so the pitch clamp in Update works around zero rather than on
    /// a 0-360 value.
    /// </summary>
    private float m_xStartRot;

    public override void Awake(PlayerStateManager playerManager)
    {
        m_player = playerManager;

        _angleView = playerManager.m_creepAngleView;
        _creepClimbSpeed = playerManager.m_creepClimbSpeed;
    }

    public override void EnterState(PlayerStateManager playerManager)
    {
        playerManager.m_playerRigidbody.useGravity = false;
        playerManager.m_playerRigidbody.velocity = Vector3.zero;
        playerManager.m_canGetCreep = false;
        playerManager.SetJoints(PlayerStateManager.jointsStates.locked);

        playerManager.m_inputPlayer.Enable();
        playerManager.m_inputPlayer.FindAction("Space").performed += Jump;

        var creep = playerManager.m_creepJoint.connectedBody;
        if (creep != null)
            creep.AddForce(playerManager.transform.forward * playerManager.m_creepAddForce);
        m_canJump = true;
        m_lastCameraHandlerRotation = playerManager.m_playerCameraHandler.transform.rotation;
        m_xStartRot = m_lastCameraHandlerRotation.eulerAngles.x;
        // Euler x comes back in the 0-360 range, and values over 180 are upward looks: 350 becomes
        // (360-350)*-1 = -10, while 30 stays 30.
        if(m_lastCameraHandlerRotation.eulerAngles.x > 180f)
        {
            if (m_lastCameraHandlerRotation.eulerAngles.x >= 360f)
            {
                m_xStartRot = 0f;
            }
            else
            {
                m_xStartRot = (360f - m_lastCameraHandlerRotation.eulerAngles.x) * -1f;
            }
        }
    }

    public override void ExitState(PlayerStateManager playerManager)
    {
        playerManager.m_playerRigidbody.useGravity = true;
        playerManager.m_lastCreep = null;
        playerManager.SetJoints(PlayerStateManager.jointsStates.free);
        playerManager.m_creepJoint.connectedBody = null;

        playerManager.m_inputPlayer.Disable();
        playerManager.m_inputPlayer.FindAction("Space").performed -= Jump;

        playerManager.m_creepJoint.targetPosition = Vector3.zero;
        m_xRot = 0f;
        m_yRot = 0f;
    }

    public override void FixedUpdate(PlayerStateManager playerManager)
    {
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
        float rotX = Input.GetAxisRaw("Mouse X") * Time.fixedDeltaTime * playerManager.m_sensX;
        float rotY = Input.GetAxisRaw("Mouse Y") * Time.fixedDeltaTime * playerManager.m_sensY;

        m_yRot += rotX;
        m_xRot -= rotY;
        m_xRot = Mathf.Clamp(m_xRot, -90f, 90f);
        // Yaw stays within the configured view angle on either side of the entry yaw: with 45 it
        // sweeps from entry-45 to entry+45.
        m_yRot = Mathf.Clamp(m_yRot, -_angleView, _angleView);

        // Pitch is clamped again after the entry pitch is added: a start of -10 with an offset of
        // -85 gives -95, which is held at -90.
        var xRot = Mathf.Clamp(m_xRot + m_xStartRot, -90f, 90f);

        m_player.m_playerCameraHandler.transform.rotation = Quaternion.Euler(xRot, m_yRot + m_lastCameraHandlerRotation.eulerAngles.y, 0);

        // The scroll wheel jumps once per entry, because only EnterState sets m_canJump back to
        // true.
        if(Input.mouseScrollDelta != Vector2.zero && m_canJump)
        {
            m_canJump = false;
            Jump(new InputAction.CallbackContext());
        }
        
    }

    void Jump(InputAction.CallbackContext obj)
    {
        // Aligning the body to the camera yaw first makes its forward axis match the look
        // direction used below.
        m_player.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, m_player.m_playerCameraHandler.transform.rotation.eulerAngles.y, 0f));
        // Half of the forward and up push comes from the body axes, and the rest from the camera's
        // forward divided by m_creepPlayerForwardJumpForce, so camera pitch tilts the jump:
        // multipliers 10 and 4 with a divisor of 2 give 5 forward plus 2 up from each part.
        Vector3 direction = m_player.gameObject.transform.forward * m_player.m_creeForwardForceMultiplier / 2 +
            Vector3.up * m_player.m_creepUpForceMultiplier / 2;
        direction += (m_player.m_playerCameraHandler.transform.forward * m_player.m_creeForwardForceMultiplier / m_player.m_creepPlayerForwardJumpForce +
            Vector3.up * m_player.m_creepUpForceMultiplier / m_player.m_creepPlayerForwardJumpForce);

        // m_lastCreep must be set here, because its m_parent is read before the reference is
        // cleared.
        m_player.m_lastCreepJumped = m_player.m_lastCreep.m_parent;
        m_player.m_lastCreep = null;

        m_player.JumpFromCreep(direction, m_player.m_creepJumpForce);
    }
}
