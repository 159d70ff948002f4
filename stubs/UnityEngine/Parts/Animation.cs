// Stand-in for the Unity engine: legacy Animation with states by clip name (Play/CrossFade set the current clip, time advances), AnimationClip, WrapMode.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	// Blank clip: a name and a length (one second).
	public class AnimationClip : Object
	{
		public float length { get; } = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		public float length => clip != null ? clip.length : 0f;
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		List<AnimationState> states = new List<AnimationState>();
		int statesFor;

		// States belong to this component: a clone made by Instantiate gets its own copies.
		List<AnimationState> States()
		{
			if (statesFor != GetInstanceID())
			{
				states = states.ConvertAll(s => s.Copy());
				statesFor = GetInstanceID();
			}
			return states;
		}

		AnimationState Find(string name) => States().Find(s => s.name == name);

		// A name without an added clip gets a state over a blank clip of that name.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = Find(name);
				if (s == null && name != null)
				{
					AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
					s = new AnimationState { name = name, clip = c };
					States().Add(s);
				}
				return s;
			}
		}

		public void AddClip(AnimationClip c, string newName)
		{
			AnimationState s = Find(newName);
			if (s != null) s.clip = c;
			else States().Add(new AnimationState { name = newName, clip = c });
		}

		public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.enabled; }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in States())
				if (o != s && o.layer == s.layer) { o.enabled = false; o.time = 0f; }
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			return true;
		}
		public void CrossFade(string name, float fadeLength = 0.3f) => Play(name);
		public void Stop() { foreach (AnimationState s in States()) { s.enabled = false; s.time = 0f; } }

		void Start() { if (playAutomatically && clip != null) Play(clip.name); }

		void Update()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in States())
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : s.clip != null ? s.clip.wrapMode : WrapMode.Once;
				if ((w == WrapMode.Once || w == WrapMode.Default) && (s.time >= s.length || s.time < 0)) { s.enabled = false; s.time = 0f; }
				else if (w == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, s.length);
			}
		}
	}
}
