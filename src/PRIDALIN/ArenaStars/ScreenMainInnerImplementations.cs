/*
 * Two helpers for a main screen's UI. ToggleWidget fades a widget in or out and keeps the
 * BoxCollider2D components under it disabled while it is hidden or still fading in.
 * MainNavigationButton wraps a navigation button: it slides between a showing and a hidden
 * position and eases upward while selected. Tick must be called every frame to apply that easing
 * and to refresh whether the button is clickable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars {
public class ToggleWidget {
	public UIWidget widget;
	public BoxCollider2D[] colliders;
	/// <summary>
	/// Starts at -1, meaning neither shown nor hidden, so the first Toggle call, with either value,
	/// is never skipped as a repeat.
	/// </summary>
	public int status = -1;

	public bool showingNavButtons;
	public Coroutine curCR;
	public ToggleWidget(UIWidget widget) {
		this.widget = widget;
		
		colliders = widget.transform.GetComponentsInChildren<BoxCollider2D>();
		colliders.RunFuncOnAll(c => c.enabled = false);

		this.widget.alpha = 0f;
	}
	public void Toggle(bool show, float time = 0.2f) {
		var newStatus = show ? 1 : 0;

		if(newStatus == status)
			return;
		status = newStatus;

		// Colliders are fetched again on every change, so children added after construction are
		// included.
		colliders = widget.transform.GetComponentsInChildren<BoxCollider2D>();

		// A running fade is stopped before a new one starts. The new fade begins at the current
		// alpha, so reversing mid-fade continues from where the old one stopped.
		if(curCR != null)
			GAME.StopCR(ref curCR);

		if(show && !showingNavButtons) {
			showingNavButtons = true;
			curCR = GAME.RunCR(this.ShowFadeCR(time));
		}
		else if(!show && showingNavButtons) {
			showingNavButtons = false;
			curCR = GAME.RunCR(HideFadeCR(time));
		}
	}
	/// <summary>
	/// Colliders are enabled only after alpha reaches 1, so a widget that is still fading in cannot
	/// be clicked.
	/// </summary>
	IEnumerator ShowFadeCR(float time = 0.2f) {
		yield return TinyCR.Fade((alpha) => widget.alpha = alpha, widget.alpha, 1f, time);
		colliders.RunFuncOnAll(c => c.enabled = true);
		curCR = null;
	}
	IEnumerator HideFadeCR(float time = 0.2f) {
		colliders.RunFuncOnAll(c => c.enabled = false);
		yield return TinyCR.Fade((alpha) => widget.alpha = alpha, widget.alpha, 0f, time);
		curCR = null;
	}
}
public class MainNavigationButton {
	public const float Y_SELECITON_SHIFT = 120f;
	public const float TRANSITION_TIME = 0.1f;

	public eMainSelectionType type;
	public Action<eMainSelectionType> onClick;
	public Transform t;
	public TinyButton button;
	public UILiveEffect effect;

	public Vector2 showingPos;
	public Vector2 hiddenPos;

	public float targetY;
	public float selectionV;

	public bool inTransition;
	public bool selected;
	public bool hidden;

	public MainNavigationButton(TinyButton button, UILiveEffect effect, eMainSelectionType type, Action<eMainSelectionType> onClick) {
		this.t = button.transform;
		button.playSoundDirectFromCode = true;

		this.button = button;
		this.effect = effect;
		this.type = type;
		this.onClick = onClick;

		showingPos = t.localPosition;
		hiddenPos = showingPos.SetY(-500f);

		if(type != eMainSelectionType.None) {
			button.clickCallback = () => {
				// we can't access anything else in training arena but shop is unlockable so they can go into it
				if(!TutorialManager.InScriptedBattle && PlayerManager.InTrainingArena && this.type == eMainSelectionType.Store) {
					Game.PlaySound(eSoundFXType.UIUnitLocked);
					ScreenOverlay.instance.ShowScrollingText(TinyLoc.GetText("ui_shop_unlock_at"), button.transform.position, eLabelColorType.White);
					return;
				}
				
				if(!TutorialManager.InScriptedBattle)
					ScreenMain.instance.CenterTo(this.type);

				if(type == eMainSelectionType.None)
					Game.PlaySound(eSoundFXType.UIUnitLocked);
			};
		}
		else {
			effect.SetEnabledIfNot(false);
		}
	}
	public void Tick(float dt) {
		// A selected button pulls the active selection marker to its own position every frame.
		if(selected)
			ScreenMain.instance.activeScreenSelect_Transform.position = t.position;

		// don't even make it clickable while it is transitioning or being dragged
		button.enabled = true;
		if( (ScreenMain.instance != null && ScreenMain.instance.InnerScreens_UIScrollView.isDragging) || inTransition || ScreenMain.instance.inNavButtonTransition || hidden )
			button.enabled = false;

		// Easing pauses while a slide runs or the button is hidden, so it doesn't fight
		// TinyCR.Move over the position.
		if(inTransition || hidden) {
			return;
		}
		var targetY = t.localPosition.y;
		// selectionV carries the smoothing velocity across frames. Selecting sets the target to
		// 120, and the button then rises gradually toward it.
		targetY = targetY.SmoothTo(this.targetY, ref selectionV, 0.3f);
		t.localPosition = new Vector3(t.localPosition.x, targetY);
	}
	public void Select(bool select) {
		// True only when going from unselected to selected, so selecting an already selected
		// button doesn't replay the highlight and sound.
		bool stateChanging = !selected && select;

		selected = select;
		targetY = selected ? Y_SELECITON_SHIFT : 0f;

		// we       just started selecting
		if(stateChanging) {
			button.TryHighlight(ArenaStars.GameDefinition.buttonClickHighlight);
			button.PlayButtonSound();
		}
	}
	public void Hide() {
		hidden = true;
		// Jumps straight to the hidden position without a transition, and leaves inTransition
		// unchanged.
		t.localPosition = new Vector2(hiddenPos.x, hiddenPos.y);
	}
	void DoneTransition() {
		inTransition = false;
		// Passed as finishAction to TinyCR.Move, so clicks come back only once the slide ends.
		button.boxCollider.enabled = true;
	}
	public IEnumerator HideCR() {
		// HideCR and ShowCR don't yield themselves, so these flags are set as soon as the method
		// is called, even before the caller runs the returned enumerator.
		inTransition = true;
		hidden = true;
		return TinyCR.Move(t, t.localPosition, hiddenPos, TRANSITION_TIME, TinyUI.curves.transOut, finishAction:()=>DoneTransition());
	}
	public IEnumerator ShowCR() {
		inTransition = true;
		hidden = false;
		// Always starts from hiddenPos, not from the current position.
		return TinyCR.Move(t, hiddenPos, showingPos, TRANSITION_TIME, TinyUI.curves.transIn, finishAction:()=>DoneTransition());
	}


}
public class ScreenMainContent {
	public eMainSelectionType startingScreen;
}

}
