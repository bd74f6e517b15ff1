/*
 * Contract that every player state implements: lifecycle hooks, entry and exit, frame and physics
 * updates, and trigger and collision callbacks. Each call receives the PlayerStateManager that
 * holds the rigidbody, settings and shared fields.
 */
using UnityEngine;

public abstract class PlayerBaseState
{
    public abstract void Awake(PlayerStateManager playerManager);
    public abstract void Start(PlayerStateManager playerManager);
    public abstract void EnterState(PlayerStateManager playerManager);
    public abstract void FixedUpdate(PlayerStateManager playerManager);
    public abstract void Update(PlayerStateManager playerManager);
    public abstract void ExitState(PlayerStateManager playerManager);

    public abstract void OnTriggerEnter(PlayerStateManager playerManager, Collider other);
    public abstract void OnTriggerExit(PlayerStateManager playerManager, Collider other);
    public abstract void OnCollisionEnter(PlayerStateManager playerManager,Collision other);
    public abstract void OnCollisionExit(PlayerStateManager playerManager,Collision other);


}
