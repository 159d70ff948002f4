/*
 * Plays clips at world positions by creating a new GameObject with an AudioSource for each call.
 * Awake stores the most recently woken Audio as the static Audio.instance that callers use.
 * Volumes are clamped to 0..MaxAudioVolume unless the ignoreMaxAudio overload is told to skip the
 * clamp. One-shot objects get DestroyAfterPlay, but looped ones stay in the scene until something
 * else removes them.
 */
using UnityEngine;

 public class Audio : MonoBehaviour {

	public static Audio instance;
	public float MaxAudioVolume = 0.5f;

	void Awake(){
		Audio.instance = this;
	}


	public void PlaySound (AudioClip clip, float volume, Vector3 position )
	{
		if (clip == null || clip.name==null) {
			return;
		}
		GameObject obj = new GameObject("SOUND_" + clip.name );

		obj.transform.position = position;
		AudioSource s = obj.AddComponent<AudioSource>();
		s.clip = clip;
		s.volume = Mathf.Clamp(volume, 0, MaxAudioVolume);
		s.Play();
		obj.AddComponent <DestroyAfterPlay>();
	}

	public void PlaySoundLoop (AudioClip clip, float volume, Vector3 position )
	{
		if (clip == null || clip.name==null) {
			return;
		}
		GameObject obj = new GameObject("SOUND_" + clip.name );
		obj.transform.position = position;
		obj.AddComponent<AudioSource>();
		obj.GetComponent<AudioSource>().clip = clip;
		obj.GetComponent<AudioSource>().volume = Mathf.Clamp(volume, 0, MaxAudioVolume);
		// Looped sounds get a fixed 0.5 cap on top of the clamp. For example, with MaxAudioVolume
		// 0.8 and volume 0.7, the clamp gives 0.7 and this cap lowers it to 0.5.
		if(obj.GetComponent<AudioSource>().volume > 0.5f){
			obj.GetComponent<AudioSource>().volume = 0.5f;
		}
		obj.GetComponent<AudioSource>().Play();
		obj.GetComponent<AudioSource>().loop = true;
	}

	public void PlaySound (AudioClip clip, float volume, Vector3 position, bool ignoreMaxAudio )
	{
		GameObject obj = new GameObject("SOUND_" + clip.name );
		obj.transform.position = position;
		obj.AddComponent<AudioSource>();
		obj.GetComponent<AudioSource>().clip = clip;
		obj.GetComponent<AudioSource>().volume = ignoreMaxAudio ? volume : Mathf.Clamp(volume, 0, MaxAudioVolume);
		obj.GetComponent<AudioSource>().Play();
		obj.AddComponent <DestroyAfterPlay>();
	}
}
