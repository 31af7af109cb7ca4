/*
 * Defines a popup that binds dozens of named child components in Awake and otherwise adds no
 * behaviour. Init, Tick, Cleanup and SetContent forward straight to UIBase, and both transition
 * coroutines yield one frame and end without animating anything. No text is set and no button
 * callbacks are assigned here, so the window, star, backing and button pieces are only made
 * reachable for other code through the public fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupRateUs : UIBase
{
    /// <summary>
    /// Every field in this block is filled in Awake by a name lookup rather than by the inspector;
    /// NonSerialized keeps Unity from saving or showing them.
    /// </summary>
    [NonSerialized]
    public BoxCollider2D Dim_BoxCollider2D;
    [NonSerialized]
    public BoxCollider2D closeButton_BoxCollider2D;
    [NonSerialized]
    public BoxCollider2D collectButton_BoxCollider2D;
    /// <summary>
    /// The popup's own component, found by the same lookup as every other field.
    /// </summary>
    [NonSerialized]
    public PopupRateUs PopupRateUs_PopupRateUs;
    /// <summary>
    /// Dim, close and collect buttons are bound here, but this class gives them no click callback.
    /// </summary>
    [NonSerialized]
    public TinyButton Dim_TinyButton;
    [NonSerialized]
    public TinyButton closeButton_TinyButton;
    [NonSerialized]
    public TinyButton collectButton_TinyButton;
    /// <summary>
    /// Title, message and collect button label each have both a TinyLabel and a UILabel field on
    /// the same object.
    /// </summary>
    [NonSerialized]
    public TinyLabel titleLabel_TinyLabel;
    [NonSerialized]
    public TinyLabel messageLabel_TinyLabel;
    [NonSerialized]
    public TinyLabel collectButtonLabel_TinyLabel;
    [NonSerialized]
    public Transform PopupRateUs_Transform;
    [NonSerialized]
    public Transform Dim_Transform;
    [NonSerialized]
    public Transform Window_Transform;
    [NonSerialized]
    public Transform confirmContainer_Transform;
    [NonSerialized]
    public Transform closeButton_Transform;
    [NonSerialized]
    public Transform closeButtonInner_Transform;
    [NonSerialized]
    public Transform exitIcon_Transform;
    [NonSerialized]
    public Transform titleLabel_Transform;
    [NonSerialized]
    public Transform messageLabel_Transform;
    [NonSerialized]
    public Transform CollectContainer_Transform;
    [NonSerialized]
    public Transform collectButton_Transform;
    [NonSerialized]
    public Transform collectButtonLabel_Transform;
    [NonSerialized]
    public Transform collectButtonLight_Transform;
    [NonSerialized]
    public Transform collectButtonBlack_Transform;
    [NonSerialized]
    public Transform windowContainer_Transform;
    [NonSerialized]
    public Transform whiteBacking_Transform;
    [NonSerialized]
    public Transform blackBacking_Transform;
    [NonSerialized]
    public Transform lightOutline_Transform;
    [NonSerialized]
    public Transform lightBacking_Transform;
    [NonSerialized]
    public Transform fillBacking_Transform;
    /// <summary>
    /// Star pieces come in pairs of Transform and UISprite fields, like most of the parts below.
    /// </summary>
    [NonSerialized]
    public Transform starLeft_Transform;
    [NonSerialized]
    public Transform starLeftTop_Transform;
    [NonSerialized]
    public Transform starRight_Transform;
    [NonSerialized]
    public Transform starRightTop_Transform;
    /// <summary>
    /// The WhiteDetail objects are bound like the others, one Transform and one UISprite each.
    /// </summary>
    [NonSerialized]
    public Transform WhiteDetail_BL_Transform;
    [NonSerialized]
    public Transform WhiteDetail_BR_Transform;
    [NonSerialized]
    public Transform WhiteDetail_R_Transform;
    [NonSerialized]
    public Transform WhiteDetail_L_Transform;
    [NonSerialized]
    public Transform upperContainer_Transform;
    [NonSerialized]
    public Transform upperBlackBacking_Transform;
    [NonSerialized]
    public UILabel titleLabel_UILabel;
    [NonSerialized]
    public UILabel messageLabel_UILabel;
    [NonSerialized]
    public UILabel collectButtonLabel_UILabel;
    [NonSerialized]
    public UIPanel PopupRateUs_UIPanel;
    [NonSerialized]
    public UISprite Dim_UISprite;
    [NonSerialized]
    public UISprite closeButton_UISprite;
    [NonSerialized]
    public UISprite closeButtonInner_UISprite;
    [NonSerialized]
    public UISprite exitIcon_UISprite;
    [NonSerialized]
    public UISprite collectButton_UISprite;
    [NonSerialized]
    public UISprite collectButtonLight_UISprite;
    [NonSerialized]
    public UISprite collectButtonBlack_UISprite;
    [NonSerialized]
    public UISprite whiteBacking_UISprite;
    [NonSerialized]
    public UISprite blackBacking_UISprite;
    [NonSerialized]
    public UISprite lightBacking_UISprite;
    [NonSerialized]
    public UISprite fillBacking_UISprite;
    [NonSerialized]
    public UISprite starLeft_UISprite;
    [NonSerialized]
    public UISprite starLeftTop_UISprite;
    [NonSerialized]
    public UISprite starRight_UISprite;
    [NonSerialized]
    public UISprite starRightTop_UISprite;
    [NonSerialized]
    public UISprite WhiteDetail_BL_UISprite;
    [NonSerialized]
    public UISprite WhiteDetail_BR_UISprite;
    [NonSerialized]
    public UISprite WhiteDetail_R_UISprite;
    [NonSerialized]
    public UISprite WhiteDetail_L_UISprite;
    [NonSerialized]
    public UISprite upperBlackBacking_UISprite;
    /// <summary>
    /// Only widget bound here; the collect container exposes both its Transform and this UIWidget.
    /// </summary>
    [NonSerialized]
    public UIWidget CollectContainer_UIWidget;

	/// <summary>
	/// Builds one name-to-component dictionary for the popup's hierarchy, then fills each field
	/// from it with the key "&lt;object&gt;_&lt;component type&gt;". Each key string equals the
	/// field it fills, so renaming a child object, changing its component type or renaming a field
	/// requires editing the matching string. Because it is Awake, the lookups are done before Init,
	/// Tick or the transitions can use the fields.
	/// </summary>
	public void Awake()
	{
		Dictionary<string, Component> cmpDic;
		InstaFinderUtils.Dic(gameObject, out cmpDic);
		InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", cmpDic);
		InstaFinderUtils.Set(ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", cmpDic);
		InstaFinderUtils.Set(ref collectButton_BoxCollider2D, "collectButton_BoxCollider2D", cmpDic);
		InstaFinderUtils.Set(ref PopupRateUs_PopupRateUs, "PopupRateUs_PopupRateUs", cmpDic);
		InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", cmpDic);
		InstaFinderUtils.Set(ref closeButton_TinyButton, "closeButton_TinyButton", cmpDic);
		InstaFinderUtils.Set(ref collectButton_TinyButton, "collectButton_TinyButton", cmpDic);
		InstaFinderUtils.Set(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", cmpDic);
		InstaFinderUtils.Set(ref messageLabel_TinyLabel, "messageLabel_TinyLabel", cmpDic);
		InstaFinderUtils.Set(ref collectButtonLabel_TinyLabel, "collectButtonLabel_TinyLabel", cmpDic);
		InstaFinderUtils.Set(ref PopupRateUs_Transform, "PopupRateUs_Transform", cmpDic);
		InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", cmpDic);
		InstaFinderUtils.Set(ref Window_Transform, "Window_Transform", cmpDic);
		InstaFinderUtils.Set(ref confirmContainer_Transform, "confirmContainer_Transform", cmpDic);
		InstaFinderUtils.Set(ref closeButton_Transform, "closeButton_Transform", cmpDic);
		InstaFinderUtils.Set(ref closeButtonInner_Transform, "closeButtonInner_Transform", cmpDic);
		InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", cmpDic);
		InstaFinderUtils.Set(ref titleLabel_Transform, "titleLabel_Transform", cmpDic);
		InstaFinderUtils.Set(ref messageLabel_Transform, "messageLabel_Transform", cmpDic);
		InstaFinderUtils.Set(ref CollectContainer_Transform, "CollectContainer_Transform", cmpDic);
		InstaFinderUtils.Set(ref collectButton_Transform, "collectButton_Transform", cmpDic);
		InstaFinderUtils.Set(ref collectButtonLabel_Transform, "collectButtonLabel_Transform", cmpDic);
		InstaFinderUtils.Set(ref collectButtonLight_Transform, "collectButtonLight_Transform", cmpDic);
		InstaFinderUtils.Set(ref collectButtonBlack_Transform, "collectButtonBlack_Transform", cmpDic);
		InstaFinderUtils.Set(ref windowContainer_Transform, "windowContainer_Transform", cmpDic);
		InstaFinderUtils.Set(ref whiteBacking_Transform, "whiteBacking_Transform", cmpDic);
		InstaFinderUtils.Set(ref blackBacking_Transform, "blackBacking_Transform", cmpDic);
		InstaFinderUtils.Set(ref lightOutline_Transform, "lightOutline_Transform", cmpDic);
		InstaFinderUtils.Set(ref lightBacking_Transform, "lightBacking_Transform", cmpDic);
		InstaFinderUtils.Set(ref fillBacking_Transform, "fillBacking_Transform", cmpDic);
		InstaFinderUtils.Set(ref starLeft_Transform, "starLeft_Transform", cmpDic);
		InstaFinderUtils.Set(ref starLeftTop_Transform, "starLeftTop_Transform", cmpDic);
		InstaFinderUtils.Set(ref starRight_Transform, "starRight_Transform", cmpDic);
		InstaFinderUtils.Set(ref starRightTop_Transform, "starRightTop_Transform", cmpDic);
		InstaFinderUtils.Set(ref WhiteDetail_BL_Transform, "WhiteDetail_BL_Transform", cmpDic);
		InstaFinderUtils.Set(ref WhiteDetail_BR_Transform, "WhiteDetail_BR_Transform", cmpDic);
		InstaFinderUtils.Set(ref WhiteDetail_R_Transform, "WhiteDetail_R_Transform", cmpDic);
		InstaFinderUtils.Set(ref WhiteDetail_L_Transform, "WhiteDetail_L_Transform", cmpDic);
		InstaFinderUtils.Set(ref upperContainer_Transform, "upperContainer_Transform", cmpDic);
		InstaFinderUtils.Set(ref upperBlackBacking_Transform, "upperBlackBacking_Transform", cmpDic);
		InstaFinderUtils.Set(ref titleLabel_UILabel, "titleLabel_UILabel", cmpDic);
		InstaFinderUtils.Set(ref messageLabel_UILabel, "messageLabel_UILabel", cmpDic);
		InstaFinderUtils.Set(ref collectButtonLabel_UILabel, "collectButtonLabel_UILabel", cmpDic);
		InstaFinderUtils.Set(ref PopupRateUs_UIPanel, "PopupRateUs_UIPanel", cmpDic);
		InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", cmpDic);
		InstaFinderUtils.Set(ref closeButton_UISprite, "closeButton_UISprite", cmpDic);
		InstaFinderUtils.Set(ref closeButtonInner_UISprite, "closeButtonInner_UISprite", cmpDic);
		InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", cmpDic);
		InstaFinderUtils.Set(ref collectButton_UISprite, "collectButton_UISprite", cmpDic);
		InstaFinderUtils.Set(ref collectButtonLight_UISprite, "collectButtonLight_UISprite", cmpDic);
		InstaFinderUtils.Set(ref collectButtonBlack_UISprite, "collectButtonBlack_UISprite", cmpDic);
		InstaFinderUtils.Set(ref whiteBacking_UISprite, "whiteBacking_UISprite", cmpDic);
		InstaFinderUtils.Set(ref blackBacking_UISprite, "blackBacking_UISprite", cmpDic);
		InstaFinderUtils.Set(ref lightBacking_UISprite, "lightBacking_UISprite", cmpDic);
		InstaFinderUtils.Set(ref fillBacking_UISprite, "fillBacking_UISprite", cmpDic);
		InstaFinderUtils.Set(ref starLeft_UISprite, "starLeft_UISprite", cmpDic);
		InstaFinderUtils.Set(ref starLeftTop_UISprite, "starLeftTop_UISprite", cmpDic);
		InstaFinderUtils.Set(ref starRight_UISprite, "starRight_UISprite", cmpDic);
		InstaFinderUtils.Set(ref starRightTop_UISprite, "starRightTop_UISprite", cmpDic);
		InstaFinderUtils.Set(ref WhiteDetail_BL_UISprite, "WhiteDetail_BL_UISprite", cmpDic);
		InstaFinderUtils.Set(ref WhiteDetail_BR_UISprite, "WhiteDetail_BR_UISprite", cmpDic);
		InstaFinderUtils.Set(ref WhiteDetail_R_UISprite, "WhiteDetail_R_UISprite", cmpDic);
		InstaFinderUtils.Set(ref WhiteDetail_L_UISprite, "WhiteDetail_L_UISprite", cmpDic);
		InstaFinderUtils.Set(ref upperBlackBacking_UISprite, "upperBlackBacking_UISprite", cmpDic);
		InstaFinderUtils.Set(ref CollectContainer_UIWidget, "CollectContainer_UIWidget", cmpDic);
	}

	/// <summary>
	/// Adds nothing to UIBase's start-up; unlike the profile picture popup it neither saves nor
	/// changes the screen overlay mask.
	/// </summary>
	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Only the base per-frame update runs; the popup has no spinner or timer of its own.
	/// </summary>
	public override void Tick(float dt)
	{
		base.Tick(dt);
	}

	/// <summary>
	/// Teardown is left entirely to the base class.
	/// </summary>
	public override void Cleanup()
	{
		base.Cleanup();
	}

	/// <summary>
	/// The content object is passed through unchanged and never read here, so any title or message
	/// text has to be set elsewhere.
	/// </summary>
	public override void SetContent(object content = null)
	{
		base.SetContent(content);
	}

	/// <summary>
	/// Waits a single frame and finishes, so the popup appears without a fade or move animation.
	/// </summary>
	public override IEnumerator TransInCR()
	{
		yield return null;
	}

	/// <summary>
	/// Also waits one frame and finishes; there is no fade-out and no overlay mask to restore.
	/// </summary>
	public override IEnumerator TransOutCR()
	{
		yield return null;
	}
}
