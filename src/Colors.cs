using UnityEngine;

/// <summary>
/// Colours the code shares for states of buttons and icons.
/// </summary>
public static class Colors
{
    public static Color DISABLED_COLOR;
    public static Color activeBlue;
    public static Color notActiveBlue;
    public static Color activeGreen;
    public static Color notActiveGreen;
    public static Color cooldownGray;
    public static Color unitDeathSparklesColor;

    /// <summary>Sets every colour; TinyUI.Init calls it.</summary>
    public static void Init()
    {
        DISABLED_COLOR = new Color(0.35f, 0.35f, 0.35f, 1f);
        activeBlue = new Color32(64, 170, 255, 255);
        notActiveBlue = new Color32(40, 80, 120, 255);
        activeGreen = new Color32(96, 210, 64, 255);
        notActiveGreen = new Color32(50, 100, 40, 255);
        cooldownGray = new Color(0.5f, 0.5f, 0.5f, 0.75f);
        unitDeathSparklesColor = new Color32(255, 240, 170, 255);
    }
}
