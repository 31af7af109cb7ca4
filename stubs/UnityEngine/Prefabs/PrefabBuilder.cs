// Stand-in for the Unity engine (not the engine itself): builds the prefabs and assets the game loads, since no asset files exist.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A resolver of Resources: for a path whose last segment names a type (a component, or a class
    /// that binds children by InstaFinder keys), a prefab of that type: a GameObject carrying the
    /// component and, for each field the type binds, a child of that name carrying that component
    /// (an InstaFinder key childName_TypeName; a public or [SerializeField] field of a Component or
    /// GameObject type, named after the field), built the same way a few levels down. Anything else
    /// asked for is a blank placeholder: missing art, a GameObject, or a settings asset with its
    /// defaults.
    /// </summary>
    public static class PrefabBuilder
    {
        const int MaxDepth = 3;
        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        static bool typesScanned;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install() { Resources.resolvers.Add(Build); }

        public static Object Build(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            var named = FindType(name);
            bool wantsObject = type == typeof(GameObject) || type == typeof(Object);
            if (named != null && (wantsObject || (typeof(Component).IsAssignableFrom(type) && type.IsAssignableFrom(named))) && Binds(named))
            {
                var go = BuildPrefab(named, name);
                return wantsObject ? (Object)go : go.GetComponent(named);
            }
            if (wantsObject && type == typeof(GameObject)) return NewAsset(name);
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var go = NewAsset(name);
                return Attach(go, type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) return Named(ScriptableObject.CreateInstance(type), name);
            if (type == typeof(Object) || type == typeof(TextAsset) || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || typeof(GameObject).IsAssignableFrom(type)) return null;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            return Named((Object)Activator.CreateInstance(type, true), name);
        }

        static Object Named(Object o, string name) { o.name = name; return o; }

        /// <summary>A component type, or a class that binds at least one InstaFinder key.</summary>
        static bool Binds(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) || Fields(t).Any(f => KeyChild(f) != null);
        }

        static Type FindType(string name)
        {
            if (!typesScanned)
            {
                typesScanned = true;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        if (t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && !typesByName.ContainsKey(t.Name) && (typeof(Component).IsAssignableFrom(t) || !typeof(Object).IsAssignableFrom(t)))
                            typesByName[t.Name] = t;
                }
            }
            Type found;
            if (typesByName.TryGetValue(name, out found)) return found;
            // An assembly loaded after the first scan (a test's own, for one) is looked at once.
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetTypes().FirstOrDefault(x => x.Name == name && x.IsClass && !x.IsAbstract);
                if (t != null) { typesByName[name] = t; return t; }
            }
            return null;
        }

        static GameObject NewAsset(string name)
        {
            var go = new GameObject(name, false);
            go.MarkAsAsset();
            return go;
        }

        static GameObject BuildPrefab(Type type, string name)
        {
            string rootName = RootName(type) ?? name;
            var root = NewAsset(rootName);
            if (typeof(Component).IsAssignableFrom(type)) Attach(root, type);
            Bind(root, type, 0, new HashSet<Type> { type });
            NestScrollContents(root);
            NestInContainers(root);
            return root;
        }

        /// <summary>
        /// A container (a child named XContainer) holds the widgets named after it (XLabel, XBg), as
        /// the game's prefabs group them, so that hiding or moving it hides or moves them: a child
        /// goes under the container with the longest such start of its name. Containers, scroll
        /// views and grids stay where they are.
        /// </summary>
        static void NestInContainers(GameObject root)
        {
            const string container = "Container";
            var children = new List<Transform>();
            foreach (Transform c in root.transform) children.Add(c);
            var containers = children.Where(c => c.name.Length > container.Length && c.name.EndsWith(container)).ToList();
            foreach (var c in children)
            {
                if (c.name.EndsWith(container) || c.GetComponent("UIScrollView") != null || c.GetComponent("UIGrid") != null || c.GetComponent("UITable") != null) continue;
                var best = containers.Where(k => c.name.StartsWith(k.name.Substring(0, k.name.Length - container.Length))).OrderByDescending(k => k.name.Length).FirstOrDefault();
                if (best != null) c.AttachSilently(best);
            }
        }

        /// <summary>
        /// A centring list works only inside its scroll view (it looks for one among its parents),
        /// so a child carrying one goes under the prefab's scroll view whose name it shares the
        /// longest start with (InnerScreensGrid under InnerScreens), or under the only one there is.
        /// </summary>
        static void NestScrollContents(GameObject root)
        {
            var children = new List<Transform>();
            foreach (Transform c in root.transform) children.Add(c);
            var views = children.Where(c => c.GetComponent("UIScrollView") != null).ToList();
            if (views.Count == 0) return;
            foreach (var c in children)
            {
                if (c.GetComponent("UIScrollView") != null || (c.GetComponent("UICenterOnChild") == null && c.GetComponent("TinyCenterOnChild") == null)) continue;
                var best = views.OrderByDescending(v => SharedStart(v.name, c.name)).First();
                if (views.Count > 1 && SharedStart(best.name, c.name) == 0) continue;
                c.AttachSilently(best);
            }
        }

        static int SharedStart(string a, string b)
        {
            int n = 0;
            while (n < a.Length && n < b.Length && a[n] == b[n]) n++;
            return n;
        }

        /// <summary>The name the type's own key gives its root (InnerScreenGuild binds Guild_InnerScreenGuild).</summary>
        static string RootName(Type type)
        {
            foreach (var f in Fields(type))
                if (f.FieldType.IsAssignableFrom(type) && f.FieldType != typeof(object) && KeyChild(f) != null && f.Name.EndsWith("_" + type.Name)) return KeyChild(f);
            return null;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>The child name of an InstaFinder key field (childName_TypeName), or null.</summary>
        static string KeyChild(FieldInfo f)
        {
            var ft = f.FieldType;
            if (!(typeof(Component).IsAssignableFrom(ft) || ft == typeof(GameObject))) return null;
            string suffix = "_" + ft.Name;
            if (!f.Name.EndsWith(suffix) || f.Name.Length == suffix.Length) return null;
            return f.Name.Substring(0, f.Name.Length - suffix.Length);
        }

        static void Bind(GameObject root, Type type, int depth, HashSet<Type> building)
        {
            var owner = typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : null;
            foreach (var f in Fields(type))
            {
                if (f.IsStatic || f.IsInitOnly) continue;
                string childName = KeyChild(f);
                bool serialized = Object.IsSerializedField(f) && (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject));
                if (childName == null && !serialized) continue;
                // A component that binds keys of its own needs the name its own root key gives it.
                if (childName == null) childName = (typeof(Component).IsAssignableFrom(f.FieldType) ? RootName(f.FieldType) : null) ?? f.Name;
                var target = childName == root.name ? root : Child(root, childName);
                Object bound = target;
                if (f.FieldType != typeof(GameObject))
                {
                    bound = f.FieldType == typeof(Transform) ? target.transform : target.GetComponent(f.FieldType) ?? Attach(target, f.FieldType);
                    var added = bound as Component;
                    if (added != null && target != root && depth < MaxDepth && !building.Contains(added.GetType()) && IsGameType(added.GetType()))
                    {
                        building.Add(added.GetType());
                        Bind(target, added.GetType(), depth + 1, building);
                        building.Remove(added.GetType());
                    }
                }
                if (serialized && owner != null && bound != null && f.FieldType.IsInstanceOfType(bound)) f.SetValue(owner, bound);
            }
        }

        // Types of the game's own (not the engine's) can bind children of their own.
        static bool IsGameType(Type t) { return t.Assembly != typeof(Object).Assembly; }

        static GameObject Child(GameObject parent, string name)
        {
            var found = parent.transform.Find(name);
            if (found != null) return found.gameObject;
            var go = new GameObject(name, false);
            go.MarkAsAsset();
            go.layer = parent.layer;
            go.transform.AttachSilently(parent.transform);
            return go;
        }

        /// <summary>Adds the component (and what it requires) without waking it: a prefab sleeps until it is instantiated.</summary>
        static Component Attach(GameObject go, Type type)
        {
            type = Concrete(type);
            if (type == null) return null;
            var existing = go.GetComponent(type);
            if (existing != null) return existing;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && go.GetComponent(r) == null) Attach(go, r);
            return go.AttachCreated(type);
        }

        /// <summary>An abstract or general collider stands as a box.</summary>
        static Type Concrete(Type type)
        {
            if (type == typeof(Collider2D)) return typeof(BoxCollider2D);
            if (type == typeof(Collider)) return typeof(BoxCollider);
            if (type.IsAbstract || type == typeof(Transform)) return null;
            return type;
        }
    }
}
