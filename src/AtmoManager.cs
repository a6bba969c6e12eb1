/*
 * Plays one ambient loop at a time from the child audio sources and scales all of them by a master
 * volume. Setting overrideAtmo or activeAtmo calls UpdateAtmo. UpdateAtmo plays the source for the
 * override if one is set, otherwise the source for the active type, and pauses the rest. Awake
 * must run first, because both the volume setter and UpdateAtmo walk the source array it fills.
 */
using UnityEngine;

public class AtmoManager : MonoBehaviour
{
	private AudioSource[] allAtmoSources;

	private float[] allAtmoVolumes;

	public AudioSource inside;

	public AudioSource outside;

	public AudioSource night;

	public AudioSource birds;

	private AtmoType loadedAtmo = AtmoType.None;

	private AtmoType _overrideAtmo = AtmoType.None;

	private AtmoType _activeAtmo = AtmoType.None;

	private float _volume = 1f;

	public AtmoType overrideAtmo
	{
		get
		{
			return _overrideAtmo;
		}
		set
		{
			_overrideAtmo = value;
			UpdateAtmo();
		}
	}

	public AtmoType activeAtmo
	{
		get
		{
			return _activeAtmo;
		}
		set
		{
			_activeAtmo = value;
			UpdateAtmo();
		}
	}

	public float volume
	{
		get
		{
			return _volume;
		}
		set
		{
			_volume = value;
			// Each source keeps its authored volume as a ratio: at volume 0.5, a source that
			// started at 0.8 plays at 0.4.
			for (int i = 0; i < allAtmoSources.Length; i++)
			{
				allAtmoSources[i].volume = volume * allAtmoVolumes[i];
			}
		}
	}

	private void Awake()
	{
		// Only sources under this object are switched or scaled, so inside, outside, night and
		// birds start only if they are among them.
		allAtmoSources = GetComponentsInChildren<AudioSource>();
		allAtmoVolumes = new float[allAtmoSources.Length];
		for (int i = 0; i < allAtmoVolumes.Length; i++)
		{
			allAtmoVolumes[i] = allAtmoSources[i].volume;
		}
	}

	private void UpdateAtmo()
	{
		AtmoType atmoType;
		if (overrideAtmo == AtmoType.None)
		{
			atmoType = activeAtmo;
		}
		else
		{
			atmoType = overrideAtmo;
		}
		// Nothing happens while the resolved type equals the one already loaded, so setting the
		// same value again restarts nothing.
		if (atmoType != loadedAtmo)
		{
			// None, or a type whose source is unassigned, yields null, so every child source is
			// paused.
			AudioSource source = GetSource(atmoType);
			for (int i = 0; i < allAtmoSources.Length; i++)
			{
				SetPlaying(allAtmoSources[i], allAtmoSources[i] == source);
			}
			loadedAtmo = atmoType;
		}
	}

	private AudioSource GetSource(AtmoType type)
	{
		switch (type)
		{
		case AtmoType.Inside:
			return inside;
		case AtmoType.Outside:
			return outside;
		case AtmoType.Night:
			return night;
		case AtmoType.Birds:
			return birds;
		default:
			return null;
		}
	}

	private void SetPlaying(AudioSource source, bool playing)
	{
		// Unity's null check also skips a destroyed source.
		if (!source)
		{
			return;
		}
		if (source.isPlaying && !playing)
		{
			source.Pause();
		}
		if (!source.isPlaying && playing)
		{
			source.Play();
		}
	}
}
