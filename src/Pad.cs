/*
 * Launch pad: a PlayerStateManager on a layer in m_targetLayer that enters the trigger loses its
 * long jump, is put in the propulsed state and gets m_forceToAdd as an impulse.
 */
using UnityEngine;

public class Pad : MonoBehaviour
{
    public Vector3 m_forceToAdd;
    public LayerMask m_targetLayer;

    private void OnTriggerEnter(Collider other)
    {
        // Matches when the mask holds the collider's layer.
        if (((1 << other.gameObject.layer) & m_targetLayer) != 0)
        {
            if (other.TryGetComponent<PlayerStateManager>(out PlayerStateManager player))
            {
                player.m_canLongJump = false;
                player.playerMovingState.m_curState = PlayerMovingState.PlayerMoveState.propulsed;
                Rigidbody rb = player.m_playerRigidbody;
                // Vertical speed is zeroed before the impulse, so the launch does not depend on
                // how fast the player was falling.
                rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                rb.AddForce(m_forceToAdd, ForceMode.Impulse);
            }
        }
    }
}
