// Stand-in for Unity's player loop (EngineLoop, the host's handle): messages, coroutines, triggers, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        internal static readonly List<Object> s_toDestroy = new List<Object>();
        internal static GameObject s_prefabRoot;
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_messages = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(Collider, Collider)> s_contacts = new HashSet<(Collider, Collider)>();
        static double s_fixedTime;

        // Scene root objects in creation order (not prefabs).
        public static IReadOnlyList<GameObject> Roots => s_roots;

        // A new object under the inactive prefab root: it never wakes; Instantiate clones it.
        public static GameObject CreatePrefab(string name)
        {
            s_prefabRoot ??= new GameObject("Prefabs", typeof(Transform), null, false) { m_activeSelf = false };
            var go = new GameObject(name);
            go.m_transform.Attach(s_prefabRoot.m_transform);
            return go;
        }

        public static void SendMessageToAll(string method, object arg)
        {
            foreach (MonoBehaviour b in All<MonoBehaviour>()) if (b.m_on) Send(b, method, arg);
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60.0); i > 0; i--) Step();
        }

        // One frame: Start, FixedUpdate steps (each followed by triggers), Update, coroutines, LateUpdate, end-of-frame coroutines, Destroy, time.
        public static void Step()
        {
            Input.BeginFrame();
            for (bool any = true; any; )
            {
                any = false;
                foreach (MonoBehaviour b in All<MonoBehaviour>())
                {
                    if (!b.m_on || b.m_started) continue;
                    b.m_started = any = true;
                    Send(b, "Start");
                }
            }
            s_fixedTime += Time.deltaTime;
            Time.s_inFixed = true;
            for (; s_fixedTime >= Time.fixedDeltaTime - 1e-5; s_fixedTime -= Time.fixedDeltaTime)
            {
                Call("FixedUpdate");
                Triggers();
            }
            Time.s_inFixed = false;
            Call("Update");
            RunCoroutines(false);
            Call("LateUpdate");
            RunCoroutines(true);
            for (int i = 0; i < s_toDestroy.Count; i++) DestroyNow(s_toDestroy[i]);
            s_toDestroy.Clear();
            Time.Advance();
        }

        // Scene objects depth first, roots in order; activeOnly skips inactive subtrees.
        internal static List<GameObject> Objects(bool activeOnly, GameObject from = null)
        {
            var list = new List<GameObject>();
            void Walk(GameObject go)
            {
                if (activeOnly && !go.m_activeSelf) return;
                list.Add(go);
                go.m_transform.m_children.ForEach(child => Walk(child.m_gameObject));
            }
            if (from is null) s_roots.ForEach(Walk);
            else Walk(from);
            return list;
        }

        // Components of type T on active objects, in scene order.
        static List<T> All<T>()
        {
            var list = new List<T>();
            Objects(true).ForEach(go => list.AddRange(go.GetComponents<T>()));
            return list;
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour b in All<MonoBehaviour>()) if (b.m_on && b.m_started) Send(b, message);
        }

        // Calls a message by name, private or not, declared on the script's classes (not the stand-in's); exceptions are logged.
        // Without an argument only a parameterless method answers; with one, either form.
        internal static void Send(object target, string message, object arg = null)
        {
            var key = (target.GetType(), message, arg == null ? 0 : 1);
            if (!s_messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = key.Item1; m == null && !(t.Namespace ?? "").StartsWith("UnityEngine"); t = t.BaseType)
                {
                    m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), mi => mi.Name == message && mi.GetParameters().Length <= key.Item3);
                }
                s_messages[key] = m;
            }
            try
            {
                m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // Awake then OnEnable, parents first, for every component of an object now active in the hierarchy.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray()) if (go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.m_transform.m_children.ToArray()) if (child.m_gameObject.activeInHierarchy) Activate(child.m_gameObject);
        }

        internal static void Wake(Component c)
        {
            if (!c.m_awake && !c.m_destroyed)
            {
                c.m_awake = true;
                Send(c, "Awake");
            }
            if (c.m_on || !c.IsEnabled || !c.m_gameObject.activeInHierarchy || c.m_destroyed) return;
            c.m_on = true;
            Send(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (!c.m_on) return;
            c.m_on = false;
            Send(c, "OnDisable");
        }

        // OnDisable and the end of its coroutines for every component below.
        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in Objects(false, go))
            {
                foreach (Component c in g.m_components.ToArray())
                {
                    Disable(c);
                    StopCoroutines(c);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            // A Transform, like an already destroyed object, is skipped here with no message;
            // Unity also refuses to destroy a Transform, but it logs an error telling the caller
            // to destroy the game object instead.
            if (o is null || o.m_destroyed || o is Transform) return;
            List<GameObject> objects = o is GameObject go ? Objects(false, go) : new List<GameObject>();
            var comps = new List<Component>();
            if (o is Component c) comps.Add(c);
            objects.ForEach(g => comps.AddRange(g.m_components));
            comps.ForEach(Disable);
            foreach (Component k in comps)
            {
                if (k.m_awake) Send(k, "OnDestroy");
                StopCoroutines(k);
                k.m_destroyed = true;
            }
            if (o is Component c0) c0.m_gameObject.m_components.Remove(c0);
            else if (o is GameObject g0) g0.m_transform.Detach();
            else if (o is ScriptableObject) Send(o, "OnDisable");
            objects.ForEach(g => g.m_destroyed = true);
            o.m_destroyed = true;
        }

        // Every pair of enabled colliders on active objects that newly overlap gets OnTriggerEnter on both sides.
        static void Triggers()
        {
            // Any two enabled colliders whose spheres overlap count here, with no trigger flag or
            // Rigidbody needed, unlike Unity, which requires both. Only OnTriggerEnter is sent:
            // nothing like Unity's OnTriggerStay or OnTriggerExit follows while the pair stays
            // together or after it parts.
            List<Collider> cols = All<Collider>().FindAll(c => c.enabled);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.m_gameObject == b.m_gameObject || Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
                    var key = a.m_id < b.m_id ? (a, b) : (b, a);
                    if (!now.Add(key) || s_contacts.Contains(key)) continue;
                    a.m_gameObject.SendMessage("OnTriggerEnter", b);
                    b.m_gameObject.SendMessage("OnTriggerEnter", a);
                }
            }
            s_contacts = now;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started: " + owner.name + " is inactive");
                return null;
            }
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Component owner) => s_coroutines.ForEach(co => co.m_done |= ReferenceEquals(co.m_owner, owner));

        // Runs until the next yield; a yielded IEnumerator runs nested.
        static void Advance(Coroutine co)
        {
            while (!co.m_done && co.m_stack.TryPeek(out IEnumerator top))
            {
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!more) co.m_stack.Pop();
                else if (top.Current is IEnumerator nested) co.m_stack.Push(nested);
                else
                {
                    co.m_wait = top.Current;
                    co.m_frame = Time.frameCount;
                    co.m_until = Time.s_time + ((co.m_wait as YieldInstruction)?.m_seconds ?? 0f);
                    return;
                }
            }
            co.m_done = true;
        }

        // null, WaitForSeconds (scaled time) and Coroutine after Update; WaitForEndOfFrame at the end of the frame.
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                object w = co.m_wait;
                bool ready = w is WaitForEndOfFrame ? endOfFrame : !endOfFrame && (w is Coroutine other ? other.m_done
                    : Time.frameCount > co.m_frame && Time.s_time >= co.m_until - 1e-6);
                if (ready) Advance(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }
    }

    public class YieldInstruction
    {
        internal float m_seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal int m_frame;
        internal double m_until;
        internal bool m_done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds) => m_seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
