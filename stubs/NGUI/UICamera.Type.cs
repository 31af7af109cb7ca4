// Stand-in for NGUI's UICamera (the UI library, not the library itself): the host's keyboard (text typed into a named field), and whether a named object takes taps.
using UnityEngine;

public partial class UICamera
{
    /// <summary>Whether an active object of that name takes taps (it has an enabled collider).</summary>
    public static bool IsTappable(string objectName)
    {
        var target = FindTappable(objectName);
        return target != null && IsButton(target);
    }

    /// <summary>
    /// Types the text into the active object of that name, character by character as a keyboard
    /// would: an input field checks each character with its validator and keeps its label in step;
    /// a plain label takes the text. False when there is no such object.
    /// </summary>
    public static bool Type(string objectName, string text)
    {
        return Type(FindTappable(objectName), text);
    }

    public static bool Type(GameObject target, string text)
    {
        if (target == null) return false;
        var input = target.GetComponent<UIInput>();
        if (input != null)
        {
            string typed = string.Empty;
            foreach (char c in text)
            {
                char ch = input.onValidate != null ? input.onValidate(typed, typed.Length, c) : c;
                if (ch != '\0') typed += ch;
            }
            input.value = typed;
            return true;
        }
        var label = target.GetComponent<UILabel>();
        if (label == null) return false;
        label.text = text;
        return true;
    }
}
