// Stand-in for the Unity engine's GameObject and Component: components, activation, lookup by name and path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's component list, with its transform first, and registers every new object
    /// with the frame loop, so that lookups by name and tag scan that registry. Whether an object
    /// is active is worked out by walking up its parent chain. SetActive records which objects were
    /// active beforehand, so deactivating sends OnDisable only to scripts on objects that actually
    /// went inactive, while activating runs each newly active script's Activate. Component and
    /// object lookups skip anything marked destroyed.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] types) : this(name, true)
        {
            foreach (var t in types) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas the engine gives a plain Transform
            // to objects that carry no UI components.
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            FrameLoop.Register(this);
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelf || t.gameObject.destroyed) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var before = transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).Select(t => t.gameObject).ToList();
            activeSelf = value;
            if (value) Activated();
            else
                foreach (var go in before)
                    if (!go.activeInHierarchy)
                        foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                            if (b.enabled && b.awoken) b.Send("OnDisable");
        }

        // Runs Awake and OnEnable for the scripts that have just become active.
        internal void Activated()
        {
            if (!activeInHierarchy) return;
            foreach (var t in transform.SelfAndDescendants().ToList())
            {
                var go = t.gameObject;
                if (!go.activeInHierarchy) continue;
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) b.Activate();
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = AddComponentSilently(type);
            FillSerializedDefaults(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.Activate();
            return c;
        }
        internal Component AddComponentSilently(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            return c;
        }

        // Like the editor does for scene objects: null serialized fields get empty values.
        static void FillSerializedDefaults(Component c)
        {
            if (c.GetType().Namespace != null) return;
            foreach (var f in InstanceFields(c.GetType()))
            {
                if (!IsSerialized(f) || f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (t == typeof(AnimationCurve)) f.SetValue(c, new AnimationCurve());
                else if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (c.GetType().Name == type && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var t in transform.SelfAndDescendants())
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent(typeof(T));
                    if (c != null) return (T)(object)c;
                }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        }
        /// <summary>
        /// Unlike the engine, which returns components only from active objects in this search,
        /// this walk also returns a component found on an inactive object or parent.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public bool CompareTag(string t) { return tag == t; }
        public void SendMessage(string methodName) { foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Send(methodName); }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            if (rooted) parts = parts.Skip(1).ToArray();
            foreach (var go in FrameLoop.Objects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!rooted || t.parent == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that was never defined just finds nothing here (null, or an empty array from
        /// FindGameObjectsWithTag), while the engine throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FrameLoop.Objects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return FrameLoop.Objects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        GameObject owner;
        internal void Attach(GameObject go) { owner = go; }
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return owner.tag == t; }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour b && gameObject != null && gameObject.activeInHierarchy && b.awoken) b.Send(value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }
    }
}
