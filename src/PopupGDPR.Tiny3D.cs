/*
 * Gathers the UI components of a popup, found through a lookup dictionary, into public fields so
 * that other code can reach them directly. Awake asks InstaFinderUtils.Dic for a string-keyed map
 * of components built from this GameObject, then calls InstaFinderUtils.Set once per field, with a
 * key written exactly like the field name. The fields are the only state; code that reads them has
 * to run after Awake has filled them. The lifecycle overrides pass their arguments to UIBase
 * unchanged, while the two transition coroutines replace the base ones with a single one-frame
 * wait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Every field is marked NonSerialized, so Unity neither shows it in the Inspector nor saves a
/// value for it; nothing is assigned in the editor, and each field stays null until Awake runs. The
/// fields are grouped by component type, in alphabetical order of type name: BoxCollider2D,
/// PopupGDPR, TinyButton, TinyLabel, Transform, UILabel, UIPanel, UISprite, UIWidget.
/// </summary>
public class PopupGDPR : UIBase
{
    /// <summary>
    /// Each name has the form prefix, underscore, component type, and that same text is its lookup
    /// key in Awake. For example, CheckMark_UISprite is filled by Set&lt;UISprite&gt; with the key
    /// "CheckMark_UISprite".
    /// </summary>
    [System.NonSerialized]
    public BoxCollider2D Dim_BoxCollider2D;
    [System.NonSerialized]
    public BoxCollider2D closeButton_BoxCollider2D;
    [System.NonSerialized]
    public BoxCollider2D CheckBoxButton_BoxCollider2D;
    [System.NonSerialized]
    public BoxCollider2D PolicyButton_BoxCollider2D;
    [System.NonSerialized]
    public BoxCollider2D TermsButton_BoxCollider2D;
    [System.NonSerialized]
    public BoxCollider2D AcceptButton_BoxCollider2D;
    /// <summary>
    /// This field has the class's own type and is filled like the rest, from the key
    /// "PopupGDPR_PopupGDPR". Nothing in the code makes it refer to this instance rather than
    /// another PopupGDPR component returned by the lookup.
    /// </summary>
    [System.NonSerialized]
    public PopupGDPR PopupGDPR_PopupGDPR;
    /// <summary>
    /// Six button fields share their prefixes with the six BoxCollider2D fields above: Dim,
    /// closeButton, CheckBoxButton, PolicyButton, TermsButton and AcceptButton. Each prefix also
    /// has a Transform and a UISprite field, so several fields can stand for one named element.
    /// </summary>
    [System.NonSerialized]
    public TinyButton Dim_TinyButton;
    [System.NonSerialized]
    public TinyButton closeButton_TinyButton;
    [System.NonSerialized]
    public TinyButton CheckBoxButton_TinyButton;
    [System.NonSerialized]
    public TinyButton PolicyButton_TinyButton;
    [System.NonSerialized]
    public TinyButton TermsButton_TinyButton;
    [System.NonSerialized]
    public TinyButton AcceptButton_TinyButton;
    /// <summary>
    /// The six TinyLabel fields use the same six prefixes as the six UILabel fields further down.
    /// Both are looked up separately, each under its own type suffix.
    /// </summary>
    [System.NonSerialized]
    public TinyLabel TitleLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel AgreeLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel DescriptionLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel PolicyLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel TermLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel AcceptLabel_TinyLabel;
    /// <summary>
    /// The 35 Transform fields make up the largest group. Every prefix used by another group also
    /// has a Transform here, and some prefixes, such as InfoContainer and TitleContainer, appear
    /// only as Transforms.
    /// </summary>
    [System.NonSerialized]
    public Transform PopupGDPR_Transform;
    [System.NonSerialized]
    public Transform Dim_Transform;
    [System.NonSerialized]
    public Transform GDPRInfoContainer_Transform;
    [System.NonSerialized]
    public Transform Backing_Transform;
    [System.NonSerialized]
    public Transform ContainerBackingInnerLight_Transform;
    [System.NonSerialized]
    public Transform ContainerBackingInner_Transform;
    [System.NonSerialized]
    public Transform InfoContainer_Transform;
    [System.NonSerialized]
    public Transform closeButton_Transform;
    [System.NonSerialized]
    public Transform closeButtonInner_Transform;
    [System.NonSerialized]
    public Transform exitIcon_Transform;
    [System.NonSerialized]
    public Transform TitleContainer_Transform;
    [System.NonSerialized]
    public Transform TitleBacking_Transform;
    [System.NonSerialized]
    public Transform TitleLabel_Transform;
    [System.NonSerialized]
    public Transform WhiteDetailLeft_Transform;
    [System.NonSerialized]
    public Transform WhiteDetailRight_Transform;
    [System.NonSerialized]
    public Transform StarLeft_Transform;
    [System.NonSerialized]
    public Transform StarLeftTop_Transform;
    [System.NonSerialized]
    public Transform CheckBoxButton_Transform;
    [System.NonSerialized]
    public Transform CheckMark_Transform;
    [System.NonSerialized]
    public Transform StarRight_Transform;
    [System.NonSerialized]
    public Transform StarRightTop_Transform;
    [System.NonSerialized]
    public Transform AgreeLabel_Transform;
    [System.NonSerialized]
    public Transform DescriptionLabel_Transform;
    [System.NonSerialized]
    public Transform PolicyButton_Transform;
    [System.NonSerialized]
    public Transform PolicyButtonOuter_Transform;
    [System.NonSerialized]
    public Transform PolicyButtonInner_Transform;
    [System.NonSerialized]
    public Transform PolicyLabel_Transform;
    [System.NonSerialized]
    public Transform TermsButton_Transform;
    [System.NonSerialized]
    public Transform TermsButtonOuter_Transform;
    [System.NonSerialized]
    public Transform TermsButtonInner_Transform;
    [System.NonSerialized]
    public Transform TermLabel_Transform;
    [System.NonSerialized]
    public Transform AcceptButton_Transform;
    [System.NonSerialized]
    public Transform AcceptButtonOuter_Transform;
    [System.NonSerialized]
    public Transform AcceptButtonInner_Transform;
    [System.NonSerialized]
    public Transform AcceptLabel_Transform;
    /// <summary>
    /// The UILabel fields pair one to one with the TinyLabel fields above. The two groups are
    /// filled by separate Set calls, so either one can be set while the other is not.
    /// </summary>
    [System.NonSerialized]
    public UILabel TitleLabel_UILabel;
    [System.NonSerialized]
    public UILabel AgreeLabel_UILabel;
    [System.NonSerialized]
    public UILabel DescriptionLabel_UILabel;
    [System.NonSerialized]
    public UILabel PolicyLabel_UILabel;
    [System.NonSerialized]
    public UILabel TermLabel_UILabel;
    [System.NonSerialized]
    public UILabel AcceptLabel_UILabel;
    /// <summary>
    /// The only UIPanel field has the prefix PopupGDPR. That prefix is shared with
    /// PopupGDPR_Transform and PopupGDPR_PopupGDPR.
    /// </summary>
    [System.NonSerialized]
    public UIPanel PopupGDPR_UIPanel;
    /// <summary>
    /// The 25 UISprite fields are the second largest group. Prefixes such as PolicyButton,
    /// PolicyButtonOuter and PolicyButtonInner each have their own sprite, so changing one does not
    /// change the others.
    /// </summary>
    [System.NonSerialized]
    public UISprite Dim_UISprite;
    [System.NonSerialized]
    public UISprite Backing_UISprite;
    [System.NonSerialized]
    public UISprite ContainerBackingInnerLight_UISprite;
    [System.NonSerialized]
    public UISprite ContainerBackingInner_UISprite;
    [System.NonSerialized]
    public UISprite closeButton_UISprite;
    [System.NonSerialized]
    public UISprite closeButtonInner_UISprite;
    [System.NonSerialized]
    public UISprite exitIcon_UISprite;
    [System.NonSerialized]
    public UISprite TitleBacking_UISprite;
    [System.NonSerialized]
    public UISprite WhiteDetailLeft_UISprite;
    [System.NonSerialized]
    public UISprite WhiteDetailRight_UISprite;
    [System.NonSerialized]
    public UISprite StarLeft_UISprite;
    [System.NonSerialized]
    public UISprite StarLeftTop_UISprite;
    [System.NonSerialized]
    public UISprite CheckBoxButton_UISprite;
    [System.NonSerialized]
    public UISprite CheckMark_UISprite;
    [System.NonSerialized]
    public UISprite StarRight_UISprite;
    [System.NonSerialized]
    public UISprite StarRightTop_UISprite;
    [System.NonSerialized]
    public UISprite PolicyButton_UISprite;
    [System.NonSerialized]
    public UISprite PolicyButtonOuter_UISprite;
    [System.NonSerialized]
    public UISprite PolicyButtonInner_UISprite;
    [System.NonSerialized]
    public UISprite TermsButton_UISprite;
    [System.NonSerialized]
    public UISprite TermsButtonOuter_UISprite;
    [System.NonSerialized]
    public UISprite TermsButtonInner_UISprite;
    [System.NonSerialized]
    public UISprite AcceptButton_UISprite;
    [System.NonSerialized]
    public UISprite AcceptButtonOuter_UISprite;
    [System.NonSerialized]
    public UISprite AcceptButtonInner_UISprite;
    /// <summary>
    /// The single UIWidget field is the one component of its type. It shares its prefix,
    /// GDPRInfoContainer, with GDPRInfoContainer_Transform.
    /// </summary>
    [System.NonSerialized]
    public UIWidget GDPRInfoContainer_UIWidget;
    /// <summary>
    /// Unity calls Awake once for this component instance, when it loads. That is when all 87
    /// fields are assigned, in the same order as their declarations, each by one Set call.
    /// </summary>
    public void Awake()
    {
        // The dictionary is a local variable, so it lives only for this call. Any later lookup has
        // to rebuild it by calling Dic again.
        Dictionary<string, UnityEngine.Component> _UIDic;
        // The map is built from this component's own GameObject and handed back through the out
        // parameter. Every Set call below reads from this same dictionary.
        InstaFinderUtils.Dic(this.gameObject, out _UIDic);
        // Each call pairs a field, passed by ref, with a key string that repeats the field name
        // letter for letter. Because the field is passed by ref, the explicit type argument has to
        // match its declared type exactly. Changing a field's type therefore means changing the
        // type argument in the same edit. The string is the only link between a field and its
        // entry, so renaming a field without changing its string leaves the lookup on the old
        // text.
        InstaFinderUtils.Set<BoxCollider2D>(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", _UIDic);
        InstaFinderUtils.Set<BoxCollider2D>(ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", _UIDic);
        InstaFinderUtils.Set<BoxCollider2D>(ref CheckBoxButton_BoxCollider2D, "CheckBoxButton_BoxCollider2D", _UIDic);
        InstaFinderUtils.Set<BoxCollider2D>(ref PolicyButton_BoxCollider2D, "PolicyButton_BoxCollider2D", _UIDic);
        InstaFinderUtils.Set<BoxCollider2D>(ref TermsButton_BoxCollider2D, "TermsButton_BoxCollider2D", _UIDic);
        InstaFinderUtils.Set<BoxCollider2D>(ref AcceptButton_BoxCollider2D, "AcceptButton_BoxCollider2D", _UIDic);
        // The type argument is the enclosing class, matching the type of PopupGDPR_PopupGDPR, as
        // the ref parameter requires. Its key follows the same prefix-and-type pattern as every
        // other call.
        InstaFinderUtils.Set<PopupGDPR>(ref PopupGDPR_PopupGDPR, "PopupGDPR_PopupGDPR", _UIDic);
        InstaFinderUtils.Set<TinyButton>(ref Dim_TinyButton, "Dim_TinyButton", _UIDic);
        InstaFinderUtils.Set<TinyButton>(ref closeButton_TinyButton, "closeButton_TinyButton", _UIDic);
        InstaFinderUtils.Set<TinyButton>(ref CheckBoxButton_TinyButton, "CheckBoxButton_TinyButton", _UIDic);
        InstaFinderUtils.Set<TinyButton>(ref PolicyButton_TinyButton, "PolicyButton_TinyButton", _UIDic);
        InstaFinderUtils.Set<TinyButton>(ref TermsButton_TinyButton, "TermsButton_TinyButton", _UIDic);
        InstaFinderUtils.Set<TinyButton>(ref AcceptButton_TinyButton, "AcceptButton_TinyButton", _UIDic);
        InstaFinderUtils.Set<TinyLabel>(ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel", _UIDic);
        InstaFinderUtils.Set<TinyLabel>(ref AgreeLabel_TinyLabel, "AgreeLabel_TinyLabel", _UIDic);
        InstaFinderUtils.Set<TinyLabel>(ref DescriptionLabel_TinyLabel, "DescriptionLabel_TinyLabel", _UIDic);
        InstaFinderUtils.Set<TinyLabel>(ref PolicyLabel_TinyLabel, "PolicyLabel_TinyLabel", _UIDic);
        InstaFinderUtils.Set<TinyLabel>(ref TermLabel_TinyLabel, "TermLabel_TinyLabel", _UIDic);
        InstaFinderUtils.Set<TinyLabel>(ref AcceptLabel_TinyLabel, "AcceptLabel_TinyLabel", _UIDic);
        // The Transform calls follow the declaration order of the Transform fields, which keeps
        // each call easy to match with its field. The lookup itself does not depend on this order,
        // since every call uses its own key.
        InstaFinderUtils.Set<Transform>(ref PopupGDPR_Transform, "PopupGDPR_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref Dim_Transform, "Dim_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref GDPRInfoContainer_Transform, "GDPRInfoContainer_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref Backing_Transform, "Backing_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref ContainerBackingInnerLight_Transform, "ContainerBackingInnerLight_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref ContainerBackingInner_Transform, "ContainerBackingInner_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref InfoContainer_Transform, "InfoContainer_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref closeButton_Transform, "closeButton_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref closeButtonInner_Transform, "closeButtonInner_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref exitIcon_Transform, "exitIcon_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref TitleContainer_Transform, "TitleContainer_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref TitleBacking_Transform, "TitleBacking_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref TitleLabel_Transform, "TitleLabel_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref WhiteDetailLeft_Transform, "WhiteDetailLeft_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref WhiteDetailRight_Transform, "WhiteDetailRight_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref StarLeft_Transform, "StarLeft_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref StarLeftTop_Transform, "StarLeftTop_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref CheckBoxButton_Transform, "CheckBoxButton_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref CheckMark_Transform, "CheckMark_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref StarRight_Transform, "StarRight_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref StarRightTop_Transform, "StarRightTop_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref AgreeLabel_Transform, "AgreeLabel_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref DescriptionLabel_Transform, "DescriptionLabel_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref PolicyButton_Transform, "PolicyButton_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref PolicyButtonOuter_Transform, "PolicyButtonOuter_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref PolicyButtonInner_Transform, "PolicyButtonInner_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref PolicyLabel_Transform, "PolicyLabel_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref TermsButton_Transform, "TermsButton_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref TermsButtonOuter_Transform, "TermsButtonOuter_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref TermsButtonInner_Transform, "TermsButtonInner_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref TermLabel_Transform, "TermLabel_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref AcceptButton_Transform, "AcceptButton_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref AcceptButtonOuter_Transform, "AcceptButtonOuter_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref AcceptButtonInner_Transform, "AcceptButtonInner_Transform", _UIDic);
        InstaFinderUtils.Set<Transform>(ref AcceptLabel_Transform, "AcceptLabel_Transform", _UIDic);
        InstaFinderUtils.Set<UILabel>(ref TitleLabel_UILabel, "TitleLabel_UILabel", _UIDic);
        InstaFinderUtils.Set<UILabel>(ref AgreeLabel_UILabel, "AgreeLabel_UILabel", _UIDic);
        InstaFinderUtils.Set<UILabel>(ref DescriptionLabel_UILabel, "DescriptionLabel_UILabel", _UIDic);
        InstaFinderUtils.Set<UILabel>(ref PolicyLabel_UILabel, "PolicyLabel_UILabel", _UIDic);
        InstaFinderUtils.Set<UILabel>(ref TermLabel_UILabel, "TermLabel_UILabel", _UIDic);
        InstaFinderUtils.Set<UILabel>(ref AcceptLabel_UILabel, "AcceptLabel_UILabel", _UIDic);
        InstaFinderUtils.Set<UIPanel>(ref PopupGDPR_UIPanel, "PopupGDPR_UIPanel", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref Dim_UISprite, "Dim_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref Backing_UISprite, "Backing_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref ContainerBackingInnerLight_UISprite, "ContainerBackingInnerLight_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref ContainerBackingInner_UISprite, "ContainerBackingInner_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref closeButton_UISprite, "closeButton_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref closeButtonInner_UISprite, "closeButtonInner_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref exitIcon_UISprite, "exitIcon_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref TitleBacking_UISprite, "TitleBacking_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref WhiteDetailLeft_UISprite, "WhiteDetailLeft_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref WhiteDetailRight_UISprite, "WhiteDetailRight_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref StarLeft_UISprite, "StarLeft_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref StarLeftTop_UISprite, "StarLeftTop_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref CheckBoxButton_UISprite, "CheckBoxButton_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref CheckMark_UISprite, "CheckMark_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref StarRight_UISprite, "StarRight_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref StarRightTop_UISprite, "StarRightTop_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref PolicyButton_UISprite, "PolicyButton_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref PolicyButtonOuter_UISprite, "PolicyButtonOuter_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref PolicyButtonInner_UISprite, "PolicyButtonInner_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref TermsButton_UISprite, "TermsButton_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref TermsButtonOuter_UISprite, "TermsButtonOuter_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref TermsButtonInner_UISprite, "TermsButtonInner_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref AcceptButton_UISprite, "AcceptButton_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref AcceptButtonOuter_UISprite, "AcceptButtonOuter_UISprite", _UIDic);
        InstaFinderUtils.Set<UISprite>(ref AcceptButtonInner_UISprite, "AcceptButtonInner_UISprite", _UIDic);
        // The last call fills the only UIWidget field. After this line every field has gone
        // through Set, and what it holds for a key that is missing from the dictionary depends on
        // Set.
        InstaFinderUtils.Set<UIWidget>(ref GDPRInfoContainer_UIWidget, "GDPRInfoContainer_UIWidget", _UIDic);
    }
    /// <summary>
    /// The override only calls the base Init. Any setup that uses the fields filled in Awake
    /// belongs after the base call, and the code that reaches it has to run after Awake.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
    /// <summary>
    /// The frame time dt goes to the base Tick unchanged. Per-frame work for the popup would go
    /// after that call, so it runs once the base update has finished.
    /// </summary>
    public override void Tick(float dt)
    {
        base.Tick(dt);
    }
    /// <summary>
    /// The override only calls the base Cleanup. Because of that, none of the component fields is
    /// cleared here, and each keeps its reference after cleanup.
    /// </summary>
    public override void Cleanup()
    {
        base.Cleanup();
    }
    /// <summary>
    /// The content argument, which defaults to null, goes to the base SetContent unchanged. That
    /// includes a null value, so nothing from the content is written to the labels or sprites at
    /// this level.
    /// </summary>
    public override void SetContent(object content = null)
    {
        base.SetContent(content);
    }
    /// <summary>
    /// The override replaces the base transition-in coroutine, so none of the base body runs. When
    /// run as a Unity coroutine, it yields null once and so ends one frame after it starts, without
    /// moving or fading any field.
    /// </summary>
    public override IEnumerator TransInCR()
    {
        yield return null;
    }
    /// <summary>
    /// The transition out works the same way: a single yield of null, which ends the coroutine
    /// after one frame. The base TransOutCR is not called, and this class does nothing to the UI on
    /// the way out.
    /// </summary>
    public override IEnumerator TransOutCR()
    {
        yield return null;
    }
}
