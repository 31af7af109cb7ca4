// Stand-in for NGUI's UITexture (the UI library, not the library itself): a widget showing a whole texture.
using UnityEngine;

public partial class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public Material material { get { return mMat; } set { mMat = value; } }
}
