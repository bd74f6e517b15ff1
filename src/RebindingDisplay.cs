/*
 * Lets the player rebind the jump action interactively. StartRebinding swaps the prompt objects,
 * moves input to the UI action map and listens for any non-mouse control. RebindComplete shows the
 * new binding's readable name, disposes the operation, restores the Player map and raises the
 * game-resume event.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;

public class RebindingDisplay : MonoBehaviour
{
    [SerializeField]
    InputActionReference jumpAction;

    [SerializeField]
    PlayerStateManager playerStateManager;

    [SerializeField]
    TMP_Text bindingDisplayNameText;

    [SerializeField]
    GameObject startRebindObject;

    [SerializeField]
    GameObject waitingForInputObject;

    InputActionRebindingExtensions.RebindingOperation rebindingOperations;

    void Start()
    {
        // The spawned player's state manager replaces the inspector value only when the scene
        // manager has one cached.
        if (SingletonSceneManager.Instance.m_playerStateManagerReference)
            playerStateManager = SingletonSceneManager.Instance.m_playerStateManagerReference;
    }

    public void StartRebinding()
    {
        startRebindObject.SetActive(false);
        waitingForInputObject.SetActive(true);

        playerStateManager.m_playerInput.SwitchCurrentActionMap("UI");

        rebindingOperations = jumpAction.action.PerformInteractiveRebinding()
        .WithControlsExcluding("Mouse")
        .OnMatchWaitForAnother(0.1f)
        .OnComplete(operation => RebindComplete())
        .Start();
    }

    void RebindComplete()
    {
        // The binding index comes from the action's first control, so the text shows whichever
        // binding now resolves to that control.
        int bindingIndex = jumpAction.action.GetBindingIndexForControl(jumpAction.action.controls[0]);

        bindingDisplayNameText.text = InputControlPath.ToHumanReadableString(jumpAction.action.bindings[bindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice, null);
        rebindingOperations.Dispose();

        startRebindObject.SetActive(true);
        waitingForInputObject.SetActive(false);

        playerStateManager.m_playerInput.SwitchCurrentActionMap("Player");
        GameManager.onGameResume?.Invoke();
    }

}
