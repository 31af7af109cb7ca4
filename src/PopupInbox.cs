/*
 * A popup shell with no behaviour of its own: Init, Tick, Cleanup and SetContent only forward to
 * UIBase, Awake does nothing, and both transition coroutines end after one yield with no fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIDALIN;

public class PopupInbox : UIBase {
	public PopupInbox (){
	}
	public void Awake(){
	}
	public override void Init(){
		base.Init();
	}
	public override void Tick(float dt) {
		base.Tick(dt);
	}
	public override void Cleanup() {
		base.Cleanup();
	}
	public override void SetContent(object content = null) {
		base.SetContent(content);
	}
	public override IEnumerator TransInCR() {
		yield return null;
	}
	public override IEnumerator TransOutCR() {
		yield return null;
	}
}
