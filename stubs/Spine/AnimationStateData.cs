// Stand-in for the Spine runtime (spine-csharp): AnimationStateData, the mix (crossfade) times
// between pairs of animations of one skeleton. A mix keeps the animation being left alive (not yet
// ended) for that many seconds after the next one starts.
using System;
using System.Collections.Generic;

namespace Spine {
	public class AnimationStateData {
		internal readonly SkeletonData skeletonData;
		readonly Dictionary<KeyValuePair<string, string>, float> mixes = new Dictionary<KeyValuePair<string, string>, float>();

		/// <summary>Mix time used for pairs without their own, in seconds.</summary>
		public float defaultMix;

		public AnimationStateData (SkeletonData skeletonData) {
			if (skeletonData == null) throw new ArgumentNullException("skeletonData", "skeletonData cannot be null.");
			this.skeletonData = skeletonData;
		}

		public float DefaultMix { get { return defaultMix; } set { defaultMix = value; } }

		/// <exception cref="ArgumentException">Either animation is not in the skeleton data.</exception>
		public void SetMix (string fromName, string toName, float duration) {
			Animation from = skeletonData.FindAnimation(fromName);
			if (from == null) throw new ArgumentException("Animation not found: " + fromName, "fromName");
			Animation to = skeletonData.FindAnimation(toName);
			if (to == null) throw new ArgumentException("Animation not found: " + toName, "toName");
			mixes[new KeyValuePair<string, string>(from.Name, to.Name)] = duration;
		}

		/// <summary>The mix time from one animation to the next; DefaultMix when none was set.</summary>
		public float GetMix (Animation from, Animation to) {
			if (from == null) throw new ArgumentNullException("from", "from cannot be null.");
			if (to == null) throw new ArgumentNullException("to", "to cannot be null.");
			float duration;
			if (mixes.TryGetValue(new KeyValuePair<string, string>(from.Name, to.Name), out duration)) return duration;
			return defaultMix;
		}
	}
}
