using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the game's resources by path, and the asset bundles' contents by bundle and name. The
/// bundles' assets sit under a folder of the bundle's name ("fx/ChestSparkles").
/// </summary>
public static class TinyRes
{
	/// <summary>How far the bundle loading has come, for the loading screen.</summary>
	public class BundleLoadingState
	{
		public bool loading;
		public string loadingText;
		public float progress;
	}

	public static BundleLoadingState bundleLoadingState = new BundleLoadingState();

	static bool _initialized;

	public static void Initialize()
	{
		_initialized = true;
		bundleLoadingState = new BundleLoadingState();
	}

	public static T LoadRes<T>(string path) where T : UnityEngine.Object
	{
		return Resources.Load<T>(path);
	}

	/// <summary>
	/// Every asset of type T under the path (for example all the JSON files of a folder).
	/// </summary>
	public static T[] LoadResAll<T>(string path) where T : UnityEngine.Object
	{
		return Resources.LoadAll<T>(path);
	}

	public static string BundlePath(eAssetBundleType bundleType, string name)
	{
		return bundleType + "/" + name;
	}

	public static T LoadResFromBundle<T>(eAssetBundleType bundleType, string name) where T : UnityEngine.Object
	{
		return LoadRes<T>(BundlePath(bundleType, name));
	}

	/// <summary>Hands the asset (or null) to the callback once it has loaded.</summary>
	public static Coroutine LoadResFromBundleAsync<T>(eAssetBundleType bundleType, string name, Action<T> onLoaded) where T : UnityEngine.Object
	{
		return MonoBehaviorUtility.StartCR(LoadResFromBundleAsyncCR(bundleType, name, onLoaded));
	}

	static IEnumerator LoadResFromBundleAsyncCR<T>(eAssetBundleType bundleType, string name, Action<T> onLoaded) where T : UnityEngine.Object
	{
		yield return null;
		onLoaded.SafeInvoke(LoadResFromBundle<T>(bundleType, name));
	}

	/// <summary>
	/// Goes through every bundle type in order, reporting each one loaded to the callback and the
	/// progress to bundleLoadingState.
	/// </summary>
	public static IEnumerator LoadInBundlesCR(Action<eAssetBundleType> onBundleLoaded)
	{
		if (!_initialized)
		{
			Initialize();
		}
		int count = (int)eAssetBundleType.count;
		bundleLoadingState.loading = true;
		for (int i = 0; i < count; i++)
		{
			var bundleType = (eAssetBundleType)i;
			bundleLoadingState.loadingText = "Loading " + bundleType;
			bundleLoadingState.progress = (float)i / count;
			yield return null;
			onBundleLoaded.SafeInvoke(bundleType);
		}
		bundleLoadingState.progress = 1f;
		bundleLoadingState.loading = false;
	}

	/// <summary>Destroys the object (a component alone, or a whole GameObject).</summary>
	public static void DestroyIt(UnityEngine.Object obj)
	{
		if (obj != null)
		{
			UnityEngine.Object.Destroy(obj);
		}
	}
}
