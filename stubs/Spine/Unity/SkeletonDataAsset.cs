// Stand-in for spine-unity (not the library itself): the asset holding a skeleton's exported JSON.
using System;
using UnityEngine;

namespace Spine.Unity {
	/// <summary>
	/// GetSkeletonData reads skeletonJSON once (see SkeletonJson); an asset with no JSON or empty
	/// JSON is a blank placeholder and gives blank data (see SkeletonData). Resources.Load of a
	/// SkeletonDataAsset at a path builds one whose JSON is the TextAsset at that path, if any.
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject {
		public TextAsset skeletonJSON;
		SkeletonData skeletonData;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterBuilder () {
			// Asked before the engine's generic builder, which would answer with a blank asset.
			Resources.resolvers.Insert(0, (path, type) => {
				if (type != typeof(SkeletonDataAsset)) return null;
				SkeletonDataAsset asset = CreateInstance<SkeletonDataAsset>();
				asset.name = path;
				asset.skeletonJSON = Resources.Load<TextAsset>(path);
				return asset;
			});
		}

		public void Clear () { skeletonData = null; }

		public SkeletonData GetSkeletonData (bool quiet) {
			if (skeletonData != null) return skeletonData;
			if (skeletonJSON == null || skeletonJSON.text.Trim().Length == 0) {
				skeletonData = new SkeletonData(true);
			} else {
				try {
					skeletonData = new SkeletonJson().ReadSkeletonData(skeletonJSON.text);
				} catch (Exception e) {
					if (!quiet) Debug.LogError("Error reading skeleton JSON file for SkeletonData asset: " + name + "\n" + e.Message);
					return null;
				}
			}
			skeletonData.name = name;
			return skeletonData;
		}
	}
}
