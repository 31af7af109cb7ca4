// Stand-in for NGUI's TweenLetters (the UI library, not the library itself): a tween over a label's letters; the label shows them as they come in.
using UnityEngine;

public partial class TweenLetters : UITweener
{
    /// <summary>How many letters of the label are in so far.</summary>
    public int lettersShown;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        var label = GetComponent<UILabel>();
        lettersShown = label != null ? Mathf.RoundToInt(label.text.Length * Mathf.Clamp01(factor)) : 0;
    }
}
