// Stand-in for NGUI's UIDragScrollView (the UI library, not the library itself): hands touches on its object to a scroll view.
using UnityEngine;

public partial class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void Start() { if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject); }

    void OnPress(bool pressed)
    {
        if (scrollView != null && enabled) scrollView.Press(pressed);
    }
}
