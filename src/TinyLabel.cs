using UnityEngine;
using PRIDALIN.ArenaStars;

/// <summary>
/// Styles the UILabel beside it from the UI style tables: colour, stroke and size are ids into
/// TinyUI.Style. A language switch applies the style again.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class TinyLabel : MonoBehaviour
{
    [SerializeField]
    public TinyUILabelStyle style;

    [System.NonSerialized]
    public UILabel label;

    void Awake()
    {
        label = GetComponent<UILabel>();
    }

    public void SetColor(eLabelColorType color)
    {
        style.colorId = (int)color;
        ApplyStyle();
    }

    public void SetColorAndStroke(eLabelColorType color, eLabelStrokeType stroke)
    {
        style.colorId = (int)color;
        style.strokeId = (int)stroke;
        ApplyStyle();
    }

    public void LocalizationChanged()
    {
        ApplyStyle();
    }

    /// <summary>
    /// Id 0 means "as the prefab has it", so only ids above 0 that the tables hold change the label.
    /// </summary>
    public void ApplyStyle()
    {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }
        var tables = TinyUI.Style;
        if (label == null || tables == null)
        {
            return;
        }
        if (style.colorId > 0 && tables.labelColors != null && style.colorId < tables.labelColors.Length)
        {
            label.color = tables.labelColors[style.colorId];
        }
        if (tables.strokeColors != null && style.strokeId < tables.strokeColors.Length)
        {
            label.effectStyle = style.strokeId > 0 ? UILabel.Effect.Outline : UILabel.Effect.None;
            label.effectColor = tables.strokeColors[style.strokeId];
        }
        if (style.sizeId > 0 && tables.labelSizes != null && style.sizeId < tables.labelSizes.Length)
        {
            label.fontSize = tables.labelSizes[style.sizeId];
        }
    }
}
