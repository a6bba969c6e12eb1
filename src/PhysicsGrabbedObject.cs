using UnityEngine;

/// <summary>
/// Marks a body as held. PhysicsGrabObject adds it on grab and removes it on release.
/// </summary>
public class PhysicsGrabbedObject : MonoBehaviour
{
	public PhysicsGrabObject grabObject;
}
