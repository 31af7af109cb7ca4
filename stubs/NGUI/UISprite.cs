// Stand-in for NGUI's UISprite (the UI library, not the library itself): a widget showing a named sprite of an atlas.
using UnityEngine;

public partial class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = string.Empty;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? string.Empty; } }

    /// <summary>The sprite's data in the atlas, or null when the atlas doesn't hold it.</summary>
    public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

    /// <summary>Takes the sprite's own size from the atlas, when the atlas holds it.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        var sd = GetAtlasSprite();
        if (sd != null && mType == Type.Simple) SetDimensions(sd.width, sd.height);
    }

    // The colours of a gradient fill; nothing is drawn.
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
}
