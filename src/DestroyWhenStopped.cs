using UnityEngine;

/// <summary>
/// Put on the objects AudioUtils.PlayClip makes: destroys its object once its AudioSource has stopped playing.
/// A looping source stays until its caller stops or destroys it.
/// </summary>
public class DestroyWhenStopped : MonoBehaviour
{
	AudioSource source;

	void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	void Update()
	{
		if (!source.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
