/*
 * Handles the sound and music settings and plays one-shot sound clips. For each sound it
 * instantiates a player prefab under its own transform and hands the clip to that prefab's
 * AudioPlayer, which destroys itself when a non-looping clip finishes. Pausing and resuming music
 * are passed to a held music player as coroutines that run on this component. Other code reaches
 * it through a scene search whose result is cached.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance;
	/// <summary>
	/// The first access searches the scene and caches what it finds. If no instance exists the
	/// field stays null, and the search runs again on the next access.
	/// </summary>
	public static AudioManager Instance 
    {
        get
        {
            if (_instance == null) {
				_instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
			}
			return _instance;
		}
	}

	public GameObject AudioPlayerPrefab;

	public AudioClip PopupClip;
	public AudioClip TurnPageClip;
	public AudioClip WinClip;
	public AudioClip ChooseClip1;
	public AudioClip LastPage;

	/// <summary>
	/// ResumeMusic and PauseMusic do nothing while this is null, and it starts null.
	/// </summary>
	private AudioPlayer _musicPlayer = null;
	private float _lastMusicAudoTime = 0;

	void Awake()
	{
	}

	public void ToggleSound()
	{
		// AudioListener.volume is global, so sounds that are already playing are muted or restored
		// at once.
		Settings.Local.IsSoundOn.Value = !Settings.Local.IsSoundOn.Value;
		if (Settings.Local.IsSoundOn.Value) {
			Settings.Local.SoundVolume.Value = 1;
			AudioListener.volume = 1;
		} else {
			Settings.Local.SoundVolume.Value = 0;
			AudioListener.volume = 0;
		}
	}

	public void PlaySound(AudioClip _clip, bool _isBackward)
	{
		if (_clip == null) return;
		// With sound off no player object is created at all, so nothing has to be cleaned up.
		if (!Settings.Local.IsSoundOn.Value) return;

		GameObject audio = Instantiate(AudioPlayerPrefab);
		audio.name = _clip.name;
		// Passing worldPositionStays false keeps the prefab's local position, rotation and scale
		// under this manager.
		audio.transform.SetParent(this.transform, false);

		var player = audio.GetComponent<AudioPlayer>();
		player.audioPlayerType = AudioPlayer.AudioPlayerType.Sound;
		player.GetComponent<AudioSource>().clip = _clip;
		
		if (_isBackward) {
			player.PlayBackward();
		} else {
			player.Play();
		}
	}

	public void ToggleMusic()
	{
		Settings.Local.IsMusicOn.Value = !Settings.Local.IsMusicOn.Value;

		// Only the stored setting changes here, and AudioListener.volume is not touched. A source
		// that is already playing keeps its volume until AudioPlayer.Play reads MusicVolume again.
		if (Settings.Local.IsMusicOn.Value) {
			Settings.Local.MusicVolume.Value = 1;
		} else {
			Settings.Local.MusicVolume.Value = 0;
		}
	}

	public void ResumeMusic()
	{
		if (_musicPlayer != null) {
			StartCoroutine(_musicPlayer.IEResume(true));
		}
	}

	public void PauseMusic()
	{
		if (_musicPlayer != null) {
			StartCoroutine(_musicPlayer.IEPause(true));
		}
	}

	public AudioClip GetRandomClip(List<AudioClip> _list)
	{
		if (Util.IsListNullOrEmpty(_list)) return null;
		// The integer overload of Random.Range excludes its maximum, so for a list of 3 the index
		// is 0, 1 or 2.
		int index = Random.Range(0, _list.Count);
		return _list[index];
	}
}
