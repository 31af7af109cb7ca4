// Stand-in for NGUI's UIAtlas (the UI library, not the library itself): a texture and the named sprites cut from it.
using System.Collections.Generic;
using UnityEngine;

public partial class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] Texture mTexture;

    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value; } }
    public Texture texture { get { return mTexture; } set { mTexture = value; } }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (var s in mSprites) if (s.name == name) return s;
        return null;
    }
}
