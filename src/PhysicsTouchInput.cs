/*
 * Turns touches into physics drags. Each touch start spawns a kinematic child body carrying a
 * PhysicsGrabObject at the world point under the finger, and keeps it in a static map keyed by
 * touch. Touch updates move that body toward the finger, and touch end releases whatever it
 * grabbed and destroys it. The static Overlap helpers choose which rigidbody a point can grab, and
 * PhysicsGrabObject also uses them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PhysicsTouchInput : MonoBehaviour {

	private static PhysicsTouchInput instance;
	/// <summary>
	/// Caps how far the touch body may sit from the grabbed point on each update, which bounds the
	/// spring's pull.
	/// </summary>
	private float maxForceDistance = 1f;

	static Dictionary<TouchReference, PhysicsGrabObject> grabObjectsDict = new Dictionary<TouchReference, PhysicsGrabObject>();

	public static Camera cam {
		get {
			Camera c = Camera.main;
			if (c) return c;
			if (Camera.allCamerasCount > 0) return Camera.allCameras[0];
			Debug.LogError("no camera found for input");
			return null;
		}
	}

	public static bool IsMouseOverGrabbable {
		get {
			if (!instance) return false;
			return Overlap(Camera.main.ScreenToWorldPoint(Input.mousePosition)) != null;
		}
	}

	public static float gravFadeIn;
	public static bool IsGrabbing {
		get {
			if (!instance) return false;
			
			// Only touches currently reported by Game.input are checked, and a map entry counts
			// only while its grab object holds a joint.
			for (int i = 0; i < Game.input.touchCount; i++) {
				TouchReference touchRef = Game.input.GetTouchReference(Game.input.fingerIds[i]);
				if (grabObjectsDict.ContainsKey(touchRef)) {
					if (grabObjectsDict[touchRef].isGrabbing) return true;
				}
			}

			return false;
		}
	}

	public static PhysicsGrabObject GetGrabObject (TouchReference touchRef) {
		if (grabObjectsDict.ContainsKey(touchRef)) return grabObjectsDict[touchRef];
		return null;
	}

	void Start () {
		instance = this;
		Game.input.OnStartTouch += OnStartTouch;
		Game.input.OnUpdateTouch += OnUpdateTouch;
		Game.input.OnEndTouch += OnEndTouch;
	}

	void OnDestroy() {
		Game.input.OnStartTouch -= OnStartTouch;
		Game.input.OnUpdateTouch -= OnUpdateTouch;
		Game.input.OnEndTouch -= OnEndTouch;
	}

	void OnStartTouch(TouchReference touchRef) {
		if (touchRef.ignoreInput) return;

		// The body is kinematic so MovePosition drives it directly, and because CanBeGrabbed
		// rejects kinematic bodies, touch bodies are never grabbed themselves.
		GameObject touchRigibodyObj = new GameObject("touch-rigibody", new System.Type[]{typeof(Rigidbody2D), typeof(DrawGizmo), typeof(PhysicsGrabObject)});
		touchRigibodyObj.GetComponent<Rigidbody2D>().isKinematic = true;
		touchRigibodyObj.transform.parent = transform;
		touchRigibodyObj.transform.position = Get2DIntersectPos((Vector3)touchRef.position, cam);
		// Add throws on a key that is already present, so each touch start must be followed by its
		// end before the same reference starts again.
		grabObjectsDict.Add(touchRef, touchRigibodyObj.GetComponent<PhysicsGrabObject>());
	}

	void OnEndTouch(TouchReference touchRef) {
		if (!grabObjectsDict.ContainsKey(touchRef)) return;

		if (grabObjectsDict[touchRef]) {
			grabObjectsDict[touchRef].SendReleaseEvent();
			Destroy(grabObjectsDict[touchRef].gameObject);
		}
		grabObjectsDict.Remove(touchRef);
	}

	void OnUpdateTouch (TouchReference touchRef) {
		if (touchRef.ignoreInput) {
			OnEndTouch(touchRef);
			return;
		}

		Vector2 goalPos = Get2DIntersectPos((Vector3)touchRef.position, cam);
		Vector2 lastPos = goalPos;
		// lastPos is the world position of the grabbed anchor on the held body; with nothing
		// grabbed it equals the goal, so the body moves straight to the finger.
		if (grabObjectsDict[touchRef].joint && grabObjectsDict[touchRef].joint.connectedBody) lastPos = grabObjectsDict[touchRef].joint.connectedBody.transform.TransformPoint(grabObjectsDict[touchRef].joint.connectedAnchor);

		// Example: with the anchor at (0,0) and the finger at (3,4), the offset of length 5 is
		// clamped to 1, giving (0.6,0.8), so the touch body leads the anchor by at most one unit.
		Vector3 moveTowardsVector = lastPos + Vector2.ClampMagnitude(goalPos-lastPos, maxForceDistance);

		// noHorizontalForce pins the target's x to the anchor's, so the spring only pulls
		// vertically.
		if (grabObjectsDict[touchRef].settings && grabObjectsDict[touchRef].settings.noHorizontalForce) {
			moveTowardsVector.x = lastPos.x;
		}

		grabObjectsDict[touchRef].GetComponent<Rigidbody2D>().MovePosition(moveTowardsVector);
	}

	public static Rigidbody2D OverlapCircle (Vector3 worldPos, float radius) {
		Collider2D[] hits = Physics2D.OverlapCircleAll(worldPos, radius);
		Array.Sort(hits, delegate(Collider2D x, Collider2D y) {
			return x.transform.position.z.CompareTo(y.transform.position.z);
		});

		for (int i = 0; i < hits.Length; i++) {
			if (CanBeGrabbed(hits[i].attachedRigidbody)) {
				return hits[i].attachedRigidbody;
			}
		}
		return null;
	}
	public static Rigidbody2D Overlap (Vector3 worldPos) {
		Collider2D[] hits = Physics2D.OverlapPointAll(worldPos);
		// Colliders are tried in ascending z, and the first one with a grabbable rigidbody wins.
		Array.Sort(hits, delegate(Collider2D x, Collider2D y) {
			return x.transform.position.z.CompareTo(y.transform.position.z);
		});

		for (int i = 0; i < hits.Length; i++) {
			if (CanBeGrabbed(hits[i].attachedRigidbody)) {
				return hits[i].attachedRigidbody;
			}
		}

		// If no collider contains the exact point, circles of growing radius are tried: r =
		// Lerp(0.02, 0.1, i/4) gives 0.02, 0.04, 0.06, 0.08 and 0.1.
		const int maxChecksCount = 5;
		const float radius = 0.1f;
		
		for (int i = 0; i < maxChecksCount; i++) {
			float r = Mathf.Lerp(radius / maxChecksCount, radius, Mathf.InverseLerp(0, maxChecksCount - 1, i));
			Rigidbody2D rb = OverlapCircle(worldPos, r);
			if (rb) return rb;
		}

		return null;
	}

	public static Vector2 Get2DIntersectPos(Vector3 screenPos, Camera activeCamera) {
		// The position is where the camera ray meets a 2D collider; the debug lines draw a small
		// cross there in the Scene view.
		RaycastHit2D hit = Physics2D.GetRayIntersection(activeCamera.ScreenPointToRay(screenPos));

		// debug lines
		Debug.DrawLine(hit.point, (Vector3)hit.point + Vector3.right);
		Debug.DrawLine(hit.point, (Vector3)hit.point + Vector3.up);
		Debug.DrawLine(hit.point, (Vector3)hit.point + Vector3.left);
		Debug.DrawLine(hit.point, (Vector3)hit.point + Vector3.down);

		return hit.point;
	}

	public static bool CanBeGrabbed (Rigidbody2D rb) {
		if (!rb) return false;
		if (rb.isKinematic) return false;

		PhysicsGrabSettings physGrabSettings = rb.GetComponent<PhysicsGrabSettings>();
		if (physGrabSettings && physGrabSettings.ignore) return false;

		return true;
	}
}
