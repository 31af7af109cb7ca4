// Stand-in for NGUI's UIWidget (the UI library, not the library itself): marking a widget changed.
public partial class UIWidget
{
    /// <summary>
    /// Marks the widget for a rebuild after its anchors or size were changed by hand. Nothing is
    /// drawn, so the rebuild is laying out its anchors again at once.
    /// </summary>
    public void SetDirty()
    {
        UpdateAnchors();
    }
}
