// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>
        /// Walks up to the root and keeps the whole tree, while Unity applies this only to root
        /// objects or their components and warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.MoveToScene(Engine.s_dontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.s_objects.ToList())
            {
                if (!go || !go.activeInHierarchy || go.m_dormant) continue;
                if (go is T asT) found.Add(asT);
                foreach (Component c in go.m_components)
                    if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Instantiate(original, parent, true, go => { go.transform.position = position; go.transform.rotation = rotation; });

        static T Instantiate<T>(T original, Transform parent, bool worldStays, Action<GameObject> place) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToList())
                if (pair.Key is Component from) SerializedFields.CopyFields(from, (Component)pair.Value, map);
            GameObject under = parent ? parent.gameObject : null;
            clone.MoveToScene(under ? under.m_scene : Engine.TargetScene);
            if (parent) clone.transform.SetParent(parent, worldStays);
            place?.Invoke(clone);
            clone.ActivateTree();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, (SceneData)null, source.transform.GetType());
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.layer = source.layer;
            copy.m_activeSelf = source.m_activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only fills field defaults here, while Unity also sends Awake and OnEnable to a new
        /// ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T));
            SerializedFields.ApplyDefaults(so);
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dormant;
        internal SceneData m_scene;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
            : this(name, Engine.TargetScene, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform))
        {
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, SceneData scene, Type transformType)
        {
            this.name = name;
            m_transform = (Transform)Activator.CreateInstance(transformType);
            Attach(m_transform);
            m_dormant = Engine.s_building;
            MoveToScene(scene);
        }

        /// <summary>
        /// Compares only the plain name here, while Unity also accepts a slash-separated path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.s_objects.FirstOrDefault(g => g.IsLive && g.activeInHierarchy && g.name == name);

        public Transform transform => m_transform;
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(m_scene);
        internal bool IsLive => m_scene != null && !m_dormant && !m_destroyed;

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        internal void MoveToScene(SceneData scene)
        {
            if (m_scene == null && scene != null) Engine.s_objects.Add(this);
            if (m_scene != null && scene == null) Engine.s_objects.Remove(this);
            m_scene = scene;
            foreach (Transform child in transform.m_children) child.gameObject.MoveToScene(scene);
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (!IsLive || was == activeInHierarchy) return;
            if (value) ActivateTree();
            else DeactivateTree();
        }

        internal void ActivateTree()
        {
            if (!IsLive || !activeInHierarchy) return;
            foreach (Component c in m_components.ToList())
                if (c is MonoBehaviour mb) mb.Activate();
            foreach (Transform child in transform.m_children.ToList()) child.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (Component c in m_components.ToList())
                if (c is MonoBehaviour mb) mb.Deactivate();
            foreach (Transform child in transform.m_children.ToList())
                if (child.gameObject.m_activeSelf) child.gameObject.DeactivateTree();
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            if (found != null && (Component)(object)found) return found;
            foreach (Transform child in transform.m_children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type needed in req.m_types)
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            Component c = (Component)Activator.CreateInstance(type);
            SerializedFields.ApplyDefaults(c);
            Attach(c);
            if (IsLive && activeInHierarchy && c is MonoBehaviour mb) mb.Activate();
            return c;
        }

        /// <summary>
        /// A method name that no component handles is skipped silently here, while Unity's default
        /// option logs an error that the message has no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_components.ToList())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Messages.Send(mb, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name { get => m_gameObject?.name; set => m_gameObject.name = value; }
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// There is no enabled flag in this stub, so this is true for any live component on an
        /// active object, while Unity also requires the behaviour to be enabled.
        /// </summary>
        public bool isActiveAndEnabled => m_gameObject != null && m_gameObject.activeInHierarchy && !m_destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_onEnableSent, m_started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        internal void Activate()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                Messages.Send(this, "Awake");
            }
            if (!m_onEnableSent && !m_destroyed && gameObject.activeInHierarchy)
            {
                m_onEnableSent = true;
                Messages.Send(this, "OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (!m_onEnableSent) return;
            m_onEnableSent = false;
            Messages.Send(this, "OnDisable");
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal object m_wait;
        internal float m_resumeAt;
        internal int m_startFrame;
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return s_cache[(type, name)] = found;
        }

        internal static void Send(MonoBehaviour target, string name, object arg = null)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null) return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    static class SerializedFields
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                                && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engineType = f.DeclaringType.Assembly == typeof(Object).Assembly;
                    bool serialized = engineType || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField), true);
                    if (serialized && Copyable(f.FieldType)) yield return f;
                }
        }

        /// <summary>
        /// Any struct counts here, even one without [Serializable], which Unity requires. A plain
        /// class field, other than string, an array or a List&lt;T&gt;, is never copied, while
        /// Unity serializes fields of [Serializable] classes.
        /// </summary>
        static bool Copyable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Copyable(t.GetElementType());
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Copyable(t.GetGenericArguments()[0]);
        }

        internal static void ApplyDefaults(object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(target, "");
                else if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (!typeof(Object).IsAssignableFrom(f.FieldType) && !f.FieldType.IsValueType) f.SetValue(target, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }
            return value;
        }
    }
}
