using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Extensions for System.Type.
/// </summary>
public static class TinyTypeExtensions
{
	static readonly Dictionary<Type, string> keywords = new Dictionary<Type, string>
	{
		{ typeof(int), "int" }, { typeof(uint), "uint" }, { typeof(long), "long" }, { typeof(ulong), "ulong" },
		{ typeof(short), "short" }, { typeof(ushort), "ushort" }, { typeof(byte), "byte" }, { typeof(sbyte), "sbyte" },
		{ typeof(float), "float" }, { typeof(double), "double" }, { typeof(decimal), "decimal" },
		{ typeof(bool), "bool" }, { typeof(char), "char" }, { typeof(string), "string" }, { typeof(object), "object" },
	};

	/// <summary>
	/// The type's name as it is written in C# source: keywords for the built-in types, element
	/// types with [] for arrays, generic arguments in angle brackets, and the declaring type before
	/// a nested type's name.
	/// </summary>
	public static string NiceName(this Type This)
	{
		string name;
		if (keywords.TryGetValue(This, out name))
			return name;
		if (This.IsArray)
			return This.GetElementType().NiceName() + "[" + new string(',', This.GetArrayRank() - 1) + "]";

		string prefix = This.IsNested && !This.IsGenericParameter ? This.DeclaringType.NiceName() + "." : string.Empty;
		name = This.Name;
		if (!This.IsGenericType)
			return prefix + name;

		int tick = name.IndexOf('`');
		if (tick >= 0)
			name = name.Substring(0, tick);
		return prefix + name + "<" + string.Join(", ", This.GetGenericArguments().Select(a => a.NiceName())) + ">";
	}

	/// <summary>
	/// The T of a List&lt;T&gt;, or of the List&lt;T&gt; the type derives from; null for other types.
	/// </summary>
	public static Type GetListElementType(this Type This)
	{
		for (Type t = This; t != null; t = t.BaseType)
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return t.GetGenericArguments()[0];
		return null;
	}

	/// <summary>
	/// Whether the type is, or derives from, a construction of the open generic type, as
	/// List&lt;int&gt; is of List&lt;&gt;.
	/// </summary>
	public static bool IsSubclassOfRawGeneric(this Type This, Type Generic)
	{
		for (Type t = This; t != null && t != typeof(object); t = t.BaseType)
		{
			Type current = t.IsGenericType ? t.GetGenericTypeDefinition() : t;
			if (current == Generic)
				return true;
		}
		return false;
	}
}
