// Stand-in for NGUI's UICenterOnClick (the UI library, not the library itself): a click on the object centres the scroll view on it.
using UnityEngine;

public partial class UICenterOnClick : MonoBehaviour
{
    void OnClick()
    {
        var center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        if (center != null && center.enabled) center.CenterOn(transform);
    }
}
