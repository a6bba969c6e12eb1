using UnityEngine;

public class PlugSocket : MonoBehaviour
{
	public Transform plugTransform;
	// Use this for initialization
	void Awake ()
	{
		// Set in Awake so other components see a value from Start on.
		if (!this.plugTransform)
			this.plugTransform = transform;
	}
}
