// Stand-in for the Spine runtime (spine-csharp): Skeleton, one posed instance of a SkeletonData.
// Its pose is the animation and the time it was last posed at (none: the setup pose) and its skin.
using System;

namespace Spine {
	public class Skeleton {
		internal readonly SkeletonData data;
		internal Skin skin;
		public Skin Skin { get { return skin; } }
		// The pose: an animation at a time, or the setup pose when poseAnimation is null.
		internal Animation poseAnimation;
		internal float poseTime;

		public Skeleton (SkeletonData data) {
			if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
			this.data = data;
		}

		public SkeletonData Data { get { return data; } }

		/// <summary>Sets a skin by name.</summary>
		/// <exception cref="ArgumentException">The skeleton data has no skin of that name.</exception>
		public void SetSkin (string skinName) {
			Skin foundSkin = data.FindSkin(skinName);
			if (foundSkin == null) throw new ArgumentException("Skin not found: " + skinName, "skinName");
			SetSkin(foundSkin);
		}

		/// <summary>Sets the skin; null leaves the skeleton without one.</summary>
		public void SetSkin (Skin newSkin) {
			skin = newSkin;
		}

		/// <summary>Returns the skeleton to its setup pose.</summary>
		public void SetToSetupPose () {
			poseAnimation = null;
			poseTime = 0;
		}

		/// <summary>Poses the skeleton as the animation is at the given time: wrapped when it loops,
		/// else held at its end.</summary>
		public void PoseWithAnimation (Animation animation, float time = 0, bool loop = false) {
			if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
			float duration = animation.Duration;
			time = Math.Max(time, 0);
			poseAnimation = animation;
			poseTime = loop ? (duration == 0 ? 0 : time % duration) : Math.Min(time, duration);
		}

		/// <exception cref="ArgumentException">The skeleton data has no animation of that name.</exception>
		public void PoseWithAnimation (string animationName, float time = 0, bool loop = false) {
			Animation animation = data.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			PoseWithAnimation(animation, time, loop);
		}

		public override string ToString () {
			return data.ToString();
		}
	}
}
