// Stand-in for Unity's Object: identity, destroyed-is-null comparison, Destroy, Instantiate, FindObjectsOfType, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using StubEngine;
using UnityEngine;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        internal readonly int instanceId = ++nextInstanceId;
        internal bool destroyed;
        internal bool destroyPending;
        private string objectName = "";

        public string name
        {
            get => this is Component c && c.go != null ? c.go.objectName : objectName;
            set
            {
                if (this is Component c && c.go != null)
                {
                    c.go.objectName = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return Same(this, (Object)other);
        }

        public static bool operator ==(Object x, Object y)
        {
            return Same(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !Same(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !Same(exists, null);
        }

        private static bool Same(Object a, Object b)
        {
            bool aNull = (object)a == null;
            bool bNull = (object)b == null;
            if (aNull && bNull)
            {
                return true;
            }
            if (bNull)
            {
                return a.destroyed;
            }
            if (aNull)
            {
                return b.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        /// <summary>
        /// Takes effect at the end of the frame; with t > 0, t seconds of scaled time later.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            Lifecycle.QueueDestroy(obj, t);
        }

        /// <summary>
        /// Only root objects (or components on them) are kept, as in Unity.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if ((object)go == null)
            {
                return;
            }
            if (go.transform.parentT != null)
            {
                Console.Error.WriteLine("[engine] DontDestroyOnLoad only works for root GameObjects: " + go.name);
                return;
            }
            go.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType<T>(false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = FindAll(typeof(T), includeInactive, true);
            return found.Count > 0 ? (T)found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = FindAll(typeof(T), includeInactive, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }

        private static List<Object> FindAll(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            // Matches come in the order AllSceneObjects yields, each GameObject ahead of its own
            // components; Unity does not promise any order for these searches.
            foreach (GameObject go in SceneManagement.SceneManager.AllSceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                        if (firstOnly)
                        {
                            return found;
                        }
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    return found;
                }
            }
            return found;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, Cloner.Placement.AtOriginalWorld, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, Cloner.Placement.KeepLocal, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, Cloner.Placement.AtGivenWorld, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, Cloner.Placement.AtGivenWorld, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }
    }
}

namespace StubEngine
{
    /// <summary>
    /// Instantiate's deep clone. Every object and component of the hierarchy gets a new instance (field
    /// initialisers run), then serialized fields are copied: public or [SerializeField], not static,
    /// readonly, [NonSerialized] or delegates; in Stubs types also auto-property backing fields.
    /// References to objects inside the cloned hierarchy point at the clone; arrays, List&lt;T&gt; and
    /// [Serializable] classes are copied deeply; other class values keep the clone's own initial value.
    /// </summary>
    internal static class Cloner
    {
        internal enum Placement
        {
            KeepLocal,
            AtOriginalWorld,
            AtGivenWorld
        }

        private static readonly object Skip = new object();
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> structFieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static UnityEngine.Object Clone(UnityEngine.Object original, Transform parent, Placement placement, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if ((object)source == null)
            {
                UnityEngine.Object copy = (UnityEngine.Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Lifecycle.BeginBuild();
            try
            {
                List<Component> pairs = new List<Component>();
                GameObject clone = CloneTree(source, map, pairs);
                for (int i = 0; i < pairs.Count; i += 2)
                {
                    CopyFields(pairs[i], pairs[i + 1], map);
                }
                clone.name = source.name + "(Clone)";
                Transform t = clone.transform;
                if ((object)parent != null && !parent.destroyed)
                {
                    t.Link(parent);
                }
                else
                {
                    clone.MoveToScene(UnityEngine.SceneManagement.SceneManager.SceneForNewObjects);
                }
                if (placement == Placement.AtOriginalWorld)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
                else if (placement == Placement.AtGivenWorld)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                Lifecycle.ActivateTree(clone);
            }
            finally
            {
                Lifecycle.EndBuild();
            }
            return (UnityEngine.Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> pairs)
        {
            GameObject go = new GameObject(source.name, true);
            go.activeSelfFlag = source.activeSelfFlag;
            go.tagValue = source.tagValue;
            go.layer = source.layer;
            map[source] = go;
            Transform st = source.transform;
            if (st is RectTransform srt)
            {
                RectTransform rt = (RectTransform)New(st.GetType());
                go.transform.ReplaceWith(rt);
                rt.sizeDelta = srt.sizeDelta;
                rt.pivot = srt.pivot;
            }
            go.transform.CopyLocalFrom(st);
            map[st] = go.transform;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component c = source.components[i];
                Component copy = (Component)New(c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledFlag = b.enabledFlag;
                }
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(c);
                pairs.Add(copy);
            }
            foreach (Transform child in st.children)
            {
                CloneTree(child.go, map, pairs).transform.Link(go.transform);
            }
            return go;
        }

        private static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                object v = Convert(f.GetValue(source), map);
                if (v != Skip)
                {
                    f.SetValue(target, v);
                }
            }
        }

        private static bool IsCore(Type t)
        {
            return t == typeof(UnityEngine.Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);
        }

        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            Assembly stubs = typeof(UnityEngine.Object).Assembly;
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true)
                        || (t.Assembly == stubs && f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal));
                    if (serialized)
                    {
                        list.Add(f);
                    }
                }
            }
            cached = list.ToArray();
            fieldCache[type] = cached;
            return cached;
        }

        // Every instance field of a struct that holds references (so object references inside it are remapped); none for plain structs.
        private static FieldInfo[] StructFields(Type type)
        {
            if (structFieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            FieldInfo[] all = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            bool plain = true;
            foreach (FieldInfo f in all)
            {
                Type ft = f.FieldType;
                if (!(ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && StructFields(ft).Length == 0)))
                {
                    plain = false;
                }
            }
            cached = plain ? new FieldInfo[0] : all;
            structFieldCache[type] = cached;
            return cached;
        }

        private static object Convert(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is UnityEngine.Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is Delegate)
            {
                return Skip;
            }
            // A struct value is copied whole, private fields included, with object references
            // inside it remapped; Unity copies only the serialized fields of a [Serializable]
            // struct and nothing of a custom struct without that attribute, so in those cases a
            // clone's values can differ here.
            if (t.IsValueType)
            {
                foreach (FieldInfo f in StructFields(t))
                {
                    object v = Convert(f.GetValue(value), map);
                    if (v != Skip)
                    {
                        f.SetValue(value, v);
                    }
                }
                return value;
            }
            // An array, list or [Serializable] object met before in this clone maps back to its
            // one copy, so an instance shared by two fields stays shared in the clone and
            // reference cycles end; Unity's serializer makes a separate copy for each field that
            // holds such an instance.
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            if (t.IsArray)
            {
                Type element = t.GetElementType();
                Array source = (Array)value;
                if (typeof(Delegate).IsAssignableFrom(element) || source.Rank != 1)
                {
                    return Skip;
                }
                Array copy = Array.CreateInstance(element, source.Length);
                map[value] = copy;
                for (int i = 0; i < source.Length; i++)
                {
                    object v = Convert(source.GetValue(i), map);
                    copy.SetValue(v == Skip ? null : v, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
                {
                    return Skip;
                }
                IList copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    object v = Convert(item, map);
                    copy.Add(v == Skip ? null : v);
                }
                return copy;
            }
            // A null field of a [Serializable] class stays null in the clone because Convert
            // returns null at once, whereas Unity's serializer fills such a field with a new
            // default instance.
            if (t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = New(t);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return Skip;
        }
    }
}
