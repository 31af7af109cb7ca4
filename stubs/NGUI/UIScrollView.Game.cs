// Stand-in for NGUI's UIScrollView (the UI library, not the library itself): its scroll bars, and the game's own link to the TinyCenterOnChild that centres it.
using UnityEngine;

public partial class UIScrollView
{
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    /// <summary>The game's centring component on this view, set while it is enabled.</summary>
    [System.NonSerialized] public MonoBehaviour tinyCenterOnChild;
}
