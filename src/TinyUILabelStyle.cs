/*
 * Serializable set of integer ids for a label's font, color, size and stroke.
 */
using UnityEngine;

[System.Serializable]
public struct TinyUILabelStyle
{
    public int fontId;
    public int colorId;
    public int sizeId;
    public int strokeId;
}
