using System;

/// <summary>
/// Marks a field that the data tools leave out of their views (TinyDefinition.verified); it changes
/// nothing at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class HideAttribute : Attribute
{
	public HideAttribute()
	{
	}
}
