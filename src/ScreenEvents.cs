/*
 * A placeholder screen: each override only calls the UIBase version, and both transition
 * coroutines just yield one frame and end.
 */
using System.Collections;
using UnityEngine;

public class ScreenEvents : UIBase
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
