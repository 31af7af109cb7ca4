using System.Reflection;

/// <summary>
/// The binding flag sets the reflection helpers use.
/// </summary>
public static class TinyBindingFlags
{
	public const BindingFlags InstancePublic = BindingFlags.Instance | BindingFlags.Public;
}
