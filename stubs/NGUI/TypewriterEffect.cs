// Stand-in for NGUI's TypewriterEffect (the UI library, not the library itself): reveals a label's text a few characters a second.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public partial class TypewriterEffect : MonoBehaviour
{
    public static TypewriterEffect current;
    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public List<EventDelegate> onTextUpdated = new List<EventDelegate>();

    UILabel mLabel;
    string mFullText = string.Empty;
    int mCurrentOffset;
    float mNextChar;
    bool mActive;

    public bool isActive { get { return mActive; } }

    void OnEnable() { ResetToBeginning(); }

    /// <summary>Takes the label's text as the text to type and starts over.</summary>
    public void ResetToBeginning()
    {
        mLabel = GetComponent<UILabel>();
        mFullText = mLabel.text;
        mCurrentOffset = 0;
        mNextChar = 0f;
        mActive = true;
        mLabel.text = string.Empty;
    }

    /// <summary>Shows the whole text now and reports it finished.</summary>
    public void Finish()
    {
        if (!mActive) return;
        mCurrentOffset = mFullText.Length;
        mLabel.text = mFullText;
        Done();
    }

    void Update()
    {
        if (!mActive) return;
        mNextChar += Time.deltaTime * Mathf.Max(1, charsPerSecond);
        int add = Mathf.FloorToInt(mNextChar);
        if (add <= 0) return;
        mNextChar -= add;
        mCurrentOffset = Mathf.Min(mFullText.Length, mCurrentOffset + add);
        mLabel.text = mFullText.Substring(0, mCurrentOffset);
        current = this;
        try { EventDelegate.Execute(onTextUpdated); }
        finally { current = null; }
        if (mCurrentOffset >= mFullText.Length) Done();
    }

    void Done()
    {
        mActive = false;
        current = this;
        try { EventDelegate.Execute(onFinished); }
        finally { current = null; }
    }
}
