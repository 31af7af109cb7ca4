/*
 * Formats enum values as strings and picks a random declared value.
 */
using System;
using UnityEngine;

public static class TinyEnumExtensions
{
    // Replaces underscores with spaces
    public static string ToStringNice(this Enum This)
    {
        string Ret = This.ToString().Replace('_', ' ');
        return Ret;
    }

    // Forces the string to lowercase
    public static string ToStringLower(this Enum This)
    {
        string Ret = This.ToString().ToLower();
        return Ret;
    }

    public static string ToStringUpper(this Enum This)
    {
        string Ret = This.ToString().ToUpper();
        return Ret;
    }

    public static T RandomValue<T>(this Enum e)
    {
        // e supplies only its type, not its value. When T is that enum type, the cast yields the
        // declared values and RandomElement picks one of them.
        return (Enum.GetValues(e.GetType()) as T[]).RandomElement();
    }
}
