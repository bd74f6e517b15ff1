/*
 * Drives the game from text commands on standard input. Main sets Host.Echo and calls
 * Scenes.Register, both before Host.Start and before any line is read. Each input line then goes
 * to Run, which splits it into a command word, a first argument and the rest. Run either forwards
 * the command to Host as a key, mouse, scroll or wait, sets a TextMeshPro input field, clicks a
 * control by name, or prints a snapshot of the scene. Printing commands return text that ends in a
 * newline; the others return null, so Main writes nothing for them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the Unity player's part. Registers the scenes, starts at build index 0 and reads one
/// command a line from standard input as the player's keys, mouse and clicks.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Host.Echo = true;
        Scenes.Register();
        string line;
        Host.Start();
        // The quit check comes first, so no further line is read once a quit is requested. A null
        // from ReadLine means input has ended and also stops the loop.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Run(line);
            if (output != null) Console.Write(output);
        }
        return 0;
    }

    /// <summary>
    /// Runs one command; returns what it prints, or null.
    /// </summary>
    public static string Run(string line)
    {
        line = line.Trim();
        // Lines that trimming leaves empty, and lines starting with #, are comments and produce no
        // output. Every line that gets past this check has at least one word, so words[0] exists.
        if (line.Length == 0 || line.StartsWith("#")) return null;
        // The line splits into at most three parts, so the last part keeps its inner spaces: "type
        // Name hello world" gives words[2] = "hello world".
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "type":
                TMP_InputField field = Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.name == arg);
                if (field == null) return $"no input field {arg}\n";
                // The text setter replaces the whole content and raises onValueChanged, which runs
                // the verify callback wired in Scenes.Field. With no third word, the field is
                // emptied.
                field.text = words.Length > 2 ? words[2] : "";
                return null;
            case "click":
                return Click(arg);
            case "press":
                Host.Press(arg);
                return null;
            case "release":
                Host.Release(arg);
                return null;
            case "tap":
                Host.Press(arg);
                // The key stays down for the 0.02 passed to Host.Wait before it is released.
                Host.Wait(0.02f);
                Host.Release(arg);
                return null;
            case "mouse":
                // This command needs two numbers. With only one, words[2] is out of range and
                // throws.
                Host.MoveMouse(Number(arg), Number(words[2]));
                return null;
            case "scroll":
                Host.Scroll(Number(arg));
                return null;
            case "wait":
                Host.Wait(Number(arg));
                return null;
            case "gizmos":
                // Each gizmo goes on its own line. With no gizmos the result is an empty string,
                // not null.
                return string.Concat(Host.DrawGizmos().Select(g => g + "\n"));
            case "show":
                return Show();
            default:
                return $"unknown command: {line}\n";
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse with a dot whatever the machine's locale is.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Tries a uGUI Button first, then a Toggle, then a UI Toolkit Button in any UIDocument, so a
    /// uGUI control wins when names collide. Returns a message only when nothing matches or the
    /// button is not interactable.
    /// </summary>
    static string Click(string name)
    {
        UnityEngine.UI.Button button = Object.FindObjectsOfType<UnityEngine.UI.Button>().FirstOrDefault(b => b.name == name);
        if (button != null)
        {
            if (!button.interactable) return $"{name} is not interactable\n";
            // This runs the listeners added in Scenes.Button directly, without any pointer events.
            button.onClick.Invoke();
            return null;
        }
        Toggle toggle = Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.name == name);
        if (toggle != null)
        {
            // Flipping isOn raises onValueChanged, which runs the callback wired in Scenes.Toggle.
            toggle.isOn = !toggle.isOn;
            return null;
        }
        foreach (UIDocument document in Object.FindObjectsOfType<UIDocument>())
        {
            // Q finds the element by name in each document's tree. The first document that has a
            // match is the one clicked.
            UnityEngine.UIElements.Button element = document.rootVisualElement.Q<UnityEngine.UIElements.Button>(name);
            if (element == null) continue;
            Host.Click(element);
            return null;
        }
        return $"nothing to click named {name}\n";
    }

    static string Show()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine($"scene: {SceneManager.GetActiveScene().name}");
        PlayerStateManager player = Object.FindObjectOfType<PlayerStateManager>();
        if (player != null)
        {
            // This is null when there is no current state. In the moving state it becomes the
            // state's type name, a slash, and m_curState.
            string state = player.m_playerCurrentState?.GetType().Name;
            if (player.m_playerCurrentState == player.playerMovingState) state += "/" + player.playerMovingState.m_curState;
            text.AppendLine($"player: position {player.transform.position} velocity {player.m_playerRigidbody.velocity} state {state}");
        }
        text.AppendLine($"cursor: {Cursor.lockState}, visible {Cursor.visible}; time scale {Time.timeScale}");
        foreach (TMP_Text label in Object.FindObjectsOfType<TMP_Text>())
            text.AppendLine($"text {label.name}: {label.text}" + (label.color == Color.white ? "" : $" ({label.color})"));
        foreach (TMP_InputField field in Object.FindObjectsOfType<TMP_InputField>())
            text.AppendLine($"input {field.name}: {field.text}");
        foreach (UnityEngine.UI.Button button in Object.FindObjectsOfType<UnityEngine.UI.Button>())
            text.AppendLine($"button {button.name}: interactable {button.interactable}");
        foreach (Toggle toggle in Object.FindObjectsOfType<Toggle>())
            text.AppendLine($"toggle {toggle.name}: on {toggle.isOn}");
        BezierFollow ghost = Object.FindObjectOfType<BezierFollow>();
        PlayerRecreation recreation = Object.FindObjectOfType<PlayerRecreation>();
        // Both parts are needed for this line. Only levels build them, so the menu and hub
        // snapshots leave it out.
        if (ghost != null && recreation != null)
            text.AppendLine($"ghost: Ghost {ghost.transform.position} Phantom {recreation.m_playerPhantom.transform.position}");
        // Concat<Component> merges the three component arrays into one sequence, so one loop
        // prints every camera rig.
        foreach (Component rig in Object.FindObjectsOfType<CameraController>().Concat<Component>(Object.FindObjectsOfType<LookWithMouse>())
            .Concat(Object.FindObjectsOfType<CameraPosition>()))
            text.AppendLine($"camera {rig.name}: position {rig.transform.position} rotation {rig.transform.rotation.eulerAngles}");
        return text.ToString();
    }
}
