// Stand-in for NGUI's UILabel (the UI library, not the library itself): a widget showing text with a font size and an outline or shadow.
using UnityEngine;

public partial class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = string.Empty;
    [SerializeField] int mFontSize = 16;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] Font mTrueTypeFont;

    public string text { get { return mText; } set { mText = value ?? string.Empty; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }

    // Whether colour codes in the text are read; the text is kept as it is.
    public bool supportEncoding = true;
}
