// Stand-in for the Unity engine (not the engine itself): the hierarchy, with local and world placement computed for real.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public partial class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> ChildList = new List<Transform>();
        Transform parentField;
        Vector3 localPositionField = Vector3.zero;
        Quaternion localRotationField = Quaternion.identity;
        Vector3 localScaleField = Vector3.one;

        public bool hasChanged { get; set; }

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; hasChanged = true; } }
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; hasChanged = true; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; hasChanged = true; } }

        public Vector3 position
        {
            get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            // This stub takes the componentwise product of scales and ignores parent rotation,
            // while Unity derives lossyScale from the full world matrix, so the two differ under a
            // rotated parent with non-uniform scale.
            get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotationField.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent { get { return parentField; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount { get { return ChildList.Count; } }
        public Transform GetChild(int index) { return ChildList[index]; }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = localPositionField + localRotationField * Vector3.Scale(localScaleField, point);
            return parentField == null ? p : parentField.TransformPoint(p);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = parentField == null ? point : parentField.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotationField) * (p - localPositionField);
            return new Vector3(Divide(p.x, localScaleField.x), Divide(p.y, localScaleField.y), Divide(p.z, localScaleField.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
        public Vector3 TransformVector(Vector3 vector) { return TransformPoint(vector) - TransformPoint(Vector3.zero); }
        public Vector3 InverseTransformVector(Vector3 vector) { return InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero); }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.Self ? TransformDirection(translation) : translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotationField * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotationField * q;
            else rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            for (var t = p; t != null; t = t.parentField) if (t == this) return;
            bool before = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            DetachFromParent();
            if (p != null) { parentField = p; p.ChildList.Add(this); }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
            }
            hasChanged = true;
            if (before != gameObject.activeInHierarchy) GameObject.Propagate(gameObject, !before);
            // Only OnTransformParentChanged is sent here; Unity also sends
            // OnTransformChildrenChanged to the old and the new parent.
            foreach (var c in gameObject.GetComponents<MonoBehaviour>()) Messages.Invoke(c, "OnTransformParentChanged", null);
        }

        internal void DetachFromParent()
        {
            if (parentField != null) parentField.ChildList.Remove(this);
            parentField = null;
        }
        internal void AttachSilently(Transform p) { DetachFromParent(); parentField = p; p.ChildList.Add(this); }
        internal void CopyLocalFrom(Transform other)
        {
            localPositionField = other.localPositionField;
            localRotationField = other.localRotationField;
            localScaleField = other.localScaleField;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public void DetachChildren() { foreach (var c in ChildList.ToArray()) c.SetParent(null); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentField) if (t == p) return true; return false; }
        /// <summary>
        /// A root object always reports 0 and SetSiblingIndex leaves it alone, unlike Unity, which
        /// also orders the root objects of a scene.
        /// </summary>
        public int GetSiblingIndex() { return parentField == null ? 0 : parentField.ChildList.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            var list = parentField.ChildList;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.ChildList) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }

        public IEnumerator GetEnumerator() { return ChildList.ToArray().GetEnumerator(); }
    }
}
