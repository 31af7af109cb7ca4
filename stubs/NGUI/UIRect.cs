// Stand-in for NGUI's UIRect (the UI library, not the library itself): the base of widgets and panels, with alpha and anchors.
using UnityEngine;

public abstract partial class UIRect : MonoBehaviour
{
    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    /// <summary>One side's anchor: a target and a point on it (relative 0..1) plus a pixel offset.</summary>
    public partial class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
        public void Set(Transform target, float relative, float absolute) { this.target = target; this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    public abstract float alpha { get; set; }

    /// <summary>The alpha after every panel above has been applied.</summary>
    public virtual float finalAlpha
    {
        get
        {
            var parentPanel = parent;
            return parentPanel != null ? alpha * parentPanel.finalAlpha : alpha;
        }
    }

    /// <summary>The nearest UIPanel above this one (or on the same object, for a widget).</summary>
    public virtual UIRect parent
    {
        get
        {
            var start = this is UIPanel ? transform.parent : transform;
            return start != null ? NGUITools.FindInParents<UIPanel>(start.gameObject) : null;
        }
    }

    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }

    public bool isAnchored { get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; } }

    protected virtual void OnEnable() { if (updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors(); }
    protected virtual void Update() { if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors(); }

    /// <summary>Places the rect between its anchors, when it has any.</summary>
    public virtual void UpdateAnchors() { }
}
