/*
 * Converts Color channels to 0-255 integers and to two-digit uppercase hex strings, and builds
 * adjusted colors. Each hex method formats its channel's byte method with X2, and each byte method
 * multiplies its channel by 255 and rounds.
 */
using UnityEngine;

public static class TinyColorExtensions
{
    public const string HexFormat = "X2";

    public static string RGBHex(this Color color)
    {
        // Order is RRGGBB with no prefix: red (1,0,0) gives FF0000.
        return RHex(color) + GHex(color) + BHex(color);
    }

    public static string RGBAHex(this Color color)
    {
        return RHex(color) + GHex(color) + BHex(color) + AHex(color);
    }

    public static int RByte(this Color color)
    {
        // Channels are not clamped, so a value outside 0-1 gives a number outside 0-255: r 2 gives
        // 510, which formats as 1FE.
        return Mathf.RoundToInt(color.r*255);
    }

    public static int GByte(this Color color)
    {
        return Mathf.RoundToInt(color.g*255);
    }

    public static int BByte(this Color color)
    {
        return Mathf.RoundToInt(color.b*255);
    }

    public static int AByte(this Color color)
    {
        return Mathf.RoundToInt(color.a * 255);
    }

    public static string RHex(this Color color)
    {
        return RByte(color).ToString(HexFormat);
    }

    public static string GHex(this Color color)
    {
        return GByte(color).ToString(HexFormat);
    }

    public static string BHex(this Color color)
    {
        return BByte(color).ToString(HexFormat);
    }
    
    public static string AHex(this Color color)
    {
        return AByte(color).ToString(HexFormat);
    }

    public static Color SetAlpha(this Color c, float alpha)
    {
        return new Color(c.r, c.g, c.b, alpha);
    }

    public static Color Mult(this Color c, float mult)
    {
        // Scales only r, g and b; alpha is kept as is.
        return new Color(c.r * mult, c.g * mult, c.b * mult, c.a);
    }
}
