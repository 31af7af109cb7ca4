/*
 * Drives TinyUI with a confirm popup wired the way the game's popups are, plus four empty UIBase
 * types. The tests cover showing, tapping, sort bands and focus on the stack, the overlay, and the
 * queue, each run through StartUI and stepped by Frames. Two more tests cover TinyObjectPooling
 * reuse and TinyCR.Move timing on the bare engine loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

// A confirm popup as the game's popups are written (InstaFinder keys bound in Awake, a YesNoContent,
// fades in and out), clicked through NGUI's UIButton. PopupConfirmChoice itself waits for ArenaStars.
public class TestConfirmPopup : UIBase
{
	/// <summary>
	/// Filled by name in Awake, not serialised; each key is the object name joined to the component
	/// type (the yes button's object is "yesButton").
	/// </summary>
	[NonSerialized] public UIPanel TestConfirmPopup_UIPanel;
	[NonSerialized] public UISprite Dim_UISprite;
	[NonSerialized] public UILabel questionLabel_UILabel;
	[NonSerialized] public UIButton yesButton_UIButton;
	[NonSerialized] public BoxCollider2D yesButton_BoxCollider2D;
	[NonSerialized] public UISprite yesButton_UISprite;
	[NonSerialized] public Transform yesButton_Transform;
	YesNoContent _content;

	public void Awake()
	{
		Dictionary<string, Component> d;
		// Collects the popup hierarchy's components into d by key, so each Set below reads one of
		// them into its field.
		InstaFinderUtils.Dic(gameObject, out d);
		InstaFinderUtils.Set(ref TestConfirmPopup_UIPanel, "TestConfirmPopup_UIPanel", d);
		InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", d);
		InstaFinderUtils.Set(ref questionLabel_UILabel, "questionLabel_UILabel", d);
		InstaFinderUtils.Set(ref yesButton_UIButton, "yesButton_UIButton", d);
		InstaFinderUtils.Set(ref yesButton_BoxCollider2D, "yesButton_BoxCollider2D", d);
		InstaFinderUtils.Set(ref yesButton_UISprite, "yesButton_UISprite", d);
		InstaFinderUtils.Set(ref yesButton_Transform, "yesButton_Transform", d);
		// Close runs before the callback. So right after a tap, the first test sees the callback
		// counted and the popup in TransOut while still on the stack.
		yesButton_UIButton.onClick.Add(new EventDelegate(() => { Close(); _content.yesCallback(); }));
	}

	public override void SetContent(object content = null)
	{
		base.SetContent(content);
		// Content that is not a YesNoContent leaves _content null and the label empty.
		_content = content as YesNoContent;
		questionLabel_UILabel.text = _content != null ? _content.message : string.Empty;
		yesButton_UISprite.spriteName = "button_yes";
	}

	public override IEnumerator TransInCR()
	{
		// The dim fade runs as its own coroutine beside the panel fade; only the panel fade is
		// awaited. The dim ends at 0.75 alpha and the panel at 1, as the first test checks.
		StartCoroutine(FadeInCR(Dim_UISprite, 0.75f, 0f, null));
		yield return FadeInCR(TestConfirmPopup_UIPanel, 1f);
	}

	public override IEnumerator TransOutCR()
	{
		// Fading out mirrors fading in: the dim runs alongside, and the panel fade is awaited.
		StartCoroutine(FadeOutCR(Dim_UISprite, 0f, null));
		yield return FadeOutCR(TestConfirmPopup_UIPanel, 0f);
	}
}

/// <summary>
/// These empty screens only give TinyUI distinct types to show, queue and overlay.
/// </summary>
public class TestScreenA : UIBase { }
public class TestScreenB : UIBase { }
public class PopupTestC : UIBase { }
public class TestOverlay : UIBase { }

public class UiTests
{
	/// <summary>
	/// Every UI test starts here: a fresh scene and TinyUI set up from a default settings asset.
	/// </summary>
	static void StartUI()
	{
		EngineLoop.ResetScene();
		TinyUI.Init(ScriptableObject.CreateInstance<TinyUISettings>());
	}

	static void Frames(float seconds)
	{
		// Rounds up, so any partial frame counts as a whole one;
		// Frames(EngineLoop.DefaultDeltaTime) is exactly one frame.
		int frames = Mathf.CeilToInt(seconds / EngineLoop.DefaultDeltaTime);
		for (int i = 0; i < frames; i++)
		{
			// The engine ticks before TinyUI each frame, so coroutines started by the UI advance
			// in step with its state.
			EngineLoop.Tick();
			TinyUI.Tick(EngineLoop.DefaultDeltaTime);
		}
	}

	[Fact]
	public void PopupIsBuiltOpensAndItsYesButtonTappedRunsTheCallbackAndPopsIt()
	{
		StartUI();
		int yes = 0;
		TinyUI.Show<TestConfirmPopup>(false, true, new YesNoContent { message = "Spend 10 gems?", yesCallback = () => yes++ });

		Assert.Single(TinyUI.uiStack);
		var popup = (TestConfirmPopup)TinyUI.uiStack[0];
		// The popup is built under main_T on the first stack level (sort 100) and begins in
		// TransIn.
		Assert.Equal(typeof(TestConfirmPopup), popup.finalType);
		Assert.Same(TinyUI.main_T, popup.transform.parent);
		Assert.Equal("yesButton", popup.yesButton_UIButton.name);
		Assert.Equal("Spend 10 gems?", popup.questionLabel_UILabel.text);
		Assert.Equal(100, popup.TestConfirmPopup_UIPanel.sortingOrder);
		Assert.Equal(UIBase.State.TransIn, popup.state);

		// The transition time plus 0.1 s slack lets the fade-in finish.
		Frames(UIBase.windowTransSpeed + 0.1f);
		Assert.Equal(UIBase.State.Open, popup.state);
		Assert.Equal(1f, popup.TestConfirmPopup_UIPanel.alpha, 3);
		Assert.Equal(0.75f, popup.Dim_UISprite.alpha, 3);
		var screen = UICamera.DescribeScreen();
		Assert.Contains("\"Spend 10 gems?\"", screen);
		Assert.Contains("yesButton sprite:button_yes [button]", screen);

		// Taps the button by object name. After close, the object is inactive, a second tap finds
		// nothing and yes stays 1.
		Assert.True(UICamera.Tap("yesButton"));
		Assert.Equal(1, yes);
		Assert.Equal(UIBase.State.TransOut, popup.state);
		Assert.Single(TinyUI.uiStack);

		Frames(UIBase.windowTransSpeed + 0.1f);
		Assert.Empty(TinyUI.uiStack);
		Assert.False(popup.gameObject.activeSelf);
		Assert.False(UICamera.Tap("yesButton"));
		Assert.Equal(1, yes);
	}

	[Fact]
	public void StackGivesEachLevelItsSortBandFocusAndOverlayOnTop()
	{
		StartUI();
		TinyUI.AddOverlayUI<TestOverlay>();

		TinyUI.Show<TestScreenA>();
		TinyUI.Show<PopupTestC>();
		// Showing PopupTestC again while it is on top leaves the stack at two entries.
		TinyUI.Show<PopupTestC>();
		var a = TinyUI.uiStack[0];
		var c = TinyUI.uiStack[1];
		Assert.Equal(2, TinyUI.uiStack.Count);
		Assert.Equal(100, a.panel.sortingOrder);
		Assert.Equal(200, c.panel.sortingOrder);
		Assert.Equal(300, TinyUI.uiOverlay.panel.sortingOrder);
		// Only the top entry has focus; popping C hands focus back to A.
		Assert.False(a.hasFocus);
		Assert.True(c.hasFocus);
		Assert.True(TinyUI.IsTopUI<PopupTestC>());
		Assert.True(TinyUI.IsShowingPopup());

		TinyUI.Pop();
		Assert.Single(TinyUI.uiStack);
		Assert.True(a.hasFocus);
		Assert.Equal(200, TinyUI.uiOverlay.panel.sortingOrder);
		Assert.False(TinyUI.IsShowingPopup());

		// Show with true replaces the whole stack, so B is alone on the first level at sort 100.
		TinyUI.Show<TestScreenB>(true);
		Assert.Single(TinyUI.uiStack);
		Assert.True(TinyUI.IsTopUI<TestScreenB>());
		Assert.Equal(100, TinyUI.uiStack[0].panel.sortingOrder);
	}

	[Fact]
	public void QueuedUIsShowOneAtATimeAfterTheStackAllowsIt()
	{
		StartUI();
		TinyUI.Show<TestScreenA>();
		TinyUI.Queue<TestScreenB>();
		TinyUI.Queue<PopupTestC>();
		Assert.False(TinyUI.uiStack.Count > 1);
		// A queued UI is built at once but kept inactive until its turn.
		Assert.False(TinyUI.queuedUi[0].ui.gameObject.activeSelf);

		// One frame is enough for the first queued UI to go on top, marked isFromQueue.
		Frames(EngineLoop.DefaultDeltaTime);
		Assert.Equal(2, TinyUI.uiStack.Count);
		Assert.True(TinyUI.IsTopUI<TestScreenB>());
		Assert.True(TinyUI.uiStack[1].isFromQueue);
		Frames(0.1f);
		// While B is open, C waits in the queue even after further frames.
		Assert.Single(TinyUI.queuedUi);
		Assert.Equal(2, TinyUI.uiStack.Count);

		TinyUI.uiStack[1].Close();
		// Once B's fade-out ends, C takes B's place on level two at sort 200 and the queue
		// empties.
		Frames(UIBase.windowTransSpeed + 0.1f);
		Assert.Empty(TinyUI.queuedUi);
		Assert.Equal(2, TinyUI.uiStack.Count);
		Assert.True(TinyUI.IsTopUI<PopupTestC>());
		Assert.Equal(200, TinyUI.uiStack[1].panel.sortingOrder);
	}

	[Fact]
	public void PoolingSpawnsDespawnsAndReusesByName()
	{
		EngineLoop.ResetScene();
		var prefab = Resources.Load<TestScreenA>("UI/TestScreenA");
		// The spawned object is named after the prefab and placed at the given position.
		var first = TinyObjectPooling.Spawn(prefab, new Vector3(1f, 2f, 0f), Quaternion.identity);
		Assert.True(first.gameObject.activeSelf);
		Assert.Equal(prefab.name, first.name);
		Assert.Equal(new Vector3(1f, 2f, 0f), first.transform.position);

		TinyObjectPooling.Despawn(first);
		Assert.False(first.gameObject.activeSelf);
		var again = TinyObjectPooling.Spawn(prefab, new Vector3(5f, 0f, 0f), Quaternion.identity);
		// The despawned instance is reused and moved to the new position.
		Assert.Same(first, again);
		Assert.True(again.gameObject.activeSelf);
		Assert.Equal(new Vector3(5f, 0f, 0f), again.transform.position);

		var second = TinyObjectPooling.Spawn(prefab, Vector3.zero, Quaternion.identity);
		// While the first instance is in use, a second spawn makes a new object.
		Assert.NotSame(first, second);

		TinyObjectPooling.Despawn(second);
		UnityEngine.Object.DestroyImmediate(second.gameObject);
		var fresh = TinyObjectPooling.Spawn(prefab, Vector3.zero, Quaternion.identity);
		// A destroyed pooled object is not handed back; Unity's overloaded != checks that the new
		// spawn is a live object.
		Assert.True(fresh != null);
		Assert.NotSame(second, fresh);
	}

	[Fact]
	public void TinyCRMoveWaitsItsDelayThenMovesAndFinishes()
	{
		EngineLoop.ResetScene();
		var t = new GameObject("mover").transform;
		bool finished = false;
		// The checks below bear out a 0.25 s wait and a 0.5 s move. The object stays at zero at
		// 0.2 s, is partway at 0.5 s, and by 0.8 s sits at x = 10, the callback has run and the
		// object is inactive.
		MonoBehaviorUtility.StartCR(TinyCR.Move(t, Vector3.zero, new Vector3(10f, 0f, 0f), 0.5f, null, true, 0.25f, () => finished = true));

		EngineLoop.Run(0.2f);
		Assert.Equal(Vector3.zero, t.localPosition);
		EngineLoop.Run(0.3f);
		Assert.InRange(t.localPosition.x, 0.5f, 9.5f);
		Assert.False(finished);
		EngineLoop.Run(0.3f);
		Assert.True(finished);
		Assert.Equal(10f, t.localPosition.x, 3);
		Assert.False(t.gameObject.activeSelf);
	}
}
