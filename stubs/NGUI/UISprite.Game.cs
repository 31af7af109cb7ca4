// Stand-in for NGUI's UISprite (the UI library, not the library itself): the colours of a gradient fill; nothing is drawn.
using UnityEngine;

public partial class UISprite
{
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
}
