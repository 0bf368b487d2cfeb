// Stand-in for the Spine runtime (namespace Spine): animation state only, nothing is drawn. With no
// skeleton data here, every named animation lasts Animation.DefaultDuration seconds (an unnamed one, 0).
using System;
using System.Collections.Generic;

namespace Spine {
	public class Animation {
		public static float DefaultDuration = 1f;
		public string Name { get; private set; }
		public float Duration { get; set; }
		public Animation(string name) {
			Name = name ?? "";
			Duration = Name.Length == 0 ? 0f : DefaultDuration;
		}
	}

	public class TrackEntry {
		public Animation Animation { get; internal set; }
		public float Time { get; set; }
		public float EndTime { get { return Animation.Duration; } }
		public float timeScale = 1f;
		internal bool loop;
		internal float delay;
		internal TrackEntry next;
	}

	public class AnimationState {
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public TrackEntry GetCurrent(int trackIndex) {
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry e = new TrackEntry { Animation = new Animation(animationName), loop = loop };
			tracks[trackIndex] = e;
			return e;
		}

		// Queues after the last entry of the track: it starts delay seconds after that entry starts
		// (a delay <= 0 counts back from that entry's end).
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) {
				TrackEntry first = SetAnimation(trackIndex, animationName, loop);
				first.Time = -Math.Max(0f, delay);
				return first;
			}
			while (last.next != null) last = last.next;
			TrackEntry e = new TrackEntry { Animation = new Animation(animationName), loop = loop };
			e.delay = delay <= 0f ? Math.Max(0f, last.EndTime + delay) : delay;
			last.next = e;
			return e;
		}

		// Moves each track on by delta seconds (times the entry's timeScale) and starts queued entries.
		public void Update(float delta) {
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry e = tracks[i];
				if (e == null) continue;
				e.Time += delta * e.timeScale;
				TrackEntry n = e.next;
				if (n != null && e.Time >= n.delay) {
					n.Time = e.Time - n.delay;
					tracks[i] = n;
				}
			}
		}
	}

	public class Skeleton {
		public string SkinName { get; private set; }
		public void SetSkin(string skinName) { SkinName = skinName; }
	}
}
