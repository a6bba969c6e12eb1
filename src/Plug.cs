/*
 * Connects pairs of plugs. Every instance sits in a shared static list, and each FixedUpdate picks
 * the nearest compatible partner and tests whether the two sockets are within 0.1 local units. A
 * held plug is turned toward that partner, while a free one is pulled in by a distance-shaped
 * force and snaps in once close. PlugIn links both sides, adds a zero-travel SliderJoint2D and
 * moves the bodies together; Unplug removes the joints and blocks replugging for 0.1 s.
 * UpdateSound turns changes in the close-or-plugged state into sounds and OnPlug/OnUnplug events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class Plug : MonoBehaviour, IGrabHandler
{
	public enum PlugType
	{
		Male,
		Female
	}

	public enum PlugDirection
	{
		Front,
		Back
	}

	private Rigidbody2D _rigidbody2D;
	public Rigidbody2D rigidbody2D {
		get {
			if (!this._rigidbody2D) {
				this._rigidbody2D = this.GetComponent<Rigidbody2D>(); 
			}
			return this._rigidbody2D;
		}
		set {
			this._rigidbody2D = value;
		}
	}
	
	public bool isPluggedOrFixed{ get { return this.plugged || this.isClose; } }
	private bool grabbed;
	public Plug.PlugType type;
	public Transform socketTransform;
	public bool lockPlugged;
	/// <summary>
	/// PlugIn and Unplug set and clear both sides together, so a.plugged == b goes with b.plugged
	/// == a.
	/// </summary>
	public Plug plugged{ get; private set; }
	private SliderJoint2D fixJoint;
	private Plug beforeGrabPlugged;
	private bool isClose;
	private bool lastIsCloseOrPlugged;
	public SoundDefinition plugSound;
	public SoundDefinition unplugSound;
	[FormerlySerializedAs("clickSound")]
	public SoundDefinition grabSound;
	public SoundDefinition releaseSound;
	private bool started;
	public UnityEvent OnReleasePlugged = new UnityEvent ();
	public UnityEvent OnReleaseUnplugged = new UnityEvent ();
	public UnityEvent OnPlug = new UnityEvent ();
	public UnityEvent OnUnplug = new UnityEvent ();
	private float rotationInfluencePointStartDist = 8f;
	private float rotationInfluenceAlignStartDist = 2.5f;
	private float magnetStartDist = 0.2f;
	private float magneticForce2 = 10000f;
	private float magneticForce1 = -10000f;
	public bool rotateBehindOtherPlug = true;
	public float defaultGrabAngle = -90;
	
	private static List<Plug> plugs = new List<Plug> ();
	/// <summary>
	/// Starts at float.MinValue so the first PlugIn is never held back by the 0.1 s cooldown.
	/// </summary>
	private float lastUnplugTime = float.MinValue;
	private float minUnplugTime = 0.1f;
	
	
    public bool hideIfKinematic = true;
    public Plug.PlugDirection direction = Plug.PlugDirection.Back;

	private void Awake ()
	{
		if (!this.socketTransform)
			this.socketTransform = this.transform;

		plugs.Add (this);
	}

	private void OnDestroy ()
	{
		plugs.Remove (this);
	}

	private void Start ()
	{
		Plug closestSocket = this.FindClosestSocket ();
		this.isClose = this.IsCloseTo (closestSocket);
		
		// A null closest socket makes isClose false, so the short-circuit keeps
		// closestSocket.plugged from being read on null.
		if (this.isClose && !this.plugged && !closestSocket.plugged) {
			this.PlugIn (closestSocket);
		}
		this.lastIsCloseOrPlugged = this.isClose || this.plugged;
		// Set last so the UpdateSound inside PlugIn above only records state, with no sound or
		// OnPlug for plugs that start connected.
		this.started = true;
	}
	
	public void OnGrabObject (PhysicsGrabObject grabber)
	{
		if (this.grabSound)
			this.grabSound.Play ();
	
		// Locks physics rotation while held; FixedUpdate steers the angle itself with
		// MoveRotation.
		this.rigidbody2D.fixedAngle = true;
		this.grabbed = true;
		// Remembered so OnReleaseObject can tell whether the partner changed during the grab;
		// Unplug can still refuse when either side is locked.
		this.beforeGrabPlugged = this.plugged;
		if (this.plugged)
			this.Unplug ();

	}
	
	
	public void OnReleaseObject ()
	{
		this.rigidbody2D.fixedAngle = false;
		this.grabbed = false;

		// plugTo is the partner the plug ends up with: one joined during the grab, or else the
		// nearest socket if still within 0.1, otherwise null.
		Plug plugTo = null;
		if (this.plugged && !this.beforeGrabPlugged) {
			plugTo = this.plugged;
		} else if (this.isClose && !this.plugged) {
			Plug newPlug = this.FindClosestSocket ();
			this.isClose = this.IsCloseTo (newPlug);
			plugTo = this.isClose ? newPlug : null;
		}

		bool changedPlugs = this.beforeGrabPlugged != plugTo;

		// Only a changed partner fires the unplug-release events: on the old partner, and on this
		// plug when it ends with none.
		if (changedPlugs) {
			if (this.beforeGrabPlugged)
				this.beforeGrabPlugged.OnReleaseUnplugged.Invoke ();
			if (!plugTo)
				this.OnReleaseUnplugged.Invoke ();
		}

		// Plugged during the grab: the joint already exists, so only the release sound and both
		// OnReleasePlugged events fire.
		if (this.plugged && !this.beforeGrabPlugged) {

			if (this.releaseSound)
				this.releaseSound.Play ();
			this.OnReleasePlugged.Invoke ();
			this.plugged.OnReleasePlugged.Invoke ();

		} else if (plugTo && this.CanPlugInto (plugTo)) {
			this.PlugIn (plugTo);

			if (changedPlugs && this.releaseSound)
				this.releaseSound.Play (); 
		}

		this.UpdateSound ();


	}


	private Plug FindClosestSocket ()
	{
		if (this.plugged)
			return this.plugged;
	
		float closestDistance = float.MaxValue;
		Plug closestPlug = null;
		// Linear scan over every registered plug, comparing socket positions; returns null when
		// none qualifies.
		for (int i = 0; i < plugs.Count; i++) {
		
			if (!this.CanPlugInto (plugs [i]))
				continue;
		
			float dist = Vector3.Distance (plugs [i].socketTransform.position, this.socketTransform.position); 
			if ((dist < closestDistance)) {
				closestDistance = dist;
				closestPlug = plugs [i];
			}
		}
		
		return closestPlug;
	}

	
	/// <summary>
	/// Compatible means active, on another GameObject, unplugged, of opposite type and opposite
	/// direction, and not a kinematic plug marked hideIfKinematic. Only the other plug's plugged
	/// state is checked here.
	/// </summary>
	private bool CanPlugInto (Plug otherPlug)
	{
		if (!otherPlug.gameObject.activeInHierarchy)
			return false;
	
		if (otherPlug.gameObject == this.gameObject)
			return false;
		
		if (otherPlug.plugged)
			return false;
		
		if (this.type == otherPlug.type)
			return false;
		
		if (this.direction == otherPlug.direction)
			return false;
		
		if (otherPlug.GetComponent<Rigidbody2D>().isKinematic && otherPlug.hideIfKinematic)
			return false;
	
		return true;
	}

	private void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;

		Plug closestSocket = this.FindClosestSocket ();
		if (closestSocket) {
			Gizmos.DrawLine (this.socketTransform.position, closestSocket.socketTransform.position);
		}

	}
	
	/// <summary>
	/// Runs every frame so closeness changes made in FixedUpdate still produce sounds and events.
	/// </summary>
	private void LateUpdate ()
	{
		this.UpdateSound ();
	}
	

	private void UpdateSound ()
	{
		// Edge detection: false to true plays plugSound and raises OnPlug, true to false plays
		// unplugSound and raises OnUnplug; before Start finishes it only records the value.
		bool isCloseOrPlugged = this.isClose || this.plugged;
		
		if (this.started) {
			if (isCloseOrPlugged && !this.lastIsCloseOrPlugged) {
				if (this.plugSound)
					this.plugSound.Play (this.transform.position, 1f, 1f);

				this.OnPlug.Invoke ();
			}

			if (!isCloseOrPlugged && this.lastIsCloseOrPlugged) {
				if (this.unplugSound)
					this.unplugSound.Play (this.transform.position, 1f, 1f);
			
				this.OnUnplug.Invoke ();
			}
		}

		this.lastIsCloseOrPlugged = isCloseOrPlugged;
	}
	
	public Plug closestPluggable{ get; private set; }

	private void FixedUpdate ()
	{

		this.closestPluggable = this.FindClosestSocket (); 
		this.isClose = this.IsCloseTo (this.closestPluggable);

		if (!this.closestPluggable)
			return;

		Vector3 delta = (this.closestPluggable.socketTransform.position - this.socketTransform.position);
		delta.z = 0;

		float dist = delta.magnitude;

		if (!this.plugged) {
			
			if (this.grabbed) {
			
				// The point weight goes from 0 at distance 2.5 to 1 at 8, and the align weight
				// does the reverse; at 5.25 both are 0.5, and they always sum to 1.
				float rotationInfluencePoint = Mathf.InverseLerp (
                    this.rotationInfluenceAlignStartDist, this.rotationInfluencePointStartDist, dist);

				float rotationInfluenceAlign = Mathf.InverseLerp (
                    this.rotationInfluencePointStartDist, this.rotationInfluenceAlignStartDist, dist);

				float otherRotation;

                Vector3 posRelativeToOther = closestPluggable.socketTransform.InverseTransformPoint(this.socketTransform.position);

                float minRelPos = 0.1f;
                // Measured in the partner socket's local space: a female more than 0.1 along its
                // +x, or a male more than 0.1 along its -x, counts as behind it.
                bool behindConnector = (this.type == PlugType.Female && posRelativeToOther.x > minRelPos) ||
                    (this.type == PlugType.Male && posRelativeToOther.x < -minRelPos);

				if ((behindConnector&&this.rotateBehindOtherPlug) ||
                    rotationInfluencePoint > 0f) {

					// Angle in degrees of the direction from the partner socket to this one,
					// corrected by this socket's angle offset from its body; a female turns a
					// further 180 degrees.
					Vector3 otherPos = -(this.closestPluggable.socketTransform.position - this.socketTransform.position);
					otherPos.Normalize ();
					otherRotation = Mathf.Atan2 (otherPos.y, otherPos.x) * 57.29578f - (this.socketTransform.rotation.eulerAngles.z - this.transform.rotation.eulerAngles.z);

					if (this.type == PlugType.Female)
						otherRotation += 180;
				} else {
                    Vector3 otherPos = closestPluggable.socketTransform.right;
					otherRotation = Mathf.Atan2 (otherPos.y, otherPos.x) * 57.29578f - (this.socketTransform.rotation.eulerAngles.z - this.transform.rotation.eulerAngles.z);
						
				}

				// At distance 8 or more centerRotation equals the current angle, so there is no
				// turning; nearer, the target weighs in more, and each step covers 10% of the
				// remaining turn.
				float centerRotation = Mathf.LerpAngle (this.rigidbody2D.rotation, otherRotation, rotationInfluenceAlign);
				
				this.rigidbody2D.MoveRotation (Mathf.LerpAngle (this.rigidbody2D.rotation, centerRotation, 0.1f));

				// A locking plug joins while still held; PlugIn returns false during the unplug
				// cooldown, leaving rotation locked.
				if (lockPlugged && this.isClose && this.PlugIn(this.closestPluggable)) {

					this.rigidbody2D.fixedAngle = false;
				}

			} else {

				// Attraction ramps from 0 at distance 0.2 to 10000 at 0, plus a bump between 0.2
				// and 0.6 that peaks at 0.4, since subtracting times -10000 adds: distances 0.1,
				// 0.3 and 0.5 each give 5000, and beyond 0.6 the force is zero.
				float magneticForce = 
					Mathf.InverseLerp (this.magnetStartDist, 0, dist) *         this.magneticForce2 - 
					(Mathf.InverseLerp (this.magnetStartDist, this.magnetStartDist * 2, dist) -
					Mathf.InverseLerp (this.magnetStartDist * 2, this.magnetStartDist * 3, dist)) * this.magneticForce1;
				
				
				Vector3 deltaForce = (this.closestPluggable.socketTransform.position - this.socketTransform.position).normalized * magneticForce * Time.deltaTime;
				
				this.rigidbody2D.AddForce (deltaForce);

				// Waits while the partner is held, so a plug being dragged is not joined to.
				if (this.isClose && !this.closestPluggable.grabbed) {
					this.PlugIn (this.closestPluggable);
				}
			}
		}
		
	}

	public bool PlugIn (Plug other)
	{
		// Misuse throws, but the timing cooldown only returns false, and FixedUpdate tries again
		// on later steps while still close.
		if (this.plugged) {
			throw new UnityException(this + " is already plugged");
		}
		
		if (other.plugged) {
			throw new UnityException(other + " is already plugged");
		}
	
		if (!this.CanPlugInto (other)) {
			throw new UnityException("cant plug into: " + other);
		}

		if (Time.time - this.lastUnplugTime < this.minUnplugTime) {
			return false;
		}

		this.plugged = other;
		other.plugged = this;

		// Zero translation limits hold the sockets together; only the caller's side gets the
		// joint, which is why Unplug checks both sides.
		this.fixJoint = this.gameObject.AddComponent<SliderJoint2D>();
		JointTranslationLimits2D l = new JointTranslationLimits2D {
			min = 0, max= 0 
		};
		fixJoint.useLimits = true;
		fixJoint.limits = l;
		this.fixJoint.connectedBody = this.plugged.rigidbody2D;
		this.fixJoint.collideConnected = true;
		this.fixJoint.connectedAnchor = this.plugged.transform.InverseTransformPoint(this.plugged.socketTransform.position);
		
		this.MoveToOnePoint(this.rigidbody2D, this.plugged.rigidbody2D, this.socketTransform, this.plugged.socketTransform);

		this.UpdateSound();

		// Release events fire here only if neither plug is held; otherwise OnReleaseObject raises
		// them.
		if (!this.grabbed && !this.plugged.grabbed) {
			this.OnReleasePlugged.Invoke ();
			this.plugged.OnReleasePlugged.Invoke ();
		}

		return true;
	}

	/// <summary>
	/// Acts only when both bodies are dynamic: both turn to the mean socket angle and shift so the
	/// sockets meet at their midpoint. Sockets at 10 and 50 degrees become 30, with rb1 turning +20
	/// and rb2 turning -20.
	/// </summary>
	private void MoveToOnePoint(Rigidbody2D rb1, Rigidbody2D rb2, Transform connectTransform1, Transform connectTransform2)
	{
		//returns if both have kinematic attached
		if (rb1.isKinematic && rb2.isKinematic)
			return;

		if	(!rb1.isKinematic && !rb2.isKinematic)
		{
			float rot = Mathf.LerpAngle(connectTransform1.eulerAngles.z, connectTransform2.eulerAngles.z, 0.5f);

			rb1.isKinematic = true;
			rb2.isKinematic = true;

			rb1.rotation += -Mathf.DeltaAngle(rot, connectTransform1.eulerAngles.z);
			rb2.rotation += -Mathf.DeltaAngle(rot, connectTransform2.eulerAngles.z);

			Vector3 pos = Vector3.Lerp(connectTransform1.position, connectTransform2.position, 0.5f);
			rb1.transform.position += pos - connectTransform1.position;
			rb2.transform.position += pos - connectTransform2.position;

			rb1.isKinematic = false;
			rb2.isKinematic = false;
		}

	}

	/// <summary>
	/// The impulse along local right is applied even if Unplug refused.
	/// </summary>
	public void UnplugWithImpulse(float impulse)
	{
		this.Unplug();
		this.rigidbody2D.AddForce(this.transform.right * impulse, ForceMode2D.Impulse);
	}


	public void Unplug (bool ignoreLock = false)
	{
		// ignoreLock overrides only this plug's lock; a locked partner still blocks.
		if (lockPlugged && !ignoreLock)
			return;
	
		if (!this.plugged || this.plugged.lockPlugged)
			return;
		

		if (this.plugged.plugged != this)
			Debug.LogError ("plug was not plugged here..");
		
		// Runs while still plugged, so no unplug sound plays here; it plays on a later update once
		// no compatible socket is within 0.1.
		this.UpdateSound ();

		if (!this.grabbed) {
			this.OnReleaseUnplugged.Invoke ();
			this.plugged.OnReleaseUnplugged.Invoke ();
		}
	
		if (this.fixJoint)
			GameObject.Destroy (this.fixJoint); 
		
		if (this.plugged.fixJoint)
			GameObject.Destroy (this.plugged.fixJoint);

		// Both sides get the cooldown, so neither can replug for 0.1 s.
		this.plugged.lastUnplugTime = Time.time;
		this.lastUnplugTime = Time.time;

		this.plugged.plugged = null;
		this.plugged = null;
	}
	
	bool IsCloseTo (Plug plug)
	{
		if (!plug)
			return false;
		
		// Measured in the partner socket's local space, so its scale changes the threshold: at
		// scale 2 it means 0.2 world units.
		if (plug.socketTransform.InverseTransformPoint(socketTransform.position).magnitude < 0.1f)
			return true;
	
		return false;
	}
}
