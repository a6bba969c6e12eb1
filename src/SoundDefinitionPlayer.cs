/*
 * Plays clips for one SoundDefinition, rate-limited by real time, choosing each clip either at
 * random without back-to-back repeats or in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundDefinitionPlayer : MonoBehaviour {
	public SoundDefinition definition;
	float lastPlayTime = -999;
	
	AudioClip lastPlayedClip;
	List<AudioClip> clipsExceptLast;

	void Start () {
		DontDestroyOnLoad(gameObject);
	}

	public AudioSource Play (Vector3 localPos, GameObject attachToObject = null, float customVolume = 1, float pitch = 1) {
		// A play within minTimeDelay real seconds of the last successful one returns null; the
		// -999 start lets the first play through.
		if (Time.realtimeSinceStartup - lastPlayTime < definition.minTimeDelay) {
			return null;
		}

		AudioClip clip = null;
		if (definition.selectMode == SoundDefinition.SelectMode.Random) {
			// select clip randomly
			if (clipsExceptLast == null) clipsExceptLast = new List<AudioClip>(definition.clips);
			clip = clipsExceptLast[Random.Range(0, clipsExceptLast.Count)];
			// Example with clips A, B, C: a first pick of B leaves [A, C]; a next pick of A
			// returns B and removes A, leaving [C, B], so no clip plays twice in a row.
			if (lastPlayedClip) clipsExceptLast.Add(lastPlayedClip);
			if (definition.clips.Count > 1) {
				lastPlayedClip = clip;
				clipsExceptLast.Remove(lastPlayedClip);
			}
		} else if (definition.selectMode == SoundDefinition.SelectMode.InOrder) {
			// select clip in order
			int index = definition.clips.IndexOf(lastPlayedClip);
			// IndexOf gives -1 when there is no previous clip, so the first play uses index 0, and
			// playback wraps after the last clip.
			index = index + 1;
			if (index >= definition.clips.Count) index = 0;
			clip = definition.clips[index];
			lastPlayedClip = clip;
		}
		
		customVolume *= definition.volume;
		if (attachToObject == null)	attachToObject = gameObject;
		
		AudioSource audio = AudioUtils.PlayClip(clip, customVolume, attachToObject, localPos, pitch, definition.loop, definition.spatialBlend);
		audio.rolloffMode = AudioRolloffMode.Linear;
		audio.minDistance = 3;
		audio.maxDistance = 30;
		lastPlayTime = Time.realtimeSinceStartup;
		return audio;
	}
}
