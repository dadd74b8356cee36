// Stand-in for the Spine runtime (spine-csharp): Animation. Compiled into the game assembly beside
// src/Spine/Event.cs and EventData.cs. An animation here is only its name, its length in seconds
// and the events keyed on its timeline; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Spine {
	public class Animation {
		internal readonly string name;
		internal float duration;
		// Keyed events, sorted by time.
		internal readonly List<Event> events = new List<Event>();

		public Animation (string name, float duration) {
			if (name == null) throw new ArgumentNullException("name", "name cannot be null.");
			this.name = name;
			this.duration = duration;
		}

		public string Name { get { return name; } }

		/// <summary>The length in seconds, the time of the last key.</summary>
		public float Duration { get { return duration; } }

		public override string ToString () {
			return name;
		}
	}
}
