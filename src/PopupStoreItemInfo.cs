/*
 * Store item info popup that only passes each lifecycle call to UIBase. It fills no content and
 * plays no transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PopupStoreItemInfo : UIBase
{
  public void Awake ()
  {
    
  }

  public override void Init()
  {
    base.Init();
  }

  public override void Tick (float dt)
  {
    base.Tick(dt);
  }

  public override void Cleanup ()
  {
    base.Cleanup();
  }

  public override void SetContent(object content = null)
  {
    base.SetContent(content);
  }

  /// <summary>
  /// Yields one frame and ends, with no fade.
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
