// Stand-in for spine-unity: SkeletonDataAsset, the asset that holds a skeleton's JSON export and
// its default mix time, and makes the shared SkeletonData and AnimationStateData from them once.
// An asset without an export (missing art) gives a placeholder skeleton whose animations all last
// SkeletonData.DefaultDuration.
using System;
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		public TextAsset skeletonJSON;
		public float defaultMix;

		[NonSerialized] SkeletonData skeletonData;
		[NonSerialized] AnimationStateData stateData;

		/// <summary>The skeleton data read from the export, or null (logged unless quiet) when it
		/// cannot be read.</summary>
		public SkeletonData GetSkeletonData (bool quiet) {
			if (skeletonData != null) return skeletonData;
			SkeletonData loaded;
			if (skeletonJSON == null) {
				loaded = new SkeletonData(name, false);
			} else {
				try {
					loaded = new SkeletonJson().ReadSkeletonData(skeletonJSON.text, name);
				} catch (Exception e) {
					if (!quiet) Debug.LogError("Error reading skeleton JSON file for SkeletonData asset: " + name + "\n" + e.Message);
					return null;
				}
			}
			stateData = new AnimationStateData(loaded);
			stateData.DefaultMix = defaultMix;
			skeletonData = loaded;
			return skeletonData;
		}

		public AnimationStateData GetAnimationStateData () {
			if (stateData != null) return stateData;
			GetSkeletonData(false);
			return stateData;
		}
	}
}
