/*
 * A state that does nothing. Every callback is empty, so while this state is active the body,
 * input and camera get no handling from the current state.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerWaitState : PlayerBaseState
{
    public override void Awake(PlayerStateManager playerManager)
    {
    }

    /// <summary>
    /// Entering changes nothing, so gravity, drag and input stay as the previous state's ExitState
    /// left them.
    /// </summary>
    public override void EnterState(PlayerStateManager playerManager)
    {
    }

    public override void ExitState(PlayerStateManager playerManager)
    {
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
    }
}
