using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Watches the joint its object has when it wakes. When the joint's reaction force stays above breakForce for
/// longer than minForceTime (at once when that is 0), the joint is destroyed and onBreak is raised, once.
/// </summary>
public class JointBreakEvent : MonoBehaviour
{
	public float breakForce = 5000f;

	public float minForceTime;

	public UnityEvent onBreak = new UnityEvent();

	private Joint2D joint;

	private float forceTime;

	private bool broken;

	private void Awake()
	{
		joint = GetComponent<Joint2D>();
	}

	private void FixedUpdate()
	{
		if (broken || !joint)
		{
			return;
		}
		if (joint.GetReactionForce(1f / Time.fixedDeltaTime).magnitude <= breakForce)
		{
			forceTime = 0f;
			return;
		}
		if (forceTime > minForceTime || minForceTime <= 0f)
		{
			broken = true;
			Object.Destroy(joint);
			onBreak.Invoke();
		}
		forceTime += Time.fixedDeltaTime;
	}
}
