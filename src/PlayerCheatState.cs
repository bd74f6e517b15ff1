/*
 * Moves the player freely without physics. Gravity is off while the state is active. Mouse motion
 * steers the camera handler and the orientation, and held keys shift the transform directly along
 * the camera's own axes. Pressing T hands control back to the moving state.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerCheatState : PlayerBaseState
{
    /// <summary>
    /// Accumulated yaw and pitch. They are not reset on entry, so the view resumes from the angles
    /// of the previous cheat session rather than from the current camera.
    /// </summary>
    private float rotX = 0;
    private float rotY = 0;

    public override void Awake(PlayerStateManager playerManager)
    {
    }

    public override void EnterState(PlayerStateManager playerManager)
    {
        playerManager.m_playerRigidbody.useGravity = false;
    }

    public override void ExitState(PlayerStateManager playerManager)
    {
        playerManager.m_playerRigidbody.useGravity = true;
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
        // Moovement
        float rotX = Input.GetAxisRaw("Mouse X") * Time.fixedDeltaTime * playerManager.m_sensX;
        float rotY = Input.GetAxisRaw("Mouse Y") * Time.fixedDeltaTime * playerManager.m_sensY;

        // The this prefix writes the fields, while the locals of the same names hold only this
        // frame's delta.
        this.rotX += rotX;
        this.rotY -= rotY;
        // Only pitch is clamped, to plus or minus 90. Yaw grows without bound, and
        // Quaternion.Euler wraps it.
        this.rotY = Mathf.Clamp(this.rotY, -90f, 90f);

        playerManager.m_playerCameraHandler.transform.rotation = Quaternion.Euler(this.rotY, this.rotX, 0f);
        playerManager.m_orientation.rotation = Quaternion.Euler(0f, this.rotX, 0f);

        if (Input.GetKeyDown(KeyCode.T))
        {
            playerManager.SwitchState(playerManager.playerMovingState);
        }
        // Each held key adds a whole unit camera axis once per Update, so the distance covered
        // follows the frame count. Opposite keys held together cancel out.
        if (Input.GetKey(KeyCode.Z))
            playerManager.transform.position += playerManager.m_playerCameraHandler.transform.forward;
        if (Input.GetKey(KeyCode.S))
            playerManager.transform.position += -playerManager.m_playerCameraHandler.transform.forward;
        if (Input.GetKey(KeyCode.Q))
            playerManager.transform.position += -playerManager.m_playerCameraHandler.transform.right;
        if (Input.GetKey(KeyCode.D))
            playerManager.transform.position += playerManager.m_playerCameraHandler.transform.right;
        if (Input.GetKey(KeyCode.E))
            playerManager.transform.position += playerManager.m_playerCameraHandler.transform.up;
        if (Input.GetKey(KeyCode.A))
            playerManager.transform.position += -playerManager.m_playerCameraHandler.transform.up;

    }
}
