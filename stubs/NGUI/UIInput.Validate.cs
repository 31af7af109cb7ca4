// Stand-in for NGUI's UIInput (the UI library, not the library itself): the check each typed character passes.
public partial class UIInput
{
    /// <summary>Hands back the character to take, or '\0' to drop it.</summary>
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public OnValidate onValidate;
}
