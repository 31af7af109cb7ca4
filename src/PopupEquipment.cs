/*
 * A UIBase popup whose lifecycle overrides only defer to the base class, with an empty Awake and
 * transition coroutines that yield null once and end.
 */
using System.Collections;
using UnityEngine;

public class PopupEquipment : UIBase
{
	public void Awake()
	{
	}

	public override void Init()
	{
		base.Init();
	}

	public override void Tick(float dt)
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

	public override IEnumerator TransInCR()
	{
        yield return null;
	}

	public override IEnumerator TransOutCR()
	{
        yield return null;
	}
}
