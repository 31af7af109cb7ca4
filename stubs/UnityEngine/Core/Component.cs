// Stand-in for the Unity engine (not the engine itself): components and the behaviours that get the engine's messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        GameObject owner;

        internal void Bind(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner?.transform; } }
        public new string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return owner.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { owner.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { owner.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return owner.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }
        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying the Transform here destroys the whole GameObject, unlike Unity, which
            // refuses to destroy a Transform component and logs an error instead.
            if (this is Transform) { owner.DestroyNow(); return; }
            owner.RemoveComponent(this);
        }
    }

    public partial class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool awoken;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (awoken && gameObject != null && gameObject.activeInHierarchy)
                    Messages.Invoke(this, value ? "OnEnable" : "OnDisable", null);
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }

        internal virtual void OnHierarchyActiveChanged(bool nowActive)
        {
            if (nowActive)
            {
                if (!awoken)
                {
                    awoken = true;
                    EngineLoop.Register(this);
                    Messages.Invoke(this, "Awake", null);
                    if (destroyed || !gameObject.activeInHierarchy) return;
                }
                if (enabledField) Messages.Invoke(this, "OnEnable", null);
            }
            else if (awoken)
            {
                if (enabledField) Messages.Invoke(this, "OnDisable", null);
                EngineLoop.StopCoroutinesOf(this);
            }
        }

        internal void OnDestroying(bool wasActive)
        {
            if (destroyed) return;
            if (awoken)
            {
                if (wasActive && enabledField) Messages.Invoke(this, "OnDisable", null);
                EngineLoop.StopCoroutinesOf(this);
                Messages.Invoke(this, "OnDestroy", null);
            }
            EngineLoop.Unregister(this);
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// This property starts false in this stub, unlike Unity, where useGUILayout starts true.
        /// Nothing shown here reads it.
        /// </summary>
        public bool useGUILayout { get; set; }
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = (IEnumerator)Messages.Call(this, methodName, value);
            if (routine == null) return null;
            // An inactive object makes this overload return null without logging anything. Unity
            // logs the same inactive-object error that the IEnumerator overload logs above. The
            // named method is still called through Messages.Call before this check.
            if (gameObject == null || !gameObject.activeInHierarchy) return null;
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutine(this, routine); }
        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutine(this, methodName); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutinesOf(this); }

        public void Invoke(string methodName, float time) { EngineLoop.ScheduleInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.ScheduleInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
