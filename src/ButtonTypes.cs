/// <summary>
/// NotDefined comes first, so it is the enum's default value, zero.
/// </summary>
public enum ButtonTypes { NotDefined, Previous, Next };
