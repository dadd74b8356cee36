// Stand-in for the Spine runtime (spine-csharp): AnimationState, which plays animations on tracks
// over time. Update(delta) moves every track's clock (the Spine components call it each frame with
// the engine's Time.deltaTime); on the way it raises the keyed events, Complete at the end of each
// play (every loop of a looping animation, once for a non-looping one), and starts queued entries
// when their delay has passed. Start and End are raised as entries are set, replaced (the replaced
// entry ends once the mix time has passed) and cleared. Listeners run after the state is changed,
// first the entry's, then the state's, and may set or clear animations themselves.
using System;
using System.Collections.Generic;

namespace Spine {
	public class AnimationState {
		public delegate void TrackEntryDelegate (TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate (TrackEntry trackEntry, Event e);

		enum EventType { Start, End, Complete, Event }

		struct QueuedEvent {
			public EventType type;
			public TrackEntry entry;
			public Event e;
		}

		readonly AnimationStateData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		readonly List<QueuedEvent> queue = new List<QueuedEvent>();
		bool draining;

		public event TrackEntryDelegate Start, End, Complete;
		public event TrackEntryEventDelegate Event;

		public AnimationState (AnimationStateData data) {
			if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
			this.data = data;
		}

		public AnimationStateData Data { get { return data; } }

		/// <summary>Removes every Complete listener of the state.</summary>
		public void ResetComplete () {
			Complete = null;
		}

		/// <summary>The entry playing on the track, or null.</summary>
		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <exception cref="ArgumentException">The skeleton data has no animation of that name.</exception>
		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			Animation animation = data.skeletonData.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			return SetAnimation(trackIndex, animation, loop);
		}

		/// <summary>Plays the animation on the track now, replacing the current entry (which ends once
		/// the mix time has passed) and dropping the queued ones.</summary>
		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex", "trackIndex must be >= 0.");
			if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
			TrackEntry current = GetCurrent(trackIndex);
			if (current != null) current.next = null;
			TrackEntry entry = NewEntry(animation, loop, current);
			// An entry replaced before its clock ever moved was never shown, so nothing is mixed from it.
			if (current != null && !current.advanced) entry.mixDuration = 0;
			SetCurrent(trackIndex, entry);
			Drain();
			return entry;
		}

