// Stand-in for the Spine runtime (spine-csharp): Skin, a named set of attachments. Only the name is
// kept, since no attachment is drawn.
using System;

namespace Spine {
	public class Skin {
		internal readonly string name;

		public Skin (string name) {
			if (name == null) throw new ArgumentNullException("name", "name cannot be null.");
			this.name = name;
		}

		public string Name { get { return name; } }

		public override string ToString () {
			return name;
		}
	}
}
