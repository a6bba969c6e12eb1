/*
 * Per-body grab options; ignore defaults to true, which blocks grabbing.
 */
using UnityEngine;

public class PhysicsGrabSettings : MonoBehaviour {
	public bool noHorizontalForce;
	public bool ignore = true;
	public float breakForce = -1;
	public SoundDefinition grabSound;
}
