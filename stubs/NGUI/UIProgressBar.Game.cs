// Stand-in for NGUI's UIProgressBar (the UI library, not the library itself): setting the value with or without notifying, and the end of a drag on it.
public partial class UIProgressBar
{
    public System.Action onDragFinished;

    /// <summary>Sets the value; onChange runs only when notify is set.</summary>
    public void Set(float newValue, bool notify)
    {
        if (notify)
        {
            value = newValue;
            return;
        }
        var listeners = onChange;
        onChange = new System.Collections.Generic.List<EventDelegate>();
        try { value = newValue; }
        finally { onChange = listeners; }
    }
}
