/*
 * Creates a named child GameObject with a fully 3D AudioSource set from the caller's distances,
 * volume, clip and loop flag, optionally plays it and schedules its destruction, then moves it
 * under an "All Audio Sources" child when one exists.
 */
using UnityEngine;

public class RCCCreateAudioSource : MonoBehaviour {

    public static AudioSource NewAudioSource(GameObject go, string audioName, float minDistance, float maxDistance, float volume, AudioClip audioClip, bool loop, bool playNow, bool destroyAfterFinished) {
        //create the new audio source component on the game object and set up its properties
        GameObject _audioManager = new GameObject(audioName);
        _audioManager.transform.position = go.transform.position;
        _audioManager.transform.rotation = go.transform.rotation;
        _audioManager.transform.parent = go.transform;
        AudioSource _audioManagerAS = _audioManager.AddComponent<AudioSource>();
        _audioManagerAS.rolloffMode = AudioRolloffMode.Logarithmic;
        _audioManagerAS.priority = 128;
        _audioManagerAS.minDistance = minDistance;
        _audioManagerAS.maxDistance = maxDistance;
        _audioManagerAS.volume = volume;
        _audioManagerAS.clip = audioClip;
        _audioManagerAS.loop = loop;
        // A blend of 1 makes the source fully 3D, so the logarithmic rolloff between minDistance
        // and maxDistance applies.
        _audioManagerAS.spatialBlend = 1;
        _audioManagerAS.playOnAwake = false;

        //do we play it now?
        if (playNow)
            _audioManagerAS.Play();

        //do we destroy it after finished?
        if (destroyAfterFinished) {
            // With a clip, destruction waits one clip length, e.g. 2.5 seconds for a 2.5-second
            // clip, even when looping; without one, it happens immediately.
            if (audioClip)
                Destroy(_audioManager, audioClip.length);
            else
                Destroy(_audioManager);
        }

        // Find runs only on direct children of go.
        if (go.transform.Find("All Audio Sources"))
            _audioManager.transform.SetParent(go.transform.Find("All Audio Sources"));
        else
            _audioManager.transform.SetParent(go.transform);

        return _audioManagerAS;
    }

}
