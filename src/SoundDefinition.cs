/*
 * Asset describing a sound: its clips, volume, looping, minimum gap between plays, clip selection
 * mode and spatial blend. Each asset lazily creates one SoundDefinitionPlayer object under the
 * audio container. Every Play overload forwards to that player, defaulting to position zero,
 * volume 1 and pitch 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundDefinition : ScriptableObject {

	public List<AudioClip> clips;
	
	public float volume = 1;
	public bool loop;
	public float minTimeDelay = 0.05f;
	public enum SelectMode {
		Random,
		InOrder
	}
	public SelectMode selectMode;
	public float spatialBlend = 1;
	
	SoundDefinitionPlayer _playerInstance;
	SoundDefinitionPlayer playerInstance {
		get {
			// The Unity null check also catches a destroyed player, so a fresh one is built on the
			// next play.
			if (!_playerInstance) {
				GameObject g = new GameObject("Sound: " + name);
				g.transform.parent = AudioUtils.container.transform;
				_playerInstance = g.AddComponent<SoundDefinitionPlayer>();
				_playerInstance.definition = this;
			}
			
			return _playerInstance;
		}
	}

	public void Play (out AudioSource src) {
		src = playerInstance.Play(Vector3.zero);
	}
	public void Play () {
		playerInstance.Play(Vector3.zero);
	}
	public AudioSource Play (GameObject attachToObject) {
		return Play(attachToObject, 1f, 1f);
	}

	public AudioSource Play (GameObject attachToObject, float customVolume, float pitch = 1) {
		return playerInstance.Play(Vector3.zero, attachToObject, customVolume, pitch);
	}

	public AudioSource Play (Vector3 pos, float customVolume = 1, float pitch = 1) {
		return playerInstance.Play(pos, null, customVolume, pitch);
	}
	
	public AudioSource Play (Vector3 localPos, GameObject attachToObject = null, float customVolume = 1, float pitch = 1) {
		return playerInstance.Play(localPos, attachToObject, customVolume, pitch);
	}
}
