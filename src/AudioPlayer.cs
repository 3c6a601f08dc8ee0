/*
 * Drives one AudioSource. It plays a clip at the volume the settings give for its type, plays the
 * clip in reverse, or pauses and resumes it with a one-second volume fade while keeping the
 * playback position. After each play a watcher coroutine waits for the source to stop and then
 * destroys the whole object unless the source loops.
 */
using System.Collections;
using UnityEngine;
public class AudioPlayer : MonoBehaviour
{
	public enum AudioPlayerType
	{
		Music = 0,
		Sound
	}

	enum FadeType
	{
		IN,
		OUT
	}

	public AudioSource MyAudioSource;
	public AudioPlayerType audioPlayerType;

	private float audioTime = 0;

	public void Play()
	{
		if (MyAudioSource.clip == null) return;

		switch (audioPlayerType) {
			case AudioPlayerType.Music:
			// When the category is switched off, the method returns before the watcher starts, so
			// the object is not destroyed.
			if (!Settings.Local.IsMusicOn.Value) return;
			GetComponent<AudioSource>().volume = Settings.Local.MusicVolume.Value;
			break;
			case AudioPlayerType.Sound:
			if (!Settings.Local.IsSoundOn.Value) return;
			GetComponent<AudioSource>().volume = Settings.Local.SoundVolume.Value;
			break;
		}

		GetComponent<AudioSource>().Play();
		StartCoroutine(IEPlay());
	}

	IEnumerator IEPlay()
	{
		// The Stop in IEPause also ends this loop, so pausing a non-looping player destroys its
		// object.
		while (GetComponent<AudioSource>().isPlaying) {
			yield return null;
		}
		if (!GetComponent<AudioSource>().loop) {
			Destroy(gameObject);
		}
	}

	public IEnumerator IEPause(bool _isFade)
	{
		if (GetComponent<AudioSource>().clip == null) yield break;

		if (_isFade) {
			yield return StartCoroutine(IEFade(FadeType.OUT));
		}

		// The position is read after the fade-out has finished, and IEResume seeks back to it.
		audioTime = GetComponent<AudioSource>().time;
		GetComponent<AudioSource>().Stop();
	}

	public IEnumerator IEResume(bool _isFade)
	{
		if (GetComponent<AudioSource>().clip == null) yield break;

		GetComponent<AudioSource>().time = audioTime;
		// Play sets the volume from the settings again, and the fade-in then ramps from 0 up to
		// that volume.
		Play();
		if (_isFade) {
			yield return StartCoroutine(IEFade(FadeType.IN));
		}
	}

	public void PlayBackward()
	{
		// A negative pitch plays in reverse, so playback starts just before the clip's end (a seek
		// to the length itself is out of range).
		GetComponent<AudioSource>().pitch = -1f;
		GetComponent<AudioSource>().time = GetComponent<AudioSource>().clip.length - 0.01f;
		GetComponent<AudioSource>().Play();
		StartCoroutine(IEPlay());
	}

	IEnumerator IEFade(FadeType _type)
	{
		// timer is the fade length in seconds. Each frame i grows by Time.deltaTime / timer, so at
		// 60 fps the loop runs about 60 frames and stops once i passes 1; Mathf.Lerp clamps i to
		// 1.
		float timer = 1;
		// A fade-in takes the current volume as its target, which Play has just set.
		float start = _type == FadeType.IN ? 0 : GetComponent<AudioSource>().volume;
		float end = _type == FadeType.IN ? GetComponent<AudioSource>().volume : 0;

		float i = 0f;
		float step = 1f / timer;
		while (i <= 1) {
			i += step * Time.deltaTime;
			GetComponent<AudioSource>().volume = Mathf.Lerp(start, end, i);
			yield return null;
		}
	}
}
