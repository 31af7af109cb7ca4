// Stand-in for NGUI's UICenterOnChild (the UI library, not the library itself): springs a scroll view so a child sits in the middle of its panel.
using UnityEngine;

public partial class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    GameObject mCenteredObject;
    public GameObject centeredObject { get { return mCenteredObject; } }

    /// <summary>Springs the scroll view above so the target's position comes to the panel's centre.</summary>
    public void CenterOn(Transform target)
    {
        var scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView == null || target == null) return;
        var panel = scrollView.panel;
        var corners = panel.worldCorners;
        var panelCenter = (corners[2] + corners[0]) * 0.5f;
        var panelTrans = scrollView.transform;
        var cp = panelTrans.InverseTransformPoint(target.position);
        var cc = panelTrans.InverseTransformPoint(panelCenter);
        var offset = cp - cc;
        if (!scrollView.canMoveHorizontally) offset.x = 0f;
        if (!scrollView.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        mCenteredObject = target.gameObject;
        SpringPanel.Begin(panel.cachedGameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
        if (onCenter != null) onCenter(mCenteredObject);
    }

    // The centring callback's type.
    /// <summary>Told the child that was centred.</summary>
    public delegate void OnCenterCallback(GameObject centeredObject);
}
