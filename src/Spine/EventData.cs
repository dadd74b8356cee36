/*
 * Describes a named Spine event. The name is required and fixed, while the default int, float and
 * string values can be set freely.
 */
using System;

namespace Spine {
	public class EventData {
		internal String name;

		public EventData (String name) {
			if (name == null) throw new ArgumentNullException("name", "name cannot be null.");
			this.name = name;
		}

		public String Name { get { return name; } }
		public int Int { get; set; }
		public float Float { get; set; }
		public String String { get; set; }

		public override string ToString () {
			return Name;
		}
	}
}
