/*
 * A UIBase screen whose lifecycle overrides only call the base versions and whose transition
 * coroutines end after one yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenGuild : UIBase
{
	public void Awake()
	{
	}

	// Use this for initialization
	public override void Init()
	{
		base.Init();
	}

	public override void Tick (float dt)
	{
		base.Tick(dt);
	}


	public override void Cleanup()
	{
		base.Cleanup();
	}

	public override void SetContent(object content = null)
	{
		base.SetContent(content);
	}
	/// <summary>
	/// Yielding one null ends the transition on the next frame.
	/// </summary>
	public override IEnumerator TransInCR()
	{
		yield return null;
	}
	public override IEnumerator TransOutCR()
	{
		yield return null;
	}
}
