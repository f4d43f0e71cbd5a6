// Stand-in for the Unity engine (not Unity's code): Object, Unity's null, Instantiate, Destroy, finds, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool destroyed;
        internal bool destroying;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) { return Instantiate(original, Vector3.zero, Quaternion.identity); }

        /// Clones the whole hierarchy of a GameObject (or of a component's object) as a new root.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // An original that is neither a GameObject nor a Component fails this cast in this
            // stub and throws InvalidCastException, whereas Unity clones such objects too, a
            // ScriptableObject for example.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var p in pairs)
                Serialization.CopyFields(p.Key, p.Value, map, 0);

            root.transform.position = position;
            root.transform.localRotation = rotation;
            Scene.RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            if (src.transform is RectTransform) go.UseRectTransform();
            go.m_ActiveSelf = src.m_ActiveSelf;
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                Component n;
                if (c is Transform) n = go.transform;
                else
                {
                    n = (Component)Serialization.Create(c.GetType());
                    n.m_GameObject = go;
                    Serialization.InitNullFields(n, 0);
                    go.m_Components.Add(n);
                }
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
                CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            // Destruction takes effect here before Destroy returns: OnDisable and OnDestroy run,
            // components are removed and the object compares equal to null at once, whereas Unity
            // delays the actual destruction until after the current Update loop, so there the
            // object still tests as not null for the rest of that frame.
            if (IsNull(obj) || obj.destroying) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity keeps the target's root object alive when a new
        /// scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        static void DestroyComponent(Component c)
        {
            c.destroying = true;
            if (c is Behaviour b && !Scene.loading && c.gameObject.InScene)
            {
                if (b.enableSent) { b.enableSent = false; Messages.Send(b, "OnDisable"); }
                if (b.awoken) Messages.Send(b, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.m_Components.Remove(c);
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        static void DestroyGameObject(GameObject go)
        {
            var nodes = new List<GameObject>();
            Collect(go, nodes);
            bool messages = !Scene.loading && go.InScene;
            foreach (GameObject n in nodes)
            {
                n.destroying = true;
                foreach (Component c in n.m_Components) c.destroying = true;
            }
            if (messages)
            {
                foreach (GameObject n in nodes)
                    foreach (Component c in n.m_Components.ToArray())
                        if (c is Behaviour b && b.enableSent) { b.enableSent = false; Messages.Send(b, "OnDisable"); }
                foreach (GameObject n in nodes)
                    foreach (Component c in n.m_Components.ToArray())
                        if (c is Behaviour b && b.awoken) Messages.Send(b, "OnDestroy");
            }
            Transform t = go.transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            foreach (GameObject n in nodes)
            {
                foreach (Component c in n.m_Components)
                {
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    c.destroyed = true;
                }
                n.destroyed = true;
                Scene.objects.Remove(n);
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray()) Collect(child.gameObject, into);
        }

        // ---- Finds ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Scene.LiveComponents(type)) return c;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Component c in Scene.LiveComponents(typeof(T))) list.Add((T)(object)c);
            return list.ToArray();
        }
    }

    // ---- Attributes ----

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    /// How a component's fields are created and copied, following Unity's serialization rules:
    /// public or [SerializeField] fields; Object references, plain values, [Serializable] classes,
    /// arrays and lists of those.
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly object NoCopy = new object();

        internal static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            return fieldCache[t] = list.ToArray();
        }

        internal static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !t.IsGenericTypeDefinition;
        }

        /// The value Unity gives a serialized field that is null, or null if it stays null.
        static object EmptyValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray && t.GetArrayRank() == 1) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (IsSerializableClass(t) && depth < 5)
            {
                object o = Create(t);
                InitNullFields(o, depth + 1);
                return o;
            }
            return null;
        }

        internal static void InitNullFields(object obj, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (f.FieldType.IsValueType || f.GetValue(obj) != null) continue;
                object v = EmptyValue(f.FieldType, depth);
                if (v != null) f.SetValue(obj, v);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                object v = Copy(f.GetValue(src), f.FieldType, map, depth);
                if (v != NoCopy) f.SetValue(dst, v);
            }
        }

        static object Copy(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return EmptyValue(declared, depth);
            if (v is Object o)
            {
                if (!o) return null;
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Events.UnityEventBase e) return e.CloneFor(map);
            if (v is Delegate) return NoCopy;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var src = (Array)v;
                Type et = t.GetElementType();
                Array dst = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object c = Copy(src.GetValue(i), et, map, depth + 1);
                    if (c != NoCopy) dst.SetValue(c, i);
                }
                return dst;
            }
            if (IsList(t))
            {
                var dst = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object item in (IList)v)
                {
                    object c = Copy(item, et, map, depth + 1);
                    dst.Add(c == NoCopy ? null : c);
                }
                return dst;
            }
            if (IsSerializableClass(t) && depth < 10)
            {
                object n = Create(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return NoCopy;
        }
    }
}
