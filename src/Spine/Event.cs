/*
 * Holds one fired Spine event: the time it happened and its shared EventData, which is required,
 * plus int, float and string values that can be set on each event; ToString gives the event data's
 * name.
 */
using System;

namespace Spine {
	public class Event {
		internal readonly EventData data;
		internal readonly float time;
		internal int intValue;
		internal float floatValue;
		internal String stringValue;

		public Event (float time, EventData data) {
			if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
			this.time = time;
			this.data = data;
		}

		public EventData Data { get { return data; } }
		public float Time { get { return time; } }
		public int Int { get { return intValue; } set { intValue = value; } }
		public float Float { get { return floatValue; } set { floatValue = value; } }
		public String String { get { return stringValue; } set { stringValue = value; } }

		public override string ToString () {
			return data.Name;
		}
	}
}
