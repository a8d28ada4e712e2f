// Stands in for the game engine's base objects: UnityEngine.Object (names, the null test of destroyed
// objects, Destroy, Instantiate, FindObjectsOfType) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;

        [NonSerialized] int instanceId = ++nextId;
        [NonSerialized] string objectName = string.Empty;
        /// <summary>Set once the object is gone; == null is then true.</summary>
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) { objectName = value; }

        public int GetInstanceID() => instanceId;

        static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        /// <summary>
        /// Equals here goes by reference only, so a destroyed object does not Equal null. In Unity,
        /// Equals applies the same destroyed-object null test as ==, so a destroyed object does
        /// Equal null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Takes effect at the end of the frame once `t` scaled seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => Host.QueueDestroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, position, rotation);

        /// <summary>Components (and GameObjects) of type T on live objects active in the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            if (typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject go in Host.objects)
                {
                    if (go.activeInHierarchy && go is T t) found.Add(t);
                }
            }
            foreach (Component c in Host.components)
            {
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy) found.Add(t);
            }
            return found.ToArray();
        }

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextId;
            copy.destroyed = false;
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>Not in the scene; gets no messages.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// Unity's CreateInstance also calls Awake and OnEnable on the new ScriptableObject. This
        /// stub only runs the type's parameterless constructor (a non-public one too) and sends no
        /// messages.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    /// <summary>
    /// Instantiate: copies a hierarchy with the fields the engine would serialize, and points the
    /// references into the copied hierarchy at the copy.
    /// </summary>
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null)
            {
                // Assets (ScriptableObjects, materials, ...): a copy with the same fields.
                Object copy = original is ScriptableObject ? CopyScriptable(original) : original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            // Built outside the scene, so no messages run until it is complete.
            GameObject root = CopyObject(source, null, map, pairs);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, from.GetType(), map, 0);
            }
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            root.isPrefabRoot = false;
            Host.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CopyObject(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, parent == null, source.activeSelf);
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform t = copy.transform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component added = copy.AddComponent(c.GetType());
                map[c] = added;
                pairs.Add((c, added));
            }
            foreach (Transform child in source.transform.children)
            {
                CopyObject(child.gameObject, t, map, pairs);
            }
            return copy;
        }

        static Object CopyScriptable(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, original.GetType(), new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
            return copy;
        }

        /// <summary>Copies the fields of `type` and its bases (up to Object) from one instance to another.</summary>
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                bool isEngine = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    // Engine types keep their readonly lists too (a UnityEvent's calls); scripts do not.
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || (f.IsInitOnly && !isEngine))
                    {
                        continue;
                    }
                    if (!isEngine && !((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && IsSerializable(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            Type element = JsonUtility.ElementType(t);
            if (element != null)
            {
                return JsonUtility.ElementType(element) == null && IsSerializable(element);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsValueType)
            {
                return t.Assembly == engine || Marked(t);
            }
            return t.IsClass && Marked(t) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(IDictionary).IsAssignableFrom(t);
        }

        static bool Marked(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            // Here a null field value is copied as null. Unity's serializer, through which
            // Instantiate copies script fields, turns a null string into an empty one and a null
            // array, list or [Serializable] class field into an empty or default instance.
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object inside) ? inside : obj;
            }
            // The copy takes the value's runtime type, so a subclass instance stays a subclass.
            // Unity serializes a plain field (one without SerializeReference) by its declared
            // type, so such an instance comes back as the declared class.
            Type type = value.GetType();
            Type element = JsonUtility.ElementType(type);
            if (element != null)
            {
                if (value is Array array)
                {
                    Array newArray = Array.CreateInstance(element, array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), element, map, depth), i);
                    }
                    return newArray;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, element, map, depth));
                }
                return list;
            }
            if (Marked(type) && !typeof(IDictionary).IsAssignableFrom(type) && depth < 10)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map, depth + 1);
                return copy;
            }
            // Engine fields of other kinds (dictionaries, helpers) stay shared.
            return value;
        }
    }
}
