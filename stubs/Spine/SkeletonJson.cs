// Stand-in for the Spine runtime (not the runtime itself): reads the parts of a skeleton's JSON export that the stand-in keeps.
using System;
using System.Text.Json;

namespace Spine {
	/// <summary>
	/// Reads "skins" (an object keyed by skin name, or an array of objects with "name"), "events"
	/// (keyed by name, with "int", "float", "string" defaults) and "animations" (keyed by name). An
	/// animation lasts until its latest "time" key anywhere inside it; its "events" array gives the
	/// event keys ("name", "time", and "int", "float", "string" overriding the defaults).
	/// Bones, slots and attachments are not kept: nothing is drawn.
	/// </summary>
	public class SkeletonJson {
		public SkeletonData ReadSkeletonData (string json) {
			SkeletonData data = new SkeletonData();
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				JsonElement root = doc.RootElement;
				JsonElement section;
				if (root.TryGetProperty("skins", out section)) {
					if (section.ValueKind == JsonValueKind.Array) {
						foreach (JsonElement s in section.EnumerateArray()) AddSkin(data, s.GetProperty("name").GetString());
					} else {
						foreach (JsonProperty s in section.EnumerateObject()) AddSkin(data, s.Name);
					}
				}
				if (root.TryGetProperty("events", out section)) {
					foreach (JsonProperty e in section.EnumerateObject()) {
						EventData ed = new EventData(e.Name);
						ed.intValue = GetInt(e.Value, "int", 0);
						ed.floatValue = GetFloat(e.Value, "float", 0f);
						ed.stringValue = GetString(e.Value, "string", null);
						data.events.Add(ed);
					}
				}
				if (root.TryGetProperty("animations", out section)) {
					foreach (JsonProperty a in section.EnumerateObject()) data.animations.Add(ReadAnimation(data, a.Name, a.Value));
				}
			}
			return data;
		}

		static void AddSkin (SkeletonData data, string name) {
			Skin skin = new Skin(name);
			data.skins.Add(skin);
			if (name == "default") data.defaultSkin = skin;
		}

		static Animation ReadAnimation (SkeletonData data, string name, JsonElement map) {
			ExposedList<Timeline> timelines = new ExposedList<Timeline>();
			JsonElement keys;
			if (map.TryGetProperty("events", out keys)) {
				EventTimeline timeline = new EventTimeline();
				foreach (JsonElement k in keys.EnumerateArray()) {
					string eventName = k.GetProperty("name").GetString();
					EventData ed = data.FindEvent(eventName);
					if (ed == null) throw new Exception("Event not found: " + eventName);
					Event e = new Event(GetFloat(k, "time", 0f), ed);
					e.intValue = GetInt(k, "int", ed.intValue);
					e.floatValue = GetFloat(k, "float", ed.floatValue);
					e.stringValue = GetString(k, "string", ed.stringValue);
					timeline.AddKey(e);
				}
				timelines.Add(timeline);
			}
			return new Animation(name, timelines, LatestTime(map));
		}

		static float LatestTime (JsonElement element) {
			float latest = 0f;
			if (element.ValueKind == JsonValueKind.Object) {
				foreach (JsonProperty p in element.EnumerateObject()) {
					if (p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number) latest = Math.Max(latest, p.Value.GetSingle());
					else latest = Math.Max(latest, LatestTime(p.Value));
				}
			} else if (element.ValueKind == JsonValueKind.Array) {
				foreach (JsonElement e in element.EnumerateArray()) latest = Math.Max(latest, LatestTime(e));
			}
			return latest;
		}

		static int GetInt (JsonElement map, string key, int fallback) {
			JsonElement v;
			return map.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : fallback;
		}

		static float GetFloat (JsonElement map, string key, float fallback) {
			JsonElement v;
			return map.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : fallback;
		}

		static string GetString (JsonElement map, string key, string fallback) {
			JsonElement v;
			return map.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : fallback;
		}
	}
}
