// Stand-in for NGUI's UILabel (the UI library, not the library itself): whether colour codes in the text are read; the text is kept as it is.
public partial class UILabel
{
    public bool supportEncoding = true;
}
