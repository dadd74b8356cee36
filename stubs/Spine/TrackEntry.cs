// Stand-in for the Spine runtime (spine-csharp): TrackEntry, one animation set or queued on a
// track of an AnimationState, with its own clock and its own Start/End/Complete and Event
// listeners (called before the AnimationState's).
using System;

namespace Spine {
	public class TrackEntry {
		internal Animation animation;
		internal bool loop;
		internal float delay, trackTime, timeScale = 1;
		internal float mixTime, mixDuration;
		// The entry queued to follow this one, and the entry this one is mixing out.
		internal TrackEntry next, mixingFrom;
		// Set once the entry's clock has been advanced, so keys at its start fire only once.
		internal bool advanced;

		public event AnimationState.TrackEntryDelegate Start, End, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		public Animation Animation { get { return animation; } }

		/// <summary>Seconds to wait before the clock starts. For a queued entry it counts from the start
		/// of the entry before it, on that entry's clock.</summary>
		public float Delay { get { return delay; } set { delay = value; } }

		/// <summary>Seconds this entry has played, scaled by TimeScale; it keeps counting past the
		/// end of a non-looping animation.</summary>
		public float TrackTime { get { return trackTime; } set { trackTime = value; } }

		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		/// <summary>Where in the animation the entry is: TrackTime wrapped for a loop, else held at the
		/// end.</summary>
		public float AnimationTime {
			get {
				float duration = animation.Duration;
				if (loop) return duration == 0 ? 0 : trackTime % duration;
				return Math.Min(trackTime, duration);
			}
		}

		/// <summary>The entry queued after this one, or null.</summary>
		public TrackEntry Next { get { return next; } }

		internal void OnStart () { if (Start != null) Start(this); }
		internal void OnEnd () { if (End != null) End(this); }
		internal void OnComplete () { if (Complete != null) Complete(this); }
		internal void OnEvent (Event e) { if (Event != null) Event(this, e); }

		public override string ToString () {
			return animation == null ? "<none>" : animation.Name;
		}
	}
}
