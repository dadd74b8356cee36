// Stand-in for the Spine runtime (spine-csharp): SkeletonJson, the reader of a skeleton's JSON
// export. Of the export it reads what the stand-in keeps: skin names, event definitions with their
// default values, and for each animation its keyed events and its length. The length is the time
// of the animation's last key of any timeline; a placeholder export may instead give it directly
// as "duration" (seconds) on the animation.
//   { "skins": [ { "name": "default" } ],            (or { "default": { ... } })
//     "events": { "hit": { "int": 1, "float": 0.5, "string": "x" } },
//     "animations": { "in": { "duration": 1.2, "events": [ { "time": 0.4, "name": "hit" } ] } } }
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Spine {
	internal class SkeletonJson {
		public SkeletonData ReadSkeletonData (string json, string name) {
			if (json == null) throw new ArgumentNullException("json", "json cannot be null.");
			SkeletonData skeletonData = new SkeletonData(name, true);
			using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip })) {
				JsonElement root = document.RootElement;
				JsonElement value;

				if (root.TryGetProperty("skins", out value)) {
					if (value.ValueKind == JsonValueKind.Array) {
						foreach (JsonElement skin in value.EnumerateArray())
							skeletonData.skins.Add(new Skin(skin.GetProperty("name").GetString()));
					} else if (value.ValueKind == JsonValueKind.Object) {
						foreach (JsonProperty skin in value.EnumerateObject())
							skeletonData.skins.Add(new Skin(skin.Name));
					}
				}

				if (root.TryGetProperty("events", out value) && value.ValueKind == JsonValueKind.Object) {
					foreach (JsonProperty entry in value.EnumerateObject()) {
						EventData eventData = new EventData(entry.Name);
						eventData.Int = GetInt(entry.Value, "int", 0);
						eventData.Float = GetFloat(entry.Value, "float", 0);
						eventData.String = GetString(entry.Value, "string", string.Empty);
						skeletonData.events.Add(eventData);
					}
				}

				if (root.TryGetProperty("animations", out value) && value.ValueKind == JsonValueKind.Object) {
					foreach (JsonProperty entry in value.EnumerateObject())
						skeletonData.animations.Add(ReadAnimation(entry.Name, entry.Value, skeletonData));
				}
			}
			return skeletonData;
		}

		Animation ReadAnimation (string name, JsonElement map, SkeletonData skeletonData) {
			Animation animation = new Animation(name, 0);
			JsonElement value;
			if (map.TryGetProperty("events", out value) && value.ValueKind == JsonValueKind.Array) {
				foreach (JsonElement eventMap in value.EnumerateArray()) {
					string eventName = GetString(eventMap, "name", null);
					EventData eventData = eventName == null ? null : skeletonData.FindEvent(eventName);
					if (eventData == null) {
						// An event keyed without a definition gets one, with zero defaults.
						if (eventName == null) throw new Exception("Event without a name in animation: " + name);
						eventData = new EventData(eventName);
						eventData.String = string.Empty;
						skeletonData.events.Add(eventData);
					}
					Event e = new Event(GetFloat(eventMap, "time", 0), eventData);
					e.Int = GetInt(eventMap, "int", eventData.Int);
					e.Float = GetFloat(eventMap, "float", eventData.Float);
					e.String = GetString(eventMap, "string", eventData.String);
					animation.events.Add(e);
				}
				animation.events.Sort((a, b) => a.Time.CompareTo(b.Time));
			}
			if (map.TryGetProperty("duration", out value) && value.ValueKind == JsonValueKind.Number)
				animation.duration = value.GetSingle();
			else
				animation.duration = LastKeyTime(map);
			return animation;
		}

		/// <summary>The largest "time" found anywhere under the map.</summary>
		static float LastKeyTime (JsonElement map) {
			float last = 0;
			if (map.ValueKind == JsonValueKind.Object) {
				foreach (JsonProperty property in map.EnumerateObject()) {
					if (property.Name == "time" && property.Value.ValueKind == JsonValueKind.Number)
						last = Math.Max(last, property.Value.GetSingle());
					else
						last = Math.Max(last, LastKeyTime(property.Value));
				}
			} else if (map.ValueKind == JsonValueKind.Array) {
				foreach (JsonElement item in map.EnumerateArray())
					last = Math.Max(last, LastKeyTime(item));
			}
			return last;
		}

		static int GetInt (JsonElement map, string name, int defaultValue) {
			JsonElement value;
			return map.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : defaultValue;
		}

		static float GetFloat (JsonElement map, string name, float defaultValue) {
			JsonElement value;
			return map.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.Number ? value.GetSingle() : defaultValue;
		}

		static string GetString (JsonElement map, string name, string defaultValue) {
			JsonElement value;
			return map.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultValue;
		}
	}
}
