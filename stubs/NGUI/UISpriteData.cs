// Stand-in for NGUI's UISpriteData (the UI library, not the library itself): one sprite's rectangle in an atlas.
public partial class UISpriteData
{
    public string name = "Sprite";
    public int x;
    public int y;
    public int width;
    public int height;
}
