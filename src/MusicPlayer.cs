/*
 * Drives the AudioSource on its own object as the game's music, reachable through a static
 * instance set in Awake; Mute pauses playback and remembers whether to resume on unmute.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour {

	private bool wasPlayingBeforeMute;

	public static MusicPlayer instance;

	public AudioSource audio {
		get {
			if (!_audio) _audio = GetComponent<AudioSource>();
			return _audio;
		}
	}
	private AudioSource _audio;

	public bool isPlaying {
		get {
			if (!audio) return false;
			return audio.isPlaying;
		}
	}

	void Awake() {
		instance = this;
	}

	public void Mute(bool muted) {
		if (muted) {
			// The OR keeps the flag set across repeated mutes, because a second Mute(true) already
			// sees playback paused.
			wasPlayingBeforeMute = wasPlayingBeforeMute || isPlaying;
			Pause();
		} else {
			if (wasPlayingBeforeMute) Play();
			wasPlayingBeforeMute = false;
		}
	}

	public void Play () {
		if (!isPlaying) audio.Play();
	}

	public void PlayFromStart () {
		audio.Stop();
		audio.Play();
	}

	public void Pause() {
		audio.Pause();
	}
}
