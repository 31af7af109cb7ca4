using UnityEngine;

/// <summary>
/// The label style tables of the UI settings; a TinyUILabelStyle's ids index into them
/// (eLabelColorType, eLabelStrokeType, eLabelSizeType).
/// </summary>
[System.Serializable]
public class TinyUIStyle
{
    public Color[] labelColors = new Color[0];
    public Color[] strokeColors = new Color[0];
    public int[] labelSizes = new int[0];
}
