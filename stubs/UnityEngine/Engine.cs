// Stand-in for Unity's player loop, scene manager and time: frames, messages, coroutines, scene loads, await context.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal readonly string m_name;
        internal readonly int m_buildIndex;
        internal bool m_loaded = true;

        internal SceneData(string name, int buildIndex)
        {
            m_name = name;
            m_buildIndex = buildIndex;
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => 0.02f * timeScale;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    internal sealed class FrameContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> m_queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => m_queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state) => d(state);

        internal void Drain()
        {
            while (m_queue.TryDequeue(out (SendOrPostCallback d, object state) work))
            {
                try { work.d(work.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear() => m_queue.Clear();
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<(string name, Action build)> s_builders = new List<(string, Action)>();
        internal static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly List<(int index, string name, LoadSceneMode mode, AsyncOperation op, SceneData unload)> s_requests =
            new List<(int, string, LoadSceneMode, AsyncOperation, SceneData)>();
        internal static readonly FrameContext s_context = new FrameContext();
        internal static SceneData s_activeScene, s_buildingScene;
        internal static SceneData s_dontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
        internal static bool s_building, s_prefabMode, s_quit;
        static float s_fixedAccumulator;

        internal static SceneData TargetScene => s_prefabMode ? null : s_buildingScene ?? s_activeScene;

        internal static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(s_context);
            s_context.Drain();
            Time.frameCount++;
            Time.time += Time.deltaTime;
            InputState.BeginFrame();
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.isActiveAndEnabled && mb.m_awoken && !mb.m_started)
                {
                    mb.m_started = true;
                    Messages.Send(mb, "Start");
                }
            if (Time.timeScale > 0f)
            {
                s_fixedAccumulator += Time.fixedDeltaTime * Time.timeScale;
                while (s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    s_fixedAccumulator -= Time.fixedDeltaTime;
                    Each("FixedUpdate");
                    PhysicsWorld.Step(Time.fixedDeltaTime);
                }
            }
            Each("Update");
            RunCoroutines();
            InputState.EndFrame();
            ProcessRequests();
        }

        internal static List<MonoBehaviour> Behaviours() =>
            s_objects.Where(g => g.IsLive && g.activeInHierarchy).SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList();

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_started && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_owner = owner, m_routine = routine, m_startFrame = Time.frameCount };
            if (Step(c)) s_coroutines.Add(c);
            return c;
        }

        static bool Step(Coroutine c)
        {
            try
            {
                if (!c.m_routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            c.m_wait = c.m_routine.Current;
            if (c.m_wait is WaitForSeconds w) c.m_resumeAt = Time.time + w.m_seconds;
            return true;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_resumeAt - 1e-4f;
                case AsyncOperation op: return op.isDone;
                default: return c.m_startFrame < Time.frameCount;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in s_coroutines.ToList())
            {
                if (!c.m_owner || !c.m_owner.gameObject.activeInHierarchy) s_coroutines.Remove(c);
                else if (Ready(c) && !Step(c)) s_coroutines.Remove(c);
            }
        }

        #endregion

        #region Scenes

        static void Destroy(GameObject go)
        {
            if (go.activeInHierarchy) go.DeactivateTree();
            foreach (Transform child in go.transform.m_children.ToList()) Destroy(child.gameObject);
            foreach (Component c in go.m_components)
            {
                if (c is MonoBehaviour mb && mb.m_awoken && go.IsLive) Messages.Send(mb, "OnDestroy");
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
            go.transform.parent?.m_children.Remove(go.transform);
            s_objects.Remove(go);
        }

        internal static AsyncOperation Request(int index, string name, LoadSceneMode mode, SceneData unload = null)
        {
            AsyncOperation op = new AsyncOperation();
            if (name != null) index = s_builders.FindIndex(b => b.name == name);
            s_requests.Add((index, name, mode, op, unload));
            return op;
        }

        static void ProcessRequests()
        {
            List<(int index, string name, LoadSceneMode mode, AsyncOperation op, SceneData unload)> batch = s_requests.ToList();
            s_requests.Clear();
            foreach ((int index, string name, LoadSceneMode mode, AsyncOperation op, SceneData unload) in batch)
            {
                if (unload != null) Unload(unload);
                else if (index < 0 || index >= s_builders.Count)
                    Debug.LogError($"Scene '{name ?? index.ToString()}' couldn't be loaded because it has not been added to the build settings");
                else Load(index, mode);
                op.isDone = true;
            }
        }

        internal static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData loaded in s_loaded.ToList()) Unload(loaded);
            SceneData old = s_activeScene;
            SceneData data = new SceneData(s_builders[index].name, index);
            s_loaded.Add(data);
            if (mode == LoadSceneMode.Single || s_activeScene == null) s_activeScene = data;
            s_buildingScene = data;
            s_building = true;
            try { s_builders[index].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                s_building = false;
                s_buildingScene = null;
            }
            Host.Print($"Scene loaded: {data.m_name} ({mode})");
            List<GameObject> built = s_objects.Where(g => g.m_scene == data).ToList();
            foreach (GameObject go in built) go.m_dormant = false;
            foreach (GameObject go in built)
                if (go.transform.parent == null) go.ActivateTree();
            SceneManager.RaiseLoaded(new Scene(data), mode);
            if (mode == LoadSceneMode.Single) SceneManager.RaiseActiveChanged(new Scene(old), new Scene(data));
        }

        static void Unload(SceneData data)
        {
            if (!data.m_loaded) return;
            foreach (GameObject go in s_objects.Where(g => g.m_scene == data && g.transform.parent == null).ToList()) Destroy(go);
            data.m_loaded = false;
            s_loaded.Remove(data);
            if (s_activeScene == data) s_activeScene = s_loaded.FirstOrDefault();
            SceneManager.RaiseUnloaded(new Scene(data));
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_objects.Where(g => g.transform.parent == null).ToList()) Destroy(go);
            s_objects.Clear();
            s_coroutines.Clear();
            s_builders.Clear();
            s_loaded.Clear();
            s_requests.Clear();
            s_context.Clear();
            s_activeScene = null;
            s_dontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
            s_quit = false;
            s_fixedAccumulator = 0f;
            Time.timeScale = 1f;
            Time.time = 0f;
            SceneManager.Reset();
        }

        #endregion
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal readonly SceneData m_data;

        internal Scene(SceneData data) { m_data = data; }

        public string name => m_data?.m_name;
        public string path => m_data == null ? "" : "Assets/Scenes/" + m_data.m_name + ".unity";
        public int buildIndex => m_data?.m_buildIndex ?? -1;
        public bool isLoaded => m_data != null && m_data.m_loaded;

        public static bool operator ==(Scene a, Scene b) => a.m_data == b.m_data;
        public static bool operator !=(Scene a, Scene b) => a.m_data != b.m_data;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => m_data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(Engine.s_activeScene);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            Engine.s_activeScene = scene.m_data;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.Request(-1, sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.Request(-1, sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.Request(sceneBuildIndex, null, mode);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.Request(-1, scene.name, LoadSceneMode.Additive, scene.m_data);

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
        internal static void RaiseActiveChanged(Scene from, Scene to) => activeSceneChanged?.Invoke(from, to);

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
