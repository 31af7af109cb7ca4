// Stand-in for the Unity engine (not the engine itself): the base of every engine object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    [Serializable]
    public partial class Object
    {
        static int nextInstanceId = 1;
        readonly int instanceId = nextInstanceId++;
        internal bool destroyed;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public Object() { name = string.Empty; }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) { EngineLoop.Schedule(t, () => Destroy(obj, 0f)); return; }
            EngineLoop.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored and any object is destroyed; Unity refuses
        /// to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) obj.DestroyNow(); }
        /// <summary>
        /// Empty here: nothing is kept or moved, unlike Unity, which moves the object's root into a
        /// scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() { destroyed = true; }

        // Instantiate copies a GameObject hierarchy (or the object a component stands on), as the engine does.
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, t => { t.position = position; t.rotation = rotation; }); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, t => { t.position = position; t.rotation = rotation; }); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, t => { t.position = position; t.rotation = rotation; }); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopySerialized(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(sourceGo, map);
            foreach (var pair in map)
                if (pair.Key is Component)
                    CopySerialized(pair.Key, pair.Value, map);
            clone.name = sourceGo.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            place?.Invoke(clone.transform);
            clone.OnCreated(sourceGo.activeSelf);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            go.layer = source.layer;
            go.tag = source.tag;
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyLocalFrom(source.transform);
            foreach (var c in source.ComponentList)
            {
                if (c is Transform) continue;
                map[c] = go.AttachCreated(c.GetType());
            }
            foreach (Transform child in source.transform)
            {
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.AttachSilently(go.transform);
            }
            return go;
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        /// <summary>
        /// Fills the serialized fields left null as the engine's serializer does for a new object:
        /// arrays and lists empty, strings empty, serializable classes new (a few levels deep).
        /// </summary>
        internal static void InitSerializedFields(object target, int depth = 0, bool intoValues = false)
        {
            if (depth > 6) return;
            foreach (var f in AllFields(target.GetType()))
            {
                if (!IsSerializedField(f)) continue;
                var current = f.GetValue(target);
                if (current != null)
                {
                    if (intoValues) InitSerializedValue(current, depth + 1);
                    continue;
                }
                var t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = string.Empty;
                else if (t.IsArray && t.GetArrayRank() == 1) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
                    && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && t != target.GetType())
                {
                    value = Activator.CreateInstance(t);
                    InitSerializedFields(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        /// <summary>Fills what a deserialized value left null, through its fields, arrays and lists.</summary>
        internal static void InitSerializedValue(object value, int depth)
        {
            if (value == null || value is string || value is Object || depth > 6) return;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum) return;
            if (value is IList list)
            {
                foreach (var item in list) InitSerializedValue(item, depth + 1);
                return;
            }
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
                InitSerializedFields(value, depth, true);
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void CopySerialized(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in AllFields(from.GetType()))
            {
                if (!IsSerializedField(f)) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
            }
            if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy; Unity's serializer gives a null string, array,
            // list or serializable class field an empty or new value when it clones.
            if (value == null) return null;
            if (value is Object uo) return map != null && map.TryGetValue(uo, out var mapped) ? mapped : uo;
            var vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || depth > 8) return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), vt.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value) list.Add(CopyValue(item, vt.GetGenericArguments()[0], map, depth + 1));
                return list;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !vt.IsValueType && vt.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(vt))
            {
                var copy = Activator.CreateInstance(vt);
                foreach (var f in AllFields(vt))
                    if (IsSerializedField(f)) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
                return copy;
            }
            // A field whose type Unity does not serialize, such as a Dictionary, keeps the
            // original's reference in this stub; Unity copies only serialized data, so the clone
            // keeps its own value there.
            return value;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.AllObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.ComponentList)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
