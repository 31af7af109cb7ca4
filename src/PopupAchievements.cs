/*
 * Declares an achievements popup whose overrides only call the UIBase versions, with transitions
 * that just yield one frame and an empty Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region ACTUAL
public class PopupAchievements : UIBase 
{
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

    public void Awake()
    {
    }
}
#endregion ACTUAL
