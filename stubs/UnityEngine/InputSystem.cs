// Stand-in for Unity's Input System package (UnityEngine.InputSystem): only what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public class InputControl
    {
        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
    }

    public class ButtonControl : InputControl
    {
        public bool isPressed => InputState.IsHeld(name);
        public bool wasPressedThisFrame => InputState.WasPressed(name);
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl
    {
        internal Func<Vector2> m_read = () => default;
        public Vector2 ReadValue() => m_read();
    }

    public class InputDevice : InputControl
    {
        public InputDevice() { device = this; }
    }

    public class Keyboard : InputDevice
    {
        readonly Dictionary<string, KeyControl> m_keys = new Dictionary<string, KeyControl>(StringComparer.OrdinalIgnoreCase);
        public static Keyboard current { get; } = new Keyboard { name = "Keyboard" };
        public KeyControl escapeKey => Key("escape");

        internal KeyControl Key(string key)
        {
            if (key.Length == 1) key = key.ToLowerInvariant();
            if (!m_keys.TryGetValue(key, out KeyControl k)) m_keys[key] = k = new KeyControl { name = key, device = this };
            return k;
        }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control delta { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }

        public Mouse()
        {
            name = "Mouse";
            delta = new Vector2Control { name = "delta", device = this, m_read = () => InputState.s_delta };
            leftButton = new ButtonControl { name = "leftButton", device = this };
            rightButton = new ButtonControl { name = "rightButton", device = this };
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current => null;
        public Vector2Control rightStick { get; } = new Vector2Control { name = "rightStick" };
    }

    public static class InputControlPath
    {
        [Flags] public enum HumanReadableStringOptions { None = 0, OmitDevice = 2 }

        // "<Keyboard>/j" -> ("Keyboard", "j").
        static bool Split(string path, out string device, out string control)
        {
            string[] parts = (path ?? "").Split('/', 2);
            device = parts[0].Trim('<', '>');
            control = parts.Length > 1 ? parts[1] : "";
            return control.Length > 0;
        }

        internal static InputControl Resolve(string path)
        {
            if (!Split(path, out string device, out string control)) return null;
            if (device.Equals("Keyboard", StringComparison.OrdinalIgnoreCase)) return Keyboard.current.Key(control);
            if (!device.Equals("Mouse", StringComparison.OrdinalIgnoreCase)) return null;
            return control.ToLowerInvariant() switch
            {
                "delta" => Mouse.current.delta, "leftbutton" => Mouse.current.leftButton, "rightbutton" => Mouse.current.rightButton, _ => null,
            };
        }

        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            if (!Split(path, out string device, out string name)) return path ?? "";
            name = char.ToUpperInvariant(name[0]) + name.Substring(1);
            return (options & HumanReadableStringOptions.OmitDevice) != 0 ? name : name + " [" + device + "]";
        }
    }

    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => string.IsNullOrEmpty(overridePath) ? path : overridePath;
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> m_maps = new List<InputActionMap>();

        static string Str(JsonElement e, string n) => e.TryGetProperty(n, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        static bool Bool(JsonElement e, string n) => e.TryGetProperty(n, out JsonElement v) && v.ValueKind == JsonValueKind.True;
        static IEnumerable<JsonElement> Arr(JsonElement e, string n) =>
            e.TryGetProperty(n, out JsonElement v) && v.ValueKind == JsonValueKind.Array ? v.EnumerateArray() : Enumerable.Empty<JsonElement>();

        public static InputActionAsset FromJson(string json)
        {
            InputActionAsset asset = CreateInstance<InputActionAsset>();
            using JsonDocument doc = JsonDocument.Parse(json);
            asset.name = Str(doc.RootElement, "name");
            foreach (JsonElement m in Arr(doc.RootElement, "maps"))
            {
                InputActionMap map = new InputActionMap(Str(m, "name"));
                foreach (JsonElement a in Arr(m, "actions"))
                {
                    InputActionType type = Enum.TryParse(Str(a, "type"), out InputActionType t) ? t : InputActionType.Value;
                    map.m_actions.Add(new InputAction(Str(a, "name"), type)
                    {
                        m_map = map, expectedControlType = Str(a, "expectedControlType"),
                        m_initialCheck = type == InputActionType.Value || Bool(a, "initialStateCheck"),
                    });
                }
                foreach (JsonElement b in Arr(m, "bindings"))
                    map.FindAction(Str(b, "action"))?.m_bindings.Add(new InputBinding
                    {
                        name = Str(b, "name"), path = Str(b, "path"),
                        isComposite = Bool(b, "isComposite"), isPartOfComposite = Bool(b, "isPartOfComposite"),
                    });
                asset.m_maps.Add(map);
            }
            return asset;
        }

        public InputActionMap FindActionMap(string name, bool throwIfNotFound = false)
        {
            InputActionMap map = m_maps.Find(m => string.Equals(m.name, name, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound) throw new ArgumentException("Cannot find action map '" + name + "' in '" + this.name + "'");
            return map;
        }
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> m_actions = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }
        public string name { get; private set; }
        public IReadOnlyList<InputAction> actions => m_actions;
        public bool enabled { get; private set; }

        // Value actions check the state at the next frame, so a key still held acts again.
        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputState.s_enabledMaps.Add(this);
            foreach (InputAction a in m_actions) { a.Stop(false); if (a.m_initialCheck) InputState.s_checks.Add(a); }
        }

        public void Disable()
        {
            if (!enabled) return;
            InputState.s_enabledMaps.Remove(this);
            foreach (InputAction a in m_actions) { InputState.s_checks.Remove(a); a.Stop(true); }
            enabled = false;
        }

        internal void Reset()
        {
            enabled = false;
            foreach (InputAction a in m_actions) a.Stop(false);
        }

        public InputAction FindAction(string name, bool throwIfNotFound = false)
        {
            InputAction action = m_actions.Find(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound) throw new ArgumentException("No action '" + name + "' in map '" + this.name + "'");
            return action;
        }
    }

    public class InputAction
    {
        internal readonly List<InputBinding> m_bindings = new List<InputBinding>();
        internal InputActionMap m_map;
        internal bool m_initialCheck;
        bool m_inProgress;
        object m_value;

        public InputAction(string name = null, InputActionType type = InputActionType.Value) { this.name = name; this.type = type; }
        public string name { get; private set; }
        public InputActionType type { get; private set; }
        public string expectedControlType { get; internal set; }
        public bool enabled => m_map != null && m_map.enabled;
        public IReadOnlyList<InputBinding> bindings => m_bindings;
        public IReadOnlyList<InputControl> controls =>
            m_bindings.Where(b => !b.isComposite).Select(b => InputControlPath.Resolve(b.effectivePath)).Where(c => c != null).Distinct().ToList();

        public event Action<CallbackContext> performed, canceled;

        public TValue ReadValue<TValue>() where TValue : struct => enabled && m_value is TValue v ? v : default;

        bool isVector => expectedControlType == "Vector2" || m_bindings.Exists(b => b.isComposite);
        static bool Held(InputBinding b) => InputControlPath.Resolve(b.effectivePath) is ButtonControl c && c.isPressed;
        internal bool IsBoundTo(InputControl control) => m_bindings.Exists(b => !b.isComposite && InputControlPath.Resolve(b.effectivePath) == control);

        float Part(int i, string name) =>
            m_bindings.Skip(i + 1).TakeWhile(b => b.isPartOfComposite).Any(b => b.name.Equals(name, StringComparison.OrdinalIgnoreCase) && Held(b)) ? 1f : 0f;

        // A button is 1 or 0; a 2D vector composite is (right - left, up - down), normalized.
        object Compute()
        {
            if (!isVector) return m_bindings.Exists(b => !b.isComposite && !b.isPartOfComposite && Held(b)) ? 1f : 0f;
            Vector2 best = new Vector2(0f, 0f);
            for (int i = 0; i < m_bindings.Count; i++)
            {
                Vector2 v = m_bindings[i].isComposite ? new Vector2(Part(i, "right") - Part(i, "left"), Part(i, "up") - Part(i, "down")) : best;
                if (v.sqrMagnitude > best.sqrMagnitude) best = v.normalized;
            }
            return best;
        }

        // Performed when it goes on (and, for values, on each change); canceled when it goes back to zero.
        internal void Evaluate()
        {
            object value = Compute();
            bool on = value is Vector2 v ? v.sqrMagnitude > 0f : (float)value > 0f, changed = !value.Equals(m_value);
            m_value = value;
            if (on && (!m_inProgress || (type != InputActionType.Button && changed))) Raise(performed, true, value);
            else if (!on && m_inProgress) Raise(canceled, false, value);
        }

        internal void Stop(bool cancel)
        {
            if (cancel && m_inProgress) Raise(canceled, false, isVector ? new Vector2(0f, 0f) : 0f);
            m_inProgress = false;
            m_value = null;
        }

        void Raise(Action<CallbackContext> handlers, bool inProgress, object value)
        {
            m_inProgress = inProgress;
            if (handlers == null) return;
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
                try { handler(new CallbackContext { m_value = value }); }
                catch (Exception e) { Debug.LogException(e); }
        }

        public struct CallbackContext
        {
            internal object m_value;
            public TValue ReadValue<TValue>() where TValue : struct => m_value is TValue v ? v : default;
        }
    }

    public class InputActionReference : ScriptableObject
    {
        InputAction m_action;
        public InputAction action => m_action;
        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.m_action = action;
            return reference;
        }
    }

    public static class InputActionRebindingExtensions
    {
        public static int GetBindingIndexForControl(this InputAction action, InputControl control) =>
            action.m_bindings.FindIndex(b => !b.isComposite && InputControlPath.Resolve(b.effectivePath) == control);

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1) =>
            new RebindingOperation { m_action = action, m_index = bindingIndex };

        // Once started, the next key or button pressed (not excluded) becomes the binding's override path.
        public sealed class RebindingOperation : IDisposable
        {
            internal InputAction m_action;
            internal int m_index;
            readonly List<string> m_excluded = new List<string>();
            Action<RebindingOperation> m_onComplete;

            public RebindingOperation WithControlsExcluding(string path) { m_excluded.Add(path); return this; }
            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { m_onComplete = callback; return this; }
            public RebindingOperation Start() { InputState.s_rebinding = this; return this; }
            public void Dispose() { if (InputState.s_rebinding == this) InputState.s_rebinding = null; }

            internal bool TryMatch(InputControl control)
            {
                if (m_excluded.Any(p => p.Trim('<', '>').Equals(control.device.name, StringComparison.OrdinalIgnoreCase))) return false;
                List<InputBinding> bindings = m_action.m_bindings;
                int i = m_index >= 0 ? m_index : bindings.FindIndex(b => !b.isComposite && !b.isPartOfComposite);
                if (i >= 0 && i < bindings.Count)
                {
                    InputBinding b = bindings[i];
                    b.overridePath = "<" + control.device.name + ">/" + control.name;
                    bindings[i] = b;
                }
                InputState.s_rebinding = null;
                try { m_onComplete?.Invoke(this); }
                catch (Exception e) { Debug.LogException(e); }
                return true;
            }
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions;
        public string defaultActionMap = "Player";
        InputActionMap m_current;

        public InputActionMap currentActionMap => m_current;

        public void SwitchCurrentActionMap(string mapName)
        {
            InputActionMap map = actions ? actions.FindActionMap(mapName) : null;
            if (map == null) { Debug.LogError("Cannot find action map '" + mapName + "'"); return; }
            m_current?.Disable();
            m_current = map;
            if (isActiveAndEnabled) map.Enable();
        }

        void OnEnable()
        {
            if (m_current == null && actions) m_current = actions.FindActionMap(defaultActionMap);
            m_current?.Enable();
        }

        void OnDisable() => m_current?.Disable();
    }
}
