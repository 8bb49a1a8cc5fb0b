// Stand-in for the Unity engine: objects, game objects, components and behaviours, in plain .NET.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null and reads as false.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) { bool liveA = a, liveB = b; return liveA && liveB ? ReferenceEquals(a, b) : liveA == liveB; }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object FindObjectOfType(System.Type type) =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);

        /// <summary>Copies a prefab's whole hierarchy; references inside it lead to the copy's parts.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original as GameObject, null, map);
            foreach (Component c in map.Values.OfType<Component>()) Remap(c, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // The copy is always made active here, while Unity keeps the original's active state,
            // so an inactive prefab gives an inactive copy there.
            copy.SetActive(true);
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.activeSelf && parent != null) { tag = source.tag, layer = source.layer };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                clone.awoken = false;
                if (clone is MonoBehaviour b) b.started = false;
                clone.Cloned();
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (System.Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (value is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (!ReferenceEquals(copy[i], null) && map.TryGetValue(copy[i], out mapped)) copy[i] = mapped;
                        f.SetValue(c, copy);
                    }
                }
        }

        /// <summary>
        /// Destruction happens at once here; Unity destroys the object only at the end of the
        /// current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (Component c in g.components.ToArray()) Destroy(c);
                g.transform.parent = null;
                g.destroyed = true;
                GameObject.all.Remove(g);
            }
            else if (obj is Component c)
            {
                if (c.awoken) Message.Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; }
        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Objects that become active in the hierarchy get their Awake, once.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (activeInHierarchy) Wake();
        }

        void Wake()
        {
            foreach (Component c in components.ToArray()) c.Wake();
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) child.gameObject.Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy) c.Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<BoxCollider>();
            g.AddComponent<Renderer>();
            return g;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public Renderer renderer => GetComponent<Renderer>();

        internal void Wake()
        {
            if (awoken || destroyed) return;
            awoken = true;
            Message.Send(this, "Awake");
        }

        /// <summary>Lets a copy made by Instantiate take its own copy of state it must not share.</summary>
        internal virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            // On an inactive object this does nothing silently, where Unity logs an error; it also
            // returns no Coroutine.
            if (gameObject.activeInHierarchy) PlayerLoop.StartRoutine(this, routine);
        }

        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.name == methodName);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            // Parent scale is ignored here, unlike Unity, where a scaled parent also scales the
            // child's local position.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * Vector3.up;

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);

        public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
    }

    /// <summary>Calls a message method such as Awake or OnTriggerEnter, private or not, with or without its parameter.</summary>
    static class Message
    {
        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();

        internal static void Send(Component c, string name, object argument = null)
        {
            var key = (c.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }
    }
}
