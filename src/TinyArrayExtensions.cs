/*
 * Array helpers for copying an inclusive index range and for picking a random element.
 */
using UnityEngine;

public static class TinyArrayExtensions 
{
	public static T[] SubSection<T> (this T[] This, int StartIndex, int EndIndex = -1)
	{
		if (EndIndex < 0)
			EndIndex = This.Length - 1;
		
		// The range is inclusive: StartIndex 1 and EndIndex 3 give length 3. If EndIndex is past
		// the array end, the loop stops early and the remaining slots keep default values.
		T[] NewArray = new T[EndIndex-StartIndex + 1];
		int Index = 0;
		for (int i = StartIndex; i <= EndIndex && i < This.Length; i++)
		{
			var Value = This[i];
			NewArray[Index] = Value;
			Index++;
		}
		
		return NewArray;
	}

	/// <summary>
	/// A random element; default(T) for an empty array.
	/// </summary>
	public static T RandomElement<T> (this T[] This)
	{
		if (This.Length == 0)
			return default(T);
		// The integer Random.Range excludes its max, so the index stays within 0..Length-1.
		return This[Random.Range(0, This.Length)];
	}
}
