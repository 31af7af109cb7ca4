// Stand-in for NGUI's UIWidgetContainer (the UI library, not the library itself): the base of the layout and control components.
using UnityEngine;

public abstract partial class UIWidgetContainer : MonoBehaviour
{
}
