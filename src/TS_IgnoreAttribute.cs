using System;

/// <summary>
/// Leaves a public field out of the code TS_Generator writes.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class TS_IgnoreAttribute : Attribute
{
}