		/// <exception cref="ArgumentException">The skeleton data has no animation of that name.</exception>
		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
			Animation animation = data.skeletonData.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			return AddAnimation(trackIndex, animation, loop, delay);
		}

		/// <summary>Queues the animation after the last entry of the track. A delay of 0 or less starts
		/// it when the entry before it ends the play it is in (minus the mix time, plus the delay);
		/// a positive delay counts from the start of the entry before it. An empty track plays it now.</summary>
		public TrackEntry AddAnimation (int trackIndex, Animation animation, bool loop, float delay) {
			if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex", "trackIndex must be >= 0.");
			if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
			TrackEntry last = GetCurrent(trackIndex);
			if (last != null)
				while (last.next != null) last = last.next;
			TrackEntry entry = NewEntry(animation, loop, last);
			if (last == null) {
				entry.delay = delay;
				SetCurrent(trackIndex, entry);
				Drain();
				return entry;
			}
			last.next = entry;
			if (delay <= 0) {
				float duration = last.animation.Duration;
				if (duration != 0) {
					if (last.loop)
						delay += duration * (1 + (int)(last.trackTime / duration));
					else
						delay += Math.Max(duration, last.trackTime);
					delay -= entry.mixDuration;
				} else {
					delay += last.trackTime;
				}
				if (delay < 0) delay = 0;
			}
			entry.delay = delay;
			return entry;
		}

		/// <summary>Ends the track's entries (the current one and those it mixes from) and drops the
		/// queued ones.</summary>
		public void ClearTrack (int trackIndex) {
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			tracks[trackIndex] = null;
			current.next = null;
			for (TrackEntry entry = current; entry != null; ) {
				TrackEntry from = entry.mixingFrom;
				entry.mixingFrom = null;
				Enqueue(EventType.End, entry, null);
				entry = from;
			}
			Drain();
		}

		public void ClearTracks () {
			bool wasDraining = draining;
			draining = true;
			for (int i = 0; i < tracks.Count; i++)
				ClearTrack(i);
			tracks.Clear();
			draining = wasDraining;
			Drain();
		}

		/// <summary>Moves every track's clock by delta seconds, times the entry's TimeScale.</summary>
		public void Update (float delta) {
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry current = tracks[i];
				if (current == null) continue;

				// The mix out of the previous entry runs on real seconds.
				if (current.mixingFrom != null) {
					current.mixTime += delta;
					if (current.mixTime >= current.mixDuration) EndMixingFrom(current);
				}

				float currentDelta = delta * current.timeScale;
				if (current.delay > 0) {
					current.delay -= currentDelta;
					if (current.delay > 0) continue;
					currentDelta = -current.delay;
					current.delay = 0;
				}

				// Hands over to queued entries whose start falls within this step.
				while (current.next != null && current.trackTime + currentDelta >= current.next.delay) {
					TrackEntry next = current.next;
					float part = Math.Max(0, next.delay - current.trackTime);
					Advance(current, part);
					float rest = currentDelta - part;
					float restSeconds = current.timeScale == 0 ? 0 : rest / current.timeScale;
					current.next = null;
					next.delay = 0;
					SetCurrent(i, next);
					current = next;
					currentDelta = restSeconds * current.timeScale;
				}
				Advance(current, currentDelta);
			}
			Drain();
		}

		/// <summary>Poses the skeleton with the tracks' current entries, higher tracks last. Entries still
		/// waiting out their delay leave the pose as it was.</summary>
		public void Apply (Skeleton skeleton) {
			if (skeleton == null) throw new ArgumentNullException("skeleton", "skeleton cannot be null.");
			foreach (TrackEntry current in tracks) {
				if (current == null || current.delay > 0) continue;
				skeleton.PoseWithAnimation(current.animation, current.trackTime, current.loop);
			}
		}

		TrackEntry NewEntry (Animation animation, bool loop, TrackEntry last) {
			TrackEntry entry = new TrackEntry();
			entry.animation = animation;
			entry.loop = loop;
			entry.mixDuration = last == null ? 0 : data.GetMix(last.animation, animation);
			return entry;
		}

		void SetCurrent (int index, TrackEntry entry) {
			while (tracks.Count <= index) tracks.Add(null);
			TrackEntry from = tracks[index];
			tracks[index] = entry;
			if (from != null) {
				// Only the latest entry left is kept mixing out; older ones end now.
				if (from.mixingFrom != null) EndMixingFrom(from);
				entry.mixingFrom = from;
				entry.mixTime = 0;
			}
			Enqueue(EventType.Start, entry, null);
			if (entry.mixingFrom != null && entry.mixDuration <= 0) EndMixingFrom(entry);
		}

		void EndMixingFrom (TrackEntry entry) {
			for (TrackEntry from = entry.mixingFrom; from != null; ) {
				TrackEntry older = from.mixingFrom;
				from.mixingFrom = null;
				Enqueue(EventType.End, from, null);
				from = older;
			}
			entry.mixingFrom = null;
		}

		/// <summary>Moves the entry's clock and queues the keyed events and completions it passes, in
		/// time order (an event keyed at the end comes before the completion).</summary>
		void Advance (TrackEntry entry, float amount) {
			float last = entry.trackTime, now = last + amount;
			bool first = !entry.advanced;
			entry.advanced = true;
			entry.trackTime = now;

			float duration = entry.animation.Duration;
			List<Event> keyed = entry.animation.events;
			if (duration <= 0) {
				// An empty animation completes on its first step, and on every step while it loops.
				if (first) foreach (Event e in keyed) Enqueue(EventType.Event, entry, e);
				if (first || entry.loop) Enqueue(EventType.Complete, entry, null);
				return;
			}

			int firstCycle = 0, lastCycle = 0;
			if (entry.loop) {
				firstCycle = (int)(last / duration);
				lastCycle = (int)(now / duration);
			}
			for (int cycle = firstCycle; cycle <= lastCycle; cycle++) {
				float offset = cycle * duration;
				foreach (Event e in keyed) {
					float time = offset + e.Time;
					if ((time > last || (first && time >= last)) && time <= now) Enqueue(EventType.Event, entry, e);
				}
				float end = offset + duration;
				if (end > last && end <= now) Enqueue(EventType.Complete, entry, null);
			}
		}

		void Enqueue (EventType type, TrackEntry entry, Event e) {
			queue.Add(new QueuedEvent { type = type, entry = entry, e = e });
		}

		/// <summary>Calls the listeners of the queued events. A listener that changes the state adds to
		/// the queue, which the outermost drain goes on with.</summary>
		void Drain () {
			if (draining) return;
			draining = true;
			try {
				for (int i = 0; i < queue.Count; i++) {
					QueuedEvent queued = queue[i];
					TrackEntry entry = queued.entry;
					switch (queued.type) {
					case EventType.Start:
						entry.OnStart();
						if (Start != null) Start(entry);
						break;
					case EventType.End:
						entry.OnEnd();
						if (End != null) End(entry);
						break;
					case EventType.Complete:
						entry.OnComplete();
						if (Complete != null) Complete(entry);
						break;
					case EventType.Event:
						entry.OnEvent(queued.e);
						if (Event != null) Event(entry, queued.e);
						break;
					}
				}
			} finally {
				queue.Clear();
				draining = false;
			}
		}
	}
}
