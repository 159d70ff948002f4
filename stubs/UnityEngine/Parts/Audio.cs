// Stand-in for the Unity engine: AudioSource (plays silently, tracking playback time against the clip length), AudioClip, AudioListener.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	// Blank clip: a name and a length (one second unless made by Create).
	public class AudioClip : Object
	{
		public float length { get; private set; } = 1f;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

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
		float oneShotLeft;

		public bool isPlaying => playing || oneShotLeft > 0;

		public void Play() { playing = clip != null; time = 0f; }
		public void Stop() { playing = false; time = 0f; oneShotLeft = 0; }
		public void Pause() => playing = false;
		public void PlayOneShot(AudioClip c, float volumeScale = 1f)
		{
			if (c != null) oneShotLeft = Mathf.Max(oneShotLeft, c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
		}

		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() => Stop();

		void Update()
		{
			float dt = Time.deltaTime * Mathf.Abs(pitch);
			if (oneShotLeft > 0) oneShotLeft -= dt;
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
