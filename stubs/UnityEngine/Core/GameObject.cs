// Stand-in for the Unity engine (not the engine itself): a GameObject holds components and a place in the hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed partial class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();
        internal static List<GameObject> AllObjects { get { return new List<GameObject>(all); } }

        internal readonly List<Component> ComponentList = new List<Component>();
        bool activeSelfField = true;
        Transform transformField;

        /// <summary>
        /// Any integer is kept here. Unity only accepts layers in the range 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// The setter and CompareTag accept any string here. Unity rejects tags that are not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return transformField; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { OnCreated(true); }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool silent)
        {
            this.name = name;
            transformField = new Transform();
            transformField.Bind(this);
            ComponentList.Add(transformField);
            all.Add(this);
        }

        internal void SetActiveSilently(bool value) { activeSelfField = value; }

        /// <summary>Runs Awake and OnEnable through a hierarchy that has just been built.</summary>
        internal void OnCreated(bool active)
        {
            activeSelfField = active;
            if (activeInHierarchy) Propagate(this, true);
        }

        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfField) return false;
                var p = transformField.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            if (before != activeInHierarchy) Propagate(this, !before);
        }

        /// <summary>Sends the activation messages through a subtree whose activeInHierarchy changed.</summary>
        internal static void Propagate(GameObject go, bool nowActive)
        {
            if (!go.activeSelfField || go.destroyed) return;
            foreach (var c in go.ComponentList.ToArray())
            {
                if (c is Behaviour b) b.OnHierarchyActiveChanged(nowActive);
            }
            foreach (var child in go.transformField.ChildList.ToArray())
                Propagate(child.gameObject, nowActive);
        }

        /// <summary>
        /// Only an empty object named after the primitive is made here. Unity also adds a mesh, a
        /// renderer and a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

        internal Component AttachCreated(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour) InitSerializedFields(c, 0, true);
            c.Bind(this);
            ComponentList.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = AttachCreated(type);
            if (activeInHierarchy && c is Behaviour b) b.OnHierarchyActiveChanged(true);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in ComponentList)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in ComponentList)
                if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return ComponentList.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return ComponentList.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return Collect(type, includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, includeInactive).ToArray(); }

        IEnumerable<Component> Collect(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (var child in transformField.ChildList.ToArray())
                foreach (var c in child.gameObject.Collect(type, includeInactive)) yield return c;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// Parents are searched here whether they are active or not. Unity's single-result
        /// GetComponentInParent skips components on inactive objects by default.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = transformField; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transformField; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in ComponentList.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed) received |= Messages.Invoke(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored here, so no missing-receiver error is ever logged. Unity
        /// logs one under RequireReceiver when no object on the way up has the method.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = transformField; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            // Each object and each child is sent the message with DontRequireReceiver, so no
            // missing-receiver error is ever logged. Unity logs one under RequireReceiver.
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (var child in transformField.ChildList.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, options);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    var path = name.TrimStart('/');
                    var first = path.Split('/')[0];
                    if (go.transform.parent == null && go.name == first)
                    {
                        var rest = path.Substring(first.Length).TrimStart('/');
                        var t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag simply matches objects whose tag was set to it. Unity throws for tags
        /// that are not defined in the project.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return all.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (var child in transformField.ChildList.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in ComponentList.ToArray())
                if (c is Behaviour b) b.OnDestroying(wasActive);
            transformField.DetachFromParent();
            foreach (var c in ComponentList) c.destroyed = true;
            all.Remove(this);
            destroyed = true;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b) b.OnDestroying(activeInHierarchy);
            ComponentList.Remove(c);
            c.destroyed = true;
        }

        /// <summary>Destroys every object: a clean scene for the next run or test.</summary>
        internal static void DestroyAll()
        {
            foreach (var go in all.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            all.Clear();
        }
    }
}
