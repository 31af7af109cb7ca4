// Stand-in for NGUI's UIButton (the UI library, not the library itself): runs its onClick delegates when clicked while enabled.
using System.Collections.Generic;
using UnityEngine;

public partial class UIButton : UIButtonColor
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite;

    /// <summary>Enabled, and its collider (if any) takes touches.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            var c = GetComponent<Collider2D>();
            return c == null || c.enabled;
        }
        set
        {
            var c = GetComponent<Collider2D>();
            if (c != null) c.enabled = value;
            SetState(value ? State.Normal : State.Disabled);
        }
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}
