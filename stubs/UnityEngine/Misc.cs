// Stand-in for Unity's smaller services: Debug, Gizmos, Application, Screen, Cursor, PlayerPrefs and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Host.Print(message?.ToString());
        public static void LogWarning(object message) => Host.Print("Warning: " + message);
        public static void LogError(object message) => Host.Print("Error: " + message);
        /// <summary>
        /// The context is dropped here, while Unity uses it to highlight that object when the log
        /// entry is selected.
        /// </summary>
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Host.Print("Exception: " + exception);
        /// <summary>
        /// Does nothing in this stub, while Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        internal static List<string> s_drawn;

        public static void DrawSphere(Vector3 center, float radius) => s_drawn?.Add($"sphere {center} r {radius}");
        public static void DrawLine(Vector3 from, Vector3 to) => s_drawn?.Add($"line {from} {to}");
    }

    public static class Application
    {
        public static void Quit() => Engine.s_quit = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1080 here, while Unity returns the current height of the window or screen in
        /// pixels.
        /// </summary>
        public static int height => 1080;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class PlayerPrefs
    {
        static readonly string s_path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.prefs");
        static Dictionary<string, string> s_values;

        static Dictionary<string, string> Values => s_values ??= File.Exists(s_path)
            ? File.ReadAllLines(s_path).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
            : new Dictionary<string, string>();

        public static string GetString(string key) => Values.TryGetValue(key, out string value) ? value : "";

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(s_path, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(s_path);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] m_types;
        public RequireComponent(Type type) { m_types = new[] { type }; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace ScreenLevelsCatalog.Pooling
{
    internal static class Placeholder { }
}
