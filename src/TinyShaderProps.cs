/*
 * Caches integer IDs for shader property names once, when the class is first used, so material
 * calls can pass an ID instead of a string. Each ID matches only the exact name given, so the
 * shader must declare these names as written, including highlightColor and highlightMult without a
 * leading underscore.
 */
using UnityEngine;

public static class TinyShaderProps
{
    public static int mainTextureID = Shader.PropertyToID("_MainTex");
    public static int paletteTextureID = Shader.PropertyToID("_PaletteTex");
    public static int paletteRowUVID = Shader.PropertyToID("_PaletteRowUV");
    /// <summary>
    /// The _ST suffix is Unity's name for a texture's tiling and offset vector, here the palette
    /// texture's.
    /// </summary>
    public static int paletteTextureST = Shader.PropertyToID("_PaletteTex_ST");
    public static int colorOffset = Shader.PropertyToID("_ColorOffset");
    public static int targettingColor = Shader.PropertyToID("highlightColor");
    public static int targettingHighlightAmount = Shader.PropertyToID("highlightMult");
    public static int animPaletteTextureID = Shader.PropertyToID("_AnimPaletteTex");
    public static int animPaletteToggle = Shader.PropertyToID("_UseAnimPalette");
    public static int animPaletteAmount = Shader.PropertyToID("_AnimPaletteAmount");
    public static int animPaletteRowUV = Shader.PropertyToID("_AnimRowUV");
}
