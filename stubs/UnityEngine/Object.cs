// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, Instantiate, attributes.
// A RectTransform comes with new GameObject(name, typeof(RectTransform)), AddComponent<RectTransform>() or a UI component/Canvas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal readonly int m_id = ++s_nextId;
        internal string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get => this is Component c ? c.m_gameObject.m_name : m_name;
            set
            {
                if (this is Component c) c.m_gameObject.m_name = value;
                else m_name = value;
            }
        }

        // A destroyed object equals null, as in the engine.
        static bool IsNull(Object o) => o is null || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is null ? m_destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => m_id;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);

        // Deferred to the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null) EngineLoop.s_toDestroy.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => Array.Find(FindObjectsOfType<T>(), t => true);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in EngineLoop.Objects(true))
            {
                if (go is T g) list.Add(g);
                list.AddRange(go.GetComponents<T>());
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;

        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform), null, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) if (GetComponent(t) is null) AddComponent(t);
        }

        internal GameObject(string name, Type transformType, Transform parent, bool register)
        {
            m_name = name;
            m_transform = (Transform)Activator.CreateInstance(transformType);
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            m_transform.m_parent = parent;
            if (parent is not null) parent.m_children.Add(m_transform);
            else if (register) EngineLoop.s_roots.Add(this);
        }

        public Transform transform => m_transform;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent is null || m_transform.m_parent.m_gameObject.activeInHierarchy);

        // Active for GetComponentInChildren: the inactive prefab root does not count, so prefabs can be searched.
        bool SearchActive => m_activeSelf && (m_transform.m_parent is not Transform p || p.m_gameObject == EngineLoop.s_prefabRoot || p.m_gameObject.SearchActive);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            if (value) EngineLoop.Activate(this);
            else EngineLoop.Deactivate(this);
        }

        public T GetComponent<T>() => Array.Find(GetComponents<T>(), c => true);
        public Component GetComponent(Type type) => m_components.Find(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        public T GetComponentInChildren<T>() => Array.Find(GetComponentsInChildren<T>(), c => true);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || SearchActive) list.AddRange(GetComponents<T>());
            foreach (Transform child in m_transform.m_children) list.AddRange(child.m_gameObject.GetComponentsInChildren<T>(includeInactive));
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return m_transform as RectTransform ?? SwapToRectTransform();
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) if (GetComponent(r.m_type) is null) AddComponent(r.m_type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (activeInHierarchy) EngineLoop.Wake(c);
            return c;
        }

        RectTransform SwapToRectTransform()
        {
            Transform old = m_transform;
            var rt = new RectTransform { m_gameObject = this, m_localPosition = old.m_localPosition, m_localRotation = old.m_localRotation, m_localScale = old.m_localScale, m_parent = old.m_parent, m_children = old.m_children };
            rt.m_children.ForEach(child => child.m_parent = rt);
            if (old.m_parent is not null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            m_components[0] = m_transform = rt;
            return rt;
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_components.ToArray()) EngineLoop.Send(c, methodName, value);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.Objects(true).FindAll(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awake, m_on, m_started;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.m_transform;
        internal virtual bool IsEnabled => true;

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        internal override bool IsEnabled => m_enabled;
        public bool isActiveAndEnabled => m_enabled && m_gameObject.activeInHierarchy;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (value && m_awake && !m_on && m_gameObject.activeInHierarchy) EngineLoop.Wake(this);
                else if (!value && m_on) EngineLoop.Disable(this);
            }
        }
    }

    // Declares no message: the loop finds Awake, Start, Update... by name on the script's own classes.
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => Init(Activator.CreateInstance(type, true));

        internal static ScriptableObject Init(object so)
        {
            EngineLoop.Send(so, "Awake");
            EngineLoop.Send(so, "OnEnable");
            return (ScriptableObject)so;
        }
    }

    // Instantiate: clones the whole hierarchy, copies serialized fields, remaps references into the clone.
    static class Cloner
    {
        const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src is null)
            {
                var copy = (Object)CopyValue(original, map, true);
                copy.m_name = original.m_name + "(Clone)";
                return copy is ScriptableObject ? ScriptableObject.Init(copy) : copy;
            }
            var sources = new List<Component>();
            GameObject go = Tree(src, parent, map, sources);
            sources.ForEach(c => CopyFields(c, map[c], map));
            go.m_name = src.m_name + "(Clone)";
            if (position.HasValue || worldPositionStays)
            {
                go.m_transform.position = position ?? src.m_transform.position;
                go.m_transform.rotation = position.HasValue ? rotation : src.m_transform.rotation;
            }
            EngineLoop.Activate(go);
            return (Object)map[original];
        }

        static GameObject Tree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            var go = new GameObject(src.m_name, src.m_transform.GetType(), parent, true) { m_activeSelf = src.m_activeSelf, tag = src.tag };
            map[src] = go;
            foreach (Component c in src.m_components)
            {
                var n = c is Transform ? go.m_transform : (Component)New(c.GetType());
                n.m_gameObject = go;
                if (n != go.m_transform) go.m_components.Add(n);
                map[c] = n;
                sources.Add(c);
            }
            foreach (Transform child in src.m_transform.m_children) Tree(child.m_gameObject, go.m_transform, map, sources);
            return go;
        }

        static object New(Type t) => t.GetConstructor(ALL, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, false));
        }

        // Objects are remapped (not copied unless asked); arrays, lists and [Serializable] classes are copied.
        static object CopyValue(object v, Dictionary<object, object> map, bool copyObject)
        {
            if (v is null || v is string || v.GetType().IsValueType) return v;
            if (v is Object && !copyObject) return map.TryGetValue(v, out object m) ? m : v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, false), i);
                return n;
            }
            if (v is IList list)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) n.Add(CopyValue(e, map, false));
                return n;
            }
            object copy = map[v] = New(v.GetType());
            CopyFields(v, copy, map);
            return copy;
        }

        // Public or [SerializeField], not [NonSerialized], of a type the engine serializes; the stand-in's own types copy every such field.
        static FieldInfo[] Fields(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(object) && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = (t.Namespace ?? "").StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(ALL | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType) && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))) list.Add(f);
                }
            }
            return s_fields[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.Assembly == typeof(Object).Assembly && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, while Unity's attribute keeps it in a header field for
        /// the Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public class SpaceAttribute : Attribute
    {
        /// <summary>
        /// The height is dropped here, while Unity's attribute keeps it in a height field.
        /// </summary>
        public SpaceAttribute(float height)
        {
        }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        public RequireComponent(Type requiredComponent) => m_type = requiredComponent;
    }
}
