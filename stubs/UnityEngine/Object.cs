// Stand-in for the Unity engine's Object: names, cloning (Instantiate), destruction and the destroyed-equals-null rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// This stub returns only the name, unlike Unity's Object.ToString, which also gives the
        /// type in parentheses after the name.
        /// </summary>
        public override string ToString() { return name; }
        /// <summary>
        /// Identity hash codes are not guaranteed distinct, so two live objects can share an ID
        /// here, unlike Unity's instance IDs, which are unique per object.
        /// </summary>
        public int GetInstanceID() { return GetHashCode(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var root = RootOf(original);
            if (!worldPositionStays || root == null) return Instantiate(original, parent);
            return (T)Clone(original, parent, true, root.transform.position, root.transform.rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }

        static GameObject RootOf(Object o) { return o is GameObject g ? g : (o as Component)?.gameObject; }

        static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = RootOf(original);
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, c.GetType().Namespace != null);
            Transform t = clone.transform;
            t.SetParent(parent, false);
            if (placed) { t.position = position; t.rotation = rotation; }
            else if (parent == null) { t.localPosition = source.transform.position; t.localRotation = source.transform.rotation; }
            clone.Activated();
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            map[source] = go;
            go.tag = source.tag; go.layer = source.layer; go.activeSelf = source.activeSelf;
            Transform st = source.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr && t is RectTransform tr) tr.sizeDelta = sr.sizeDelta;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponentSilently(c.GetType());
            foreach (Transform child in st)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.SetParent(t, false);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] InstanceFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = list.ToArray();
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsSerializable && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.");
        }

        // Copies a component's state into its clone: serialized fields for scripts, all state for engine parts.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool allFields)
        {
            foreach (var f in InstanceFields(from.GetType()))
            {
                if (f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour)) { if (f.Name == "isEnabled") f.SetValue(to, f.GetValue(from)); continue; }
                if (!allFields && !IsSerialized(f)) continue;
                if (allFields && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map, 1));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // A listener on a script inside the cloned tree (a button's onClick set in the inspector) calls the clone's script.
            if (v is Delegate d && d.Target is Object target && map.TryGetValue(target, out var into)) return Delegate.CreateDelegate(d.GetType(), into, d.Method);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth > 0 && t.IsSerializable && !t.IsValueType && t.GetConstructor(Type.EmptyTypes) != null && depth < 8)
            {
                var copy = Activator.CreateInstance(t);
                foreach (var f in InstanceFields(t))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            FrameLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// This stub ignores allowDestroyingAssets and destroys whatever it is given, unlike Unity,
        /// which refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            FrameLoop.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = RootOf(target);
            // A child object here marks its whole hierarchy root as kept, unlike Unity, which
            // applies DontDestroyOnLoad only to root GameObjects or their components and warns for
            // others.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in FrameLoop.Objects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) return c;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in FrameLoop.Objects())
                if (go.activeInHierarchy) list.AddRange(go.components.OfType<T>());
            return list.ToArray();
        }
    }
}
