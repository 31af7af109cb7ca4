// Stand-in for the Unity engine (not the engine itself): assets, Resources and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return Create(type, null); }

        /// <summary>
        /// A new asset of the type, its serialized fields read from the JSON first (as the engine
        /// loads an asset's data before its Awake and OnEnable run).
        /// </summary>
        internal static ScriptableObject Create(Type type, string json)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Into the values the field initializers made too: the engine leaves no serializable class null.
            InitSerializedFields(so, 0, true);
            if (json != null) JsonUtility.FromJsonOverwrite(json, so);
            so.name = type.Name;
            var awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            awake?.Invoke(so, null);
            var enable = type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            enable?.Invoke(so, null);
            return so;
        }
    }

    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        public TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    /// <summary>
    /// Assets by path: what the host registered, else a file under the resources folder
    /// (UNITY_RESOURCES_PATH, else Resources beside the program) for a TextAsset, or its data as
    /// JSON for a ScriptableObject, else what a resolver builds (a component's prefab, a blank
    /// placeholder for missing art).
    /// </summary>
    public static partial class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Builders asked in turn for an asset of a type at a path; the first non-null answer wins.</summary>
        public static readonly List<Func<string, Type, Object>> resolvers = new List<Func<string, Type, Object>>();

        public static void Register(string path, Object asset) { registered[path] = asset; }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
            var root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (var ext in new[] { ".txt", ".json", ".xml", ".bytes", ".csv", "" })
                {
                    var file = Path.Combine(root, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(Path.Combine(root, path + ".json")))
            {
                var loaded = ScriptableObject.Create(type, File.ReadAllText(Path.Combine(root, path + ".json")));
                registered[path] = loaded;
                return loaded;
            }
            foreach (var resolve in resolvers)
            {
                var built = resolve(path, type);
                if (built != null)
                {
                    registered[path] = built;
                    return built;
                }
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object { var one = Load<T>(path); return one == null ? new T[0] : new[] { one }; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
        public static void UnloadAsset(Object asset) { }
    }

    /// <summary>Unity's JSON: public and [SerializeField] fields only, handed on to System.Text.Json.</summary>
    public static partial class JsonUtility
    {
        static readonly JsonSerializerOptions compact = Create(false);
        static readonly JsonSerializerOptions pretty = Create(true);

        static JsonSerializerOptions Create(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(OnlySerializedFields);
            return new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                IncludeFields = true,
                WriteIndented = indented,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                // The engine's writer escapes only quotes, backslashes and control characters.
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
        }

        static bool Serializable(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            return true;
        }

        static void OnlySerializedFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            for (var t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serializable(f.FieldType)) continue;
                    var field = f;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => field.GetValue(o);
                    p.Set = (o, v) => field.SetValue(o, v);
                    info.Properties.Add(p);
                }
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var result = JsonSerializer.Deserialize(json, type, compact);
            // As the engine's serializer does, nothing serialized comes back null.
            if (result != null) Object.InitSerializedFields(result, 0, true);
            return result;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var fresh = FromJson(json, objectToOverwrite.GetType());
            foreach (var f in objectToOverwrite.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && json.Contains("\"" + f.Name + "\""))
                    f.SetValue(objectToOverwrite, f.GetValue(fresh));
        }
    }
}
