/*
 * First-person look. Each frame it adds the mouse delta, divided by 15, to the gamepad right
 * stick, times 2, and scales the sum by mouseSensitivity × 0.01. It then pitches this transform
 * and turns playerBody about its up axis. Escape unlocks the cursor and a left or right click
 * locks it again; the view turns only while the cursor is locked.
 */
using UnityEngine;
using UnityEngine.InputSystem;



public class LookWithMouse : MonoBehaviour
{
    public float mouseSensitivity = 100f;

    public Transform playerBody;
    private float xRotation = 0f;
    private const float k_MouseSensitivityMultiplier = 0.01f;

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
    // Update is called once per frame
    void Update()
    {
        bool pauseButtonPressed = false;
        bool resumeButtonPressed = false;
        float lookAxisX = 0f;
        float lookAxisY = 0f;

        // If there's a mouse, get mouse input
        if (Mouse.current != null)
        {
            Vector2 mouseDelta = Mouse.current.delta.ReadValue() / 15f;
            lookAxisX += mouseDelta.x;
            lookAxisY += mouseDelta.y;
            resumeButtonPressed = Mouse.current.leftButton.wasPressedThisFrame || Mouse.current.rightButton.wasPressedThisFrame;
        }

        // If there's a gamepad, add the gamepad's stick input to the mouse input
        if (Gamepad.current != null)
        {
            Vector2 gamepadDelta = Gamepad.current.rightStick.ReadValue() * 2f;
            lookAxisX += gamepadDelta.x;
            lookAxisY += gamepadDelta.y;
        }
        if (Keyboard.current != null)
        {
            pauseButtonPressed = Keyboard.current.escapeKey.wasPressedThisFrame;
        }

        // Example: a mouse delta of 30 becomes 2, and 2 × 100 × 0.01 gives a 2 degree turn.
        float lookAxisXWithSensitivity = lookAxisX * mouseSensitivity * k_MouseSensitivityMultiplier;
        float lookAxisYWithSensitivity = lookAxisY * mouseSensitivity * k_MouseSensitivityMultiplier;
        if (pauseButtonPressed)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        // Resume is checked after pause, so an Escape press and a click in the same frame leave
        // the cursor locked.
        if (resumeButtonPressed)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

        }
        if (Cursor.lockState == CursorLockMode.Locked)
        {
            // Pitch is kept in a field rather than read back from the transform, so the ±90 clamp
            // works on the sum of all past input; subtracting makes upward input look up.
            xRotation = xRotation - lookAxisYWithSensitivity;
            xRotation = Mathf.Clamp(xRotation, -90f, 90f);
            transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
            playerBody.Rotate(Vector3.up * lookAxisXWithSensitivity);
        }
    }
}
