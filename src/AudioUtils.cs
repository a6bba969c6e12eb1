using UnityEngine;

public static class AudioUtils
{
	private static GameObject _container;

	/// <summary>
	/// The object sound players live under. Created on first use, kept across loads, recreated if destroyed.
	/// </summary>
	public static GameObject container
	{
		get
		{
			if (!_container)
			{
				_container = new GameObject("Audio");
				Object.DontDestroyOnLoad(_container);
			}
			return _container;
		}
	}

	/// <summary>
	/// Plays the clip from a new child object of attachTo (of container when null) at localPos. The child is
	/// destroyed once the source has stopped: its own play ran out, or a caller stopped it.
	/// </summary>
	public static AudioSource PlayClip(AudioClip clip, float volume, GameObject attachTo, Vector3 localPos = default(Vector3), float pitch = 1f, bool loop = false, float spatialBlend = 1f)
	{
		GameObject go = new GameObject("Audio: " + (clip ? clip.name : "none"));
		go.transform.parent = (attachTo ? attachTo : container).transform;
		go.transform.localPosition = localPos;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		source.spatialBlend = spatialBlend;
		source.Play();
		go.AddComponent<DestroyWhenStopped>();
		return source;
	}
}
