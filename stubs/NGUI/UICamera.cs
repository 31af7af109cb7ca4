// Stand-in for NGUI's UICamera (the UI library, not the library itself): delivers touches to UI objects, and describes what the UI shows.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class UICamera : MonoBehaviour
{
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }
    public enum ProcessEventsIn { Update, LateUpdate }

    /// <summary>One touch: where it is, how far it moved, and what it pressed.</summary>
    public partial class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject pressed;
        public GameObject current;
        public float pressTime;
    }

    public EventType eventType = EventType.UI_3D;
    public LayerMask eventReceiverMask = -1;
    public bool eventsGoToColliders;
    public ProcessEventsIn processEventsIn = ProcessEventsIn.Update;
    public bool allowMultiTouch = true;
    public float mouseClickThreshold = 10f;
    public float mouseDragThreshold = 4f;
    public float touchClickThreshold = 40f;
    public float touchDragThreshold = 40f;
    public float tooltipDelay = 1f;
    public bool useMouse = true;
    public bool useTouch = true;
    public bool useKeyboard = true;
    public bool useController = true;

    /// <summary>The touch being delivered, or null between touches.</summary>
    public static MouseOrTouch currentTouch;
    public static GameObject hoveredObject;

    /// <summary>
    /// Taps the active object of that name: OnPress(true), OnPress(false), then OnClick, sent to it
    /// as the engine sends messages. Among several of that name the one a touch would reach wins
    /// (one with an enabled collider, on the panel drawn last). False when none is active.
    /// </summary>
    public static bool Tap(string objectName)
    {
        var target = FindTappable(objectName);
        if (target == null) return false;
        Tap(target);
        return true;
    }

    public static void Tap(GameObject target)
    {
        var pos = (Vector2)target.transform.position;
        currentTouch = new MouseOrTouch { pos = pos, lastPos = pos, pressed = target, current = target, pressTime = Time.unscaledTime };
        try
        {
            target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            if (target) target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            if (target && target.activeInHierarchy) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            currentTouch = null;
        }
    }

    static GameObject FindTappable(string objectName)
    {
        GameObject best = null;
        int bestRank = int.MinValue;
        foreach (var t in FindObjectsOfType<Transform>())
        {
            var go = t.gameObject;
            if (go.name != objectName || !go.activeInHierarchy) continue;
            int rank = (IsButton(go) ? 1 << 24 : 0) + PanelOrder(go);
            if (rank >= bestRank) { best = go; bestRank = rank; }
        }
        return best;
    }

    static int PanelOrder(GameObject go)
    {
        var panel = NGUITools.FindInParents<UIPanel>(go);
        return panel != null ? panel.sortingOrder * 1000 + panel.depth : 0;
    }

    /// <summary>An object a touch reaches: it has an enabled collider.</summary>
    public static bool IsButton(GameObject go)
    {
        foreach (var c in go.GetComponents<Collider2D>()) if (c.enabled) return true;
        return go.GetComponent<Collider>() != null;
    }

    /// <summary>
    /// The active UI as text, one object a line, indented under its parent: the name, the label's
    /// text, the sprite's name and how full it is (when not full), and [button] for what a tap reaches. Hidden widgets (clear or
    /// disabled) and objects with nothing to show under them are left out.
    /// </summary>
    public static string DescribeScreen(List<GameObject> listed = null)
    {
        var sb = new StringBuilder();
        var roots = FindObjectsOfType<Transform>().Where(t => t.parent == null).OrderBy(t => t.GetInstanceID());
        foreach (var root in roots)
        {
            if (root.GetComponentInChildren<UIRect>() == null && root.GetComponentInChildren<Collider2D>() == null) continue;
            Describe(root, 0, sb, listed);
        }
        return sb.ToString();
    }

    /// <summary>The n-th object of that name (1 for the first) in the order DescribeScreen lists them, or null.</summary>
    public static GameObject FindShown(string objectName, int n)
    {
        var listed = new List<GameObject>();
        DescribeScreen(listed);
        return listed.Where(go => go.name == objectName).ElementAtOrDefault(n - 1);
    }

    static bool Describe(Transform t, int indent, StringBuilder sb, List<GameObject> listed)
    {
        if (!t.gameObject.activeInHierarchy) return false;
        var line = new StringBuilder();
        foreach (var w in t.GetComponents<UIWidget>())
        {
            if (!w.isVisible) continue;
            var label = w as UILabel;
            if (label != null && label.text.Length > 0) line.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            var sprite = w as UISprite;
            if (sprite != null && sprite.spriteName.Length > 0) line.Append(" sprite:").Append(sprite.spriteName);
            if (sprite != null && sprite.fillAmount < 1f) line.Append(" fill:").Append(sprite.fillAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
            var tex = w as UITexture;
            if (tex != null && tex.mainTexture != null) line.Append(" texture:").Append(tex.mainTexture.name);
        }
        if (IsButton(t.gameObject)) line.Append(" [button]");
        var children = new StringBuilder();
        bool any = false;
        int at = listed != null ? listed.Count : 0;
        foreach (Transform child in t) any |= Describe(child, indent + 1, children, listed);
        if (line.Length == 0 && !any && t.GetComponent<UIRect>() == null) return false;
        if (listed != null) listed.Insert(at, t.gameObject);
        sb.Append(' ', indent * 2).Append(t.name).Append(line).Append('\n').Append(children);
        return true;
    }
}
