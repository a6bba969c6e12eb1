/*
 * Attaches a spring to whatever grabbable body lies under this object's position, and reports grab
 * and release to that body's IGrabHandler components. While no joint exists, LateUpdate probes for
 * a body. On a hit it adds a SpringJoint2D, tags the body with PhysicsGrabbedObject and applies
 * its PhysicsGrabSettings. Release, from the touch code or a joint break, destroys the joint and
 * tag before notifying handlers, and isGrabbing turns false once the joint is gone.
 */
using UnityEngine;
using UnityEngine.Events;

public class PhysicsGrabObject : MonoBehaviour {

	public SpringJoint2D joint;
	public PhysicsGrabbedObject grabbedObject;
	private JointBreakEvent jointBreak;

	public PhysicsGrabSettings settings;

	public bool isGrabbing {
		get {
			return joint != null;
		}
	}

	void LateUpdate () {
		if (!joint) CheckForCreateJoint();
	}

	void CheckForCreateJoint () {
		Rigidbody2D rb = PhysicsTouchInput.Overlap(transform.position);
		if (!rb) return;

		joint = gameObject.AddComponent<SpringJoint2D>();
		joint.connectedBody = rb;
		// The anchor is stored in the body's local space, so the spring holds the point that was
		// touched rather than the body's centre.
		joint.connectedAnchor = rb.transform.InverseTransformPoint(transform.position);
		joint.dampingRatio = 1f;
		joint.frequency = 7;
		joint.distance = 0;

		grabbedObject = rb.gameObject.AddComponent<PhysicsGrabbedObject>();
		grabbedObject.grabObject = this;

		settings = rb.GetComponent<PhysicsGrabSettings>();
		if (settings) {
			if (settings.breakForce > 0) {
				// Only bodies with a positive break force get a break watcher; other bodies are
				// released when the touch ends.
				jointBreak = gameObject.AddComponent<JointBreakEvent>();
				jointBreak.minForceTime = 0;
				jointBreak.breakForce = settings && settings.breakForce > 0 ? settings.breakForce : 5000;
				jointBreak.onBreak.AddListener(OnBreak);
			}

			if (settings.grabSound) settings.grabSound.Play(transform.position, 1f);
		}

		SendGrabEvent();
	}
	void OnBreak() {
		jointBreak.onBreak.RemoveListener(OnBreak);
		SendReleaseEvent();
	}

	public void SendGrabEvent() {
		IGrabHandler[] handlers = joint.connectedBody.gameObject.GetComponentsImplementing<IGrabHandler>();
		for (int i = 0; i < handlers.Length; i++) {
			handlers[i].OnGrabObject(this);
		}
	}

	public void SendReleaseEvent() {
		if (!joint || !joint.connectedBody) return;
		// Handlers are looked up through the joint's connected body before the joint is destroyed.
		IGrabHandler[] handlers = joint.connectedBody.gameObject.GetComponentsImplementing<IGrabHandler>();
		if (joint) Destroy(joint);
		if (grabbedObject) Destroy(grabbedObject);
		for (int i = 0; i < handlers.Length; i++) {
			handlers[i].OnReleaseObject();
		}
	}
}
