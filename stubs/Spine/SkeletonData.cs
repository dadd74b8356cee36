// Stand-in for the Spine runtime (spine-csharp): SkeletonData, the shared definition of one
// skeleton: its skins, events and animations. It is read from the skeleton's JSON export
// (SkeletonJson). A placeholder skeleton without an export (missing art) holds no list: every
// animation or skin asked for by name exists, an animation lasting DefaultDuration with no events.
using System;
using System.Collections.Generic;

namespace Spine {
	public class SkeletonData {
		/// <summary>Length of an animation of a placeholder skeleton, in seconds.</summary>
		public const float DefaultDuration = 1f;

		internal string name;
		internal readonly ExposedList<Skin> skins = new ExposedList<Skin>();
		internal readonly List<EventData> events = new List<EventData>();
		internal readonly List<Animation> animations = new List<Animation>();
		// False for a placeholder: names not yet known are made up on demand.
		internal bool listed;

		/// <param name="listed">False for a placeholder skeleton, whose animations and skins are made
		/// when first found.</param>
		internal SkeletonData (string name, bool listed) {
			this.name = name;
			this.listed = listed;
		}

		/// <summary>The skins; of a placeholder skeleton, those found so far.</summary>
		public ExposedList<Skin> Skins { get { return skins; } }

		/// <returns>May be null.</returns>
		public Animation FindAnimation (string animationName) {
			if (animationName == null) throw new ArgumentNullException("animationName", "animationName cannot be null.");
			foreach (Animation animation in animations)
				if (animation.name == animationName) return animation;
			if (listed) return null;
			Animation made = new Animation(animationName, DefaultDuration);
			animations.Add(made);
			return made;
		}

		/// <returns>May be null.</returns>
		public Skin FindSkin (string skinName) {
			if (skinName == null) throw new ArgumentNullException("skinName", "skinName cannot be null.");
			foreach (Skin skin in skins)
				if (skin.name == skinName) return skin;
			if (listed) return null;
			Skin made = new Skin(skinName);
			skins.Add(made);
			return made;
		}

		internal EventData FindEvent (string eventDataName) {
			if (eventDataName == null) throw new ArgumentNullException("eventDataName", "eventDataName cannot be null.");
			foreach (EventData eventData in events)
				if (eventData.Name == eventDataName) return eventData;
			return null;
		}

		public override string ToString () {
			return name ?? base.ToString();
		}
	}
}
