using UnityEngine;
using UnityEngine.AI;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.Text;

/// <summary>
/// Extensions for various miscellaneous classes.
/// 
/// NAV MESH
/// SERIALIZATION
/// SERIALIZATION STREAMS
/// STRINGS
/// </summary>
public static class TinyMiscExtensions
{
	#region NAV MESH
	/// <summary>
	/// Gets whether the navMeshAgent has reached its destination.
	/// </summary>
	/// <param name="agent">NavMeshAgent</param>
	public static bool ReachedPath(this NavMeshAgent agent)
	{
		// A pending path may report a stale remaining distance, so it is never counted as arrived.
		if (!agent.pathPending)
			if (agent.remainingDistance <= agent.stoppingDistance)
				if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
					return true;
		return false;
	}
	#endregion
	
	#region SERIALIZATION

	/// <summary>
	/// Returns a copy of the given Object.
	/// </summary>
	/// <param name="Object"></param>
	/// <returns></returns>
	public static T DeepCopy<T>(this T Object) where T : new()
	{
		using (MemoryStream memoryStream = new MemoryStream ())
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter ();
			binaryFormatter.Serialize (memoryStream, Object);
			// The stream has to be rewound before reading, or Deserialize starts at the end of
			// what was just written.
			memoryStream.Seek (0, SeekOrigin.Begin);
			return (T)binaryFormatter.Deserialize (memoryStream);
		}
	}

	/// <summary>
	/// Returns a string a representation of the given object.
	/// </summary>
	/// <param name="Target"></param>
	/// <param name="PrettyPrint"></param>
	/// <returns></returns>
	public static string ToJson(this object Target, bool PrettyPrint = false)
	{
		string json = JsonUtility.ToJson(Target, PrettyPrint);
		return json;
	}

	/// <summary>
	/// Returns an object of the Json type serialized as the given string.
	/// </summary>
	/// <param name="Json"></param>
	/// <returns></returns>
	public static T FromJson<T>(this string Json)
	{
		T obj = JsonUtility.FromJson<T>(Json);
		return obj;
	}

	#region Textual
	/// <summary>
	/// Returns a copy of the object received as a Json serialized string.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="Target"></param>
	/// <returns></returns>
	public static T DeepCopyJson<T>(this T Target) where T : new() {

		// JsonUtility writes only fields Unity can serialize, so any other data is missing from
		// the copy.
		string targetValue = UnityEngine.JsonUtility.ToJson(Target);
		T objectCopy = UnityEngine.JsonUtility.FromJson<T>(targetValue);
		return objectCopy;
	}

	/// <summary>
	/// Returns a copy of the object received as a Json serialized string.
	/// </summary>
	/// <param name="Target"></param>
	/// <param name="TargetType"></param>
	/// <returns></returns>
	public static object DeepCopyJson(this object Target, Type TargetType) {

		string targetValue = UnityEngine.JsonUtility.ToJson(Target);
		// TargetType must match the data that was written, or fields that don't match are left at
		// their defaults.
		object objectCopy = UnityEngine.JsonUtility.FromJson(targetValue, TargetType);
		return objectCopy;
	}

	/// <summary>
	/// Returns a copy of the given object made by binary serialization.
	/// </summary>
	/// <param name="Target"></param>
	/// <returns></returns>
	public static object DeepCopy(this object Target) 
	{
		using (MemoryStream memoryStream = new MemoryStream ())
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter ();
			// BinaryFormatter needs every type in the object graph to be marked serializable, or
			// the Serialize call throws.
			binaryFormatter.Serialize (memoryStream, Target);
			memoryStream.Seek (0, SeekOrigin.Begin);
			return binaryFormatter.Deserialize (memoryStream);
		}
	}

	#endregion

	/// <summary>
	/// Returns the parameter's data serialized as a byte array.
	/// </summary>
	/// <param name="Target"></param>
	/// <returns></returns>
	public static byte[] ToByteArray(object Target)
	{
		BinaryFormatter converter = new BinaryFormatter ();
		
		using (MemoryStream memoryStream = new MemoryStream())
		{
			converter.Serialize (memoryStream, Target);
			memoryStream.Seek (0, SeekOrigin.Begin);
			// ToArray copies the whole buffer no matter the position, so the Seek before it has no
			// effect on the result.
			return memoryStream.ToArray ();
		}
	}
		
	/// <summary>
	/// Readable string = byte array.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="bytes">Bytes.</param>
	public static string GetString (this byte[] bytes)
	{
		return System.Convert.ToBase64String (bytes);
	}
	
	/// <summary>
	/// Bytes = readable string.
	/// </summary>
	/// <returns>The bytes.</returns>
	/// <param name="str">String.</param>
	public static byte[] GetBytes (this string str)
	{
		// Input must be valid Base64, such as text from GetString, or FromBase64String throws.
		return System.Convert.FromBase64String (str);
	}

	#endregion

	#region SERIALIZATION STREAMS

	/// <summary>
	/// Resets the length of the stream to zero.
	/// </summary>
	/// <param name="memory"></param>
	public static void Reset(this MemoryStream memory)
	{
		// The capacity and the buffer stay as they are, so the stream can be reused without a new
		// allocation.
		memory.SetLength(0);
	}

	#endregion

	#region STRINGS
	
	/// <summary>
	/// Resets Length to 0.
	/// </summary>
	/// <param name="builder"></param>
	public static StringBuilder Clear(this StringBuilder builder)
	{
		// Returns the same builder so calls can be chained.
		builder.Length = 0;
		return builder;
	}
	#endregion
}
