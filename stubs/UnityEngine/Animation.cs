// Stand-in for the Unity engine: legacy animation (clips with a length, per-object play states, clip events).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {

public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

public class AnimationEvent {
	public string functionName;
	public float time;
}

public class AnimationClip : Object {
	public float length;
	// Kept sorted by time; shared by every object that plays the clip.
	internal List<AnimationEvent> events = new List<AnimationEvent>();

	public void AddEvent(AnimationEvent ev) {
		int i = events.Count;
		while (i > 0 && events[i - 1].time > ev.time) i--;
		events.Insert(i, ev);
	}
}

public class AnimationState {
	public string name;
	public AnimationClip clip;
	public float speed = 1;
	public float time;
	public int layer;
	public WrapMode wrapMode = WrapMode.Default;
	public bool enabled;
	internal bool queued;
	// Set when the state starts from the beginning, so events at time 0 fire once.
	internal bool fresh;
	internal List<Transform> mixing = new List<Transform>();

	public float length { get { return clip != null ? clip.length : 0; } }

	public void AddMixingTransform(Transform mix) {
		if (mix != null && !mixing.Contains(mix)) mixing.Add(mix);
	}

	public void RemoveMixingTransform(Transform mix) {
		mixing.Remove(mix);
	}

	public static implicit operator bool(AnimationState s) {
		return !ReferenceEquals(s, null);
	}

	internal void Start() {
		enabled = true;
		queued = false;
		time = 0;
		fresh = true;
	}

	internal void Halt() {
		enabled = false;
		queued = false;
		time = 0;
	}
}

public class Animation : Behaviour {
	AnimationClip[] clipList = new AnimationClip[0];
	// Per-object states, built on first use from the shared clips.
	List<AnimationState> states;

	// Prefab field: "name:length, name:length".
	string clips {
		set {
			List<AnimationClip> list = new List<AnimationClip>();
			foreach (string item in (value ?? "").Split(',')) {
				string[] kv = item.Split(':');
				if (kv[0].Trim().Length == 0) continue;
				AnimationClip clip = new AnimationClip();
				clip.name = kv[0].Trim();
				if (kv.Length > 1) clip.length = float.Parse(kv[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
				list.Add(clip);
			}
			clipList = list.ToArray();
			states = null;
		}
	}

	internal override void OnCloned() {
		states = null;
	}

	List<AnimationState> States() {
		if (states == null) {
			states = new List<AnimationState>();
			foreach (AnimationClip c in clipList) {
				AnimationState s = new AnimationState();
				s.name = c.name;
				s.clip = c;
				states.Add(s);
			}
		}
		return states;
	}

	public AnimationState this[string name] {
		get {
			foreach (AnimationState s in States()) {
				if (s.name == name) return s;
			}
			return null;
		}
	}

	public bool isPlaying {
		get {
			foreach (AnimationState s in States()) {
				if (s.enabled) return true;
			}
			return false;
		}
	}

	public bool IsPlaying(string name) {
		AnimationState s = this[name];
		return s != null && s.enabled;
	}

	public bool Play(string name) {
		AnimationState s = this[name];
		if (s == null) return false;
		foreach (AnimationState o in States()) {
			if (o != s && o.layer == s.layer && o.enabled) o.Halt();
		}
		if (s.enabled) s.queued = false;
		else s.Start();
		return true;
	}

	/// <summary>
	/// Unlike Unity's PlayQueued, which returns a new queued copy of the state, this marks the
	/// named state itself and returns nothing. Tick then starts that state once no other state on
	/// its layer is playing.
	/// </summary>
	public void PlayQueued(string name) {
		AnimationState s = this[name];
		if (s == null) return;
		if (LayerBusy(s.layer, s)) s.queued = true;
		else Play(name);
	}

	public void Stop(string name) {
		AnimationState s = this[name];
		if (s != null) s.Halt();
	}

	bool LayerBusy(int layer, AnimationState except) {
		foreach (AnimationState o in States()) {
			if (o != except && o.layer == layer && o.enabled) return true;
		}
		return false;
	}

	internal static void Tick(float dt) {
		foreach (Animation a in Engine.Live<Animation>().ToArray()) {
			if (a == null || !a.enabled || !a.gameObject.activeInHierarchy) continue;
			foreach (AnimationState s in a.States().ToArray()) {
				if (s.enabled) a.Advance(s, dt * s.speed);
			}
			if (a == null) continue;
			foreach (AnimationState s in a.States().ToArray()) {
				if (s.queued && !s.enabled && !a.LayerBusy(s.layer, s)) s.Start();
			}
		}
	}

	void Advance(AnimationState s, float step) {
		float old = s.time, len = s.length;
		bool from0 = s.fresh;
		s.fresh = false;
		if (step <= 0) {
			s.time = Mathf.Max(0, old + step);
			return;
		}
		float now = old + step;
		switch (s.wrapMode) {
			case WrapMode.Loop:
				if (len <= 0) { s.time = 0; return; }
				// Events on each pass; a very short clip fires at most a few passes a frame.
				for (int pass = 0; now > len && pass < 16; pass++) {
					Fire(s, old, len, from0);
					if (!s.enabled) return;
					now -= len;
					old = 0;
					from0 = true;
				}
				if (now > len) now %= len;
				s.time = now;
				Fire(s, old, now, from0);
				break;
			case WrapMode.ClampForever:
				if (old >= len && !from0) { s.time = len; return; }
				s.time = Mathf.Min(now, len);
				Fire(s, old, s.time, from0);
				break;
			default:
				if (now >= len) {
					s.time = len;
					Fire(s, old, len, from0);
					if (s.time == len && s.enabled) s.Halt();
				} else {
					s.time = now;
					Fire(s, old, now, from0);
				}
				break;
		}
	}

	// Sends the clip's events with time in (from, to], or [from, to] when the state just started.
	void Fire(AnimationState s, float from, float to, bool inclusive) {
		if (s.clip == null) return;
		foreach (AnimationEvent ev in s.clip.events.ToArray()) {
			if ((ev.time > from || (inclusive && ev.time >= from)) && ev.time <= to && this != null) {
				// The message carries no argument here, while Unity can hand the receiving method
				// the event's parameter or the AnimationEvent itself.
				gameObject.SendMessage(ev.functionName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
}
