// Stand-in for NGUI's UIInput (the UI library, not the library itself): editable text shown in a label, with submit and change callbacks.
using System.Collections.Generic;
using UnityEngine;

public partial class UIInput : MonoBehaviour
{
    public static UIInput current;
    public UILabel label;
    public int characterLimit;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue = string.Empty;

    /// <summary>The text; a change shows it in the label and runs onChange.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            var v = value ?? string.Empty;
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (v == mValue) return;
            mValue = v;
            if (label != null) label.text = v;
            Run(onChange);
        }
    }

    public void Submit() { Run(onSubmit); }

    void Run(List<EventDelegate> list)
    {
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = null; }
    }
}
