using System;

/// <summary>
/// Marks a data asset whose fields tools read by reflection.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ReflectiveAttribute : Attribute
{
}
