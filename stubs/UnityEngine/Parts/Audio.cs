// Stand-in for the Unity engine: AudioSource (plays silently, tracking playback time against the clip length), AudioClip, AudioListener.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0 }

	// Blank clip: a name and a length (one second).
	public class AudioClip : Object
	{
		public float length { get; } = 1f;
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		public float time;
		bool playing;

		public bool isPlaying => playing;

		public void Play() { playing = clip != null; time = 0f; }
		public void Stop() { playing = false; time = 0f; }

		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() => Stop();

		void Update()
		{
			float dt = Time.deltaTime * Mathf.Abs(pitch);
			if (!playing || clip == null) return;
			time += dt;
			if (time >= clip.length)
			{
				if (loop && clip.length > 0) time %= clip.length;
				else { playing = false; time = 0f; }
			}
		}
	}
}
