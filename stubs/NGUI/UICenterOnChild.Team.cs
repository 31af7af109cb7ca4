// Stand-in for NGUI's UICenterOnChild (the UI library, not the library itself): the centring callback's type.
using UnityEngine;

public partial class UICenterOnChild
{
    /// <summary>Told the child that was centred.</summary>
    public delegate void OnCenterCallback(GameObject centeredObject);
}
