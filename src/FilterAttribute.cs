using System;

/// <summary>
/// Marks a definition array for the data tools' filtered view, optionally under a category name
/// ("Music", "SoundFX"); it changes nothing at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class FilterAttribute : Attribute
{
	public readonly string category;

	public FilterAttribute()
	{
		category = string.Empty;
	}

	public FilterAttribute(string category)
	{
		this.category = category;
	}
}
