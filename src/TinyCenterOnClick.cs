/*
 * Centers the clicked object: through the nearest parent TinyCenterOnChild when one exists and is
 * enabled. Otherwise it springs the nearest clipped parent UIPanel so this object reaches the
 * panel's local origin.
 */
using UnityEngine;

public class TinyCenterOnClick : MonoBehaviour
{
	void OnClick()
    {
		TinyCenterOnChild centerOnChild = NGUITools.FindInParents<TinyCenterOnChild>(gameObject);
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		
		if (centerOnChild != null)
        {
			if(centerOnChild.enabled)
			{
				centerOnChild.CenterOn(transform);
			}
        }else if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
		{
			UIScrollView pScroll = panel.GetComponent<UIScrollView>();
			
			// The negated local position of this object is the panel position that puts it at the
			// origin. Axes the scroll view cannot move keep their current value.
			Vector3 panelPos = - panel.cachedTransform.InverseTransformPoint(transform.position);

			// Constrain the point to valid bounds.
			if (!pScroll.canMoveHorizontally) panelPos.x = panel.cachedTransform.localPosition.x;
			if (!pScroll.canMoveVertically) panelPos.y = panel.cachedTransform.localPosition.y;
			
			SpringPanel.Begin(panel.cachedGameObject, panelPos, 6f);
		}
	}
}
