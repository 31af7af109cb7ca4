// Stand-in for NGUI's UITweener (the UI library, not the library itself): listeners of the tween's end added and removed one by one.
public partial class UITweener
{
    public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }
    public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }
}
