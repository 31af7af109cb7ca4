/// <summary>
/// Binds the widgets of a chest-themed popup by name: a dim, a window with title and question
/// labels, a chest icon with a crossed-out icon, and yes and no buttons. Awake fills each
/// NonSerialized reference from a name-to-component dictionary built from the game object. Init,
/// Tick, Cleanup and SetContent only pass through to the base class, so content never reaches the
/// labels or icons here. Both transitions yield null once and end, with no fade and no click
/// callbacks assigned. Any text, button action or animation has to be supplied from outside this
/// class.
/// </summary>
public class PopupChestsFull : UIBase
{
    /// <summary>
    /// Like every reference below, this is NonSerialized, so Unity does not keep it with the
    /// object; it is null until Awake runs and has no value in the inspector.
    /// </summary>
    [System.NonSerialized]
    public UnityEngine.BoxCollider2D Dim_BoxCollider2D;
    [System.NonSerialized]
    public UnityEngine.BoxCollider2D yesButton_BoxCollider2D;
    [System.NonSerialized]
    public UnityEngine.BoxCollider2D noButton_BoxCollider2D;
    /// <summary>
    /// A component of this class's own type, found through the same name lookup instead of being
    /// taken from this.
    /// </summary>
    [System.NonSerialized]
    public PopupChestsFull PopupChestsFull_PopupChestsFull;
    [System.NonSerialized]
    public TinyButton Dim_TinyButton;
    [System.NonSerialized]
    public TinyButton yesButton_TinyButton;
    [System.NonSerialized]
    public TinyButton noButton_TinyButton;
    [System.NonSerialized]
    public TinyLabel titleLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel questionLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel yesButtonLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel noButtonLabel_TinyLabel;
    [System.NonSerialized]
    public UnityEngine.Transform PopupChestsFull_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform Dim_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform Window_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform titleBacking_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform titleLabel_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform ChestIcon_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform CrossedOutIcon_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform questionLabel_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform yesButton_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform yesButtonBorder_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform yesButtonBorderLight_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform yesButtonLabel_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform noButton_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform noButtonBorder_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform noButtonBorderLight_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform noButtonLabel_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform windowContainer_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform blackBacking_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform lightOutline_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform lightBacking_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform fill_Transform;
    [System.NonSerialized]
    public UnityEngine.Transform fillBacking_Transform;
    [System.NonSerialized]
    public UILabel titleLabel_UILabel;
    [System.NonSerialized]
    public UILabel questionLabel_UILabel;
    [System.NonSerialized]
    public UILabel yesButtonLabel_UILabel;
    [System.NonSerialized]
    public UILabel noButtonLabel_UILabel;
    [System.NonSerialized]
    public UIPanel PopupChestsFull_UIPanel;
    [System.NonSerialized]
    public UISprite Dim_UISprite;
    [System.NonSerialized]
    public UISprite titleBacking_UISprite;
    [System.NonSerialized]
    public UISprite ChestIcon_UISprite;
    [System.NonSerialized]
    public UISprite CrossedOutIcon_UISprite;
    [System.NonSerialized]
    public UISprite yesButton_UISprite;
    [System.NonSerialized]
    public UISprite yesButtonBorder_UISprite;
    [System.NonSerialized]
    public UISprite yesButtonBorderLight_UISprite;
    [System.NonSerialized]
    public UISprite noButton_UISprite;
    [System.NonSerialized]
    public UISprite noButtonBorder_UISprite;
    [System.NonSerialized]
    public UISprite noButtonBorderLight_UISprite;
    [System.NonSerialized]
    public UISprite blackBacking_UISprite;
    [System.NonSerialized]
    public UISprite lightBacking_UISprite;
    [System.NonSerialized]
    public UISprite fillBacking_UISprite;
    /// <summary>
    /// Binds every widget reference in one pass; other code that reads these fields needs Awake to
    /// have run first.
    /// </summary>
    public void Awake()
    {
        System.Collections.Generic.Dictionary<string, UnityEngine.Component> components;
        // One dictionary of components, keyed by name, is built from this game object and shared
        // by all of the Set calls that follow.
        InstaFinderUtils.Dic(base.gameObject, out components);
        // Each key string repeats the field's own name, so renaming a field or adding a widget
        // needs a matching change to its string here.
        InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", components);
        InstaFinderUtils.Set(ref yesButton_BoxCollider2D, "yesButton_BoxCollider2D", components);
        InstaFinderUtils.Set(ref noButton_BoxCollider2D, "noButton_BoxCollider2D", components);
        // Looks up the self-typed reference by name from the same dictionary as the widgets.
        InstaFinderUtils.Set(ref PopupChestsFull_PopupChestsFull, "PopupChestsFull_PopupChestsFull", components);
        InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", components);
        InstaFinderUtils.Set(ref yesButton_TinyButton, "yesButton_TinyButton", components);
        InstaFinderUtils.Set(ref noButton_TinyButton, "noButton_TinyButton", components);
        InstaFinderUtils.Set(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", components);
        InstaFinderUtils.Set(ref questionLabel_TinyLabel, "questionLabel_TinyLabel", components);
        InstaFinderUtils.Set(ref yesButtonLabel_TinyLabel, "yesButtonLabel_TinyLabel", components);
        InstaFinderUtils.Set(ref noButtonLabel_TinyLabel, "noButtonLabel_TinyLabel", components);
        InstaFinderUtils.Set(ref PopupChestsFull_Transform, "PopupChestsFull_Transform", components);
        InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", components);
        InstaFinderUtils.Set(ref Window_Transform, "Window_Transform", components);
        InstaFinderUtils.Set(ref titleBacking_Transform, "titleBacking_Transform", components);
        InstaFinderUtils.Set(ref titleLabel_Transform, "titleLabel_Transform", components);
        InstaFinderUtils.Set(ref ChestIcon_Transform, "ChestIcon_Transform", components);
        InstaFinderUtils.Set(ref CrossedOutIcon_Transform, "CrossedOutIcon_Transform", components);
        InstaFinderUtils.Set(ref questionLabel_Transform, "questionLabel_Transform", components);
        InstaFinderUtils.Set(ref yesButton_Transform, "yesButton_Transform", components);
        InstaFinderUtils.Set(ref yesButtonBorder_Transform, "yesButtonBorder_Transform", components);
        InstaFinderUtils.Set(ref yesButtonBorderLight_Transform, "yesButtonBorderLight_Transform", components);
        InstaFinderUtils.Set(ref yesButtonLabel_Transform, "yesButtonLabel_Transform", components);
        InstaFinderUtils.Set(ref noButton_Transform, "noButton_Transform", components);
        InstaFinderUtils.Set(ref noButtonBorder_Transform, "noButtonBorder_Transform", components);
        InstaFinderUtils.Set(ref noButtonBorderLight_Transform, "noButtonBorderLight_Transform", components);
        InstaFinderUtils.Set(ref noButtonLabel_Transform, "noButtonLabel_Transform", components);
        InstaFinderUtils.Set(ref windowContainer_Transform, "windowContainer_Transform", components);
        InstaFinderUtils.Set(ref blackBacking_Transform, "blackBacking_Transform", components);
        InstaFinderUtils.Set(ref lightOutline_Transform, "lightOutline_Transform", components);
        InstaFinderUtils.Set(ref lightBacking_Transform, "lightBacking_Transform", components);
        InstaFinderUtils.Set(ref fill_Transform, "fill_Transform", components);
        InstaFinderUtils.Set(ref fillBacking_Transform, "fillBacking_Transform", components);
        // The four UILabel references include the title and question labels, but no method in this
        // class writes to them.
        InstaFinderUtils.Set(ref titleLabel_UILabel, "titleLabel_UILabel", components);
        InstaFinderUtils.Set(ref questionLabel_UILabel, "questionLabel_UILabel", components);
        InstaFinderUtils.Set(ref yesButtonLabel_UILabel, "yesButtonLabel_UILabel", components);
        InstaFinderUtils.Set(ref noButtonLabel_UILabel, "noButtonLabel_UILabel", components);
        // The panel component is bound here, but the transitions below never fade it.
        InstaFinderUtils.Set(ref PopupChestsFull_UIPanel, "PopupChestsFull_UIPanel", components);
        InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", components);
        InstaFinderUtils.Set(ref titleBacking_UISprite, "titleBacking_UISprite", components);
        InstaFinderUtils.Set(ref ChestIcon_UISprite, "ChestIcon_UISprite", components);
        InstaFinderUtils.Set(ref CrossedOutIcon_UISprite, "CrossedOutIcon_UISprite", components);
        InstaFinderUtils.Set(ref yesButton_UISprite, "yesButton_UISprite", components);
        InstaFinderUtils.Set(ref yesButtonBorder_UISprite, "yesButtonBorder_UISprite", components);
        InstaFinderUtils.Set(ref yesButtonBorderLight_UISprite, "yesButtonBorderLight_UISprite", components);
        InstaFinderUtils.Set(ref noButton_UISprite, "noButton_UISprite", components);
        InstaFinderUtils.Set(ref noButtonBorder_UISprite, "noButtonBorder_UISprite", components);
        InstaFinderUtils.Set(ref noButtonBorderLight_UISprite, "noButtonBorderLight_UISprite", components);
        InstaFinderUtils.Set(ref blackBacking_UISprite, "blackBacking_UISprite", components);
        InstaFinderUtils.Set(ref lightBacking_UISprite, "lightBacking_UISprite", components);
        InstaFinderUtils.Set(ref fillBacking_UISprite, "fillBacking_UISprite", components);
    }
    /// <summary>
    /// Adds nothing to the base initialisation.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
    /// <summary>
    /// Unlike PopupChestRush.Tick, this does not resize the dim sprite or change button feedback;
    /// it only runs the base tick.
    /// </summary>
    public override void Tick(float dt)
    {
        base.Tick(dt);
    }
    /// <summary>
    /// There are no effects or callbacks here to release, so cleanup is left entirely to the base
    /// class.
    /// </summary>
    public override void Cleanup()
    {
        base.Cleanup();
    }
    /// <summary>
    /// The content object goes only to the base class. No label text, sprite or button callback is
    /// set from it here, so any values must come from the base or from outside.
    /// </summary>
    public override void SetContent(object content = null)
    {
        base.SetContent(content);
    }
    /// <summary>
    /// Yields null once and finishes, with no overlay change, no fade and no button wiring, unlike
    /// PopupChestRush.TransInCR. The yes, no and dim buttons have no callbacks from this class.
    /// </summary>
    public override System.Collections.IEnumerator TransInCR()
    {
        yield return null;
    }
    /// <summary>
    /// Also yields null once and finishes, with no fade-out and no HUD restore, so the transition
    /// out finishes right after that single step.
    /// </summary>
    public override System.Collections.IEnumerator TransOutCR()
    {
        yield return null;
    }
}
