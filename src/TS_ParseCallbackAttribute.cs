using System;

/// <summary>
/// Marks a type whose public OnAfterParse method the generated reader calls after each item is
/// parsed.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class TS_ParseCallbackAttribute : Attribute
{
}
