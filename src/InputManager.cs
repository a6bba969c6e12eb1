/*
 * Merges touches and the left mouse button into TouchReference records keyed by finger id, with
 * the mouse under id -1. Each Update first ends records whose finger is gone or whose touch ended.
 * It then starts or updates a record for each current touch, and handles the mouse only while no
 * touch is down, raising OnStartTouch, OnUpdateTouch and OnEndTouch. Records ended in an Update
 * stay in removedTouches until the next one, which is how ContainsClick sees releases. Other
 * components poll the live records through the Contains and CheckSwipe methods, which skip records
 * flagged ignoreInput.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InputManager : MonoBehaviour {
	
	/// <summary>
	/// Mouse position at the previous start or update, because the mouse delta is computed here by
	/// hand.
	/// </summary>
	private Vector3 lastMousePos;
	/// <summary>
	/// Scales the swipe speed threshold in IsSwipe. With a screen 1000 px high and an orthographic
	/// size of 5 the threshold is 1000 / 5 * 0.5 = 100 px/s.
	/// </summary>
	private float swipeThresholdNormalized = 0.5f;
	
	public bool inputEnabled = true;

	/// <summary>
	/// Kept in step with the keys of touchRefs, in creation order. Every add and remove goes
	/// through StartTouch, StartMouse or EndTouch.
	/// </summary>
	public List<int> fingerIds = new List<int>();
	private Dictionary<int, TouchReference> touchRefs = new Dictionary<int, TouchReference>();
	/// <summary>
	/// Records ended during the current Update. The list is cleared at the start of the next
	/// Update, so a release is visible to queries for one frame.
	/// </summary>
	private List<TouchReference> removedTouches = new List<TouchReference>();
	private List<int> idsToRemove = new List<int>();
	/// <summary>
	/// Seconds spent with no live record. Any held touch or mouse press resets it to 0.
	/// </summary>
	public float noInputTime { get; private set; }
	public bool mouseOver { get; private set; }

	public int touchCount {
		get {
			return fingerIds.Count;
		}
	}

	public event Action<TouchReference> OnStartTouch;
	public event Action<TouchReference> OnUpdateTouch;
	public event Action<TouchReference> OnEndTouch;

	public TouchReference GetTouchReference(int fingerId) {
		if(touchRefs.ContainsKey(fingerId)) {
			return touchRefs[fingerId];
		}
		return null;
	}

	/// <summary>
	/// Flags held and just-released records so every query skips them for the rest of their life.
	/// Records started later take ignoreInput from inputEnabled instead.
	/// </summary>
	public void ReleaseAllInput() {
		for(int i = 0; i < fingerIds.Count; i++) {
			TouchReference t = touchRefs[fingerIds[i]];
			t.ignoreInput = true;
		}
		for(int i = 0; i < removedTouches.Count; i++) {
			removedTouches[i].ignoreInput = true;
		}
	}

	void Update () {
		// Reset here and set again by ShowMouseOver during the queries other scripts make this
		// frame.
		mouseOver = false;
		idsToRemove.Clear();
		removedTouches.Clear();

		for(int i = 0; i < fingerIds.Count; i++) {
			// The mouse record is skipped here and ended by the mouse block below.
			if(fingerIds[i] != -1) {
				bool hasFinger = false;
				for(int j = 0; j < Input.touchCount; j++) {
					if(Input.GetTouch(j).fingerId == touchRefs[fingerIds[i]].fingerId) {
						hasFinger = true;
						break;
					}
				}
				// A touch flagged ended by UpdateTouch is removed one Update later, so it stays
				// live for one frame with ended set.
				if(!hasFinger || touchRefs[fingerIds[i]].ended) {
					idsToRemove.Add(fingerIds[i]);
				}
			}
		}
		// Removal runs in a second pass because EndTouch removes entries from fingerIds.
		for(int i = 0; i < idsToRemove.Count; i++) {
			EndTouch(idsToRemove[i]);
		}

		for(int i = 0; i < Input.touchCount; i++){
			Touch t = Input.GetTouch(i);
			//	START TOUCH
			if(!touchRefs.ContainsKey(t.fingerId)){
				StartTouch(t);
			}
			//	UPDATE TOUCH
			else if(fingerIds.Contains(t.fingerId)) {
				UpdateTouch(t.fingerId, t);
			}
		}

		//	Handle Mouse Input
		//	kind of a hack when releasing a touch the mouse might already be down :/

		//	no devices are touching the screen, so we can use the mouse
		if(Input.touchCount == 0) {
			//	START MOUSE
			if(Input.GetMouseButtonDown(0) && !fingerIds.Contains(-1)) {
				StartMouse();
			}
			//	UPDATE MOUSE
			else if(fingerIds.Contains(-1)) {
				UpdateMouse();
			}
			//	END MOUSE
			if(fingerIds.Contains(-1) && !Input.GetMouseButton(0)) {
				EndMouse();
			}
		}
		//	a touch device is touching the screen, end the mouse if it exists
		else if(fingerIds.Contains(-1)) {
			EndMouse();
		}

		if(touchRefs.Count == 0) {
			noInputTime += Time.deltaTime;
		} else {
			noInputTime = 0;
		}

	}

	void StartTouch(Touch t) {
		TouchReference tr = new TouchReference();
		touchRefs.Add(t.fingerId, tr);
		fingerIds.Add(t.fingerId);
		tr.fingerId = t.fingerId;
		tr.startPosition = t.position;
		tr.position = t.position;
		tr.startTime = Time.time;
		tr.justStarted = true;
		// Read only once, at start. A touch begun while input is disabled stays ignored after
		// input is enabled again.
		tr.ignoreInput = !inputEnabled;
		if(OnStartTouch != null) {
			OnStartTouch(tr);
		}
	}

	void StartMouse() {
		TouchReference tr = new TouchReference();
		touchRefs.Add(-1, tr);
		fingerIds.Add(-1);
		tr.fingerId = -1;
		tr.startPosition = Input.mousePosition;
		tr.position = Input.mousePosition;
		tr.startTime = Time.time;
		tr.justStarted = true;
		tr.ignoreInput = !inputEnabled;
		lastMousePos = Input.mousePosition;
		if(OnStartTouch != null) {
			OnStartTouch(tr);
		}
	}

	void EndMouse() {
		EndTouch(-1);
	}

	/// <summary>
	/// Sets ended, moves the record to removedTouches, drops it from both collections and only then
	/// raises OnEndTouch.
	/// </summary>
	void EndTouch(int fingerId) {
		TouchReference tr = touchRefs[fingerId];
		tr.ended = true;
		removedTouches.Add(tr);
		fingerIds.Remove(fingerId);
		touchRefs.Remove(fingerId);

		if(OnEndTouch != null) {
			OnEndTouch(tr);
		}
	}

	public void UpdateTouch(int fingerId, Touch touch) {
		TouchReference tr = touchRefs[fingerId];

		if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
			tr.ended = true;
		}
		// The delta is taken from the stored position, so overallDeltaPosition always sums to
		// position minus startPosition.
		tr.deltaPosition = touch.position - tr.position;
		tr.deltaTime = Time.deltaTime;
		tr.overallDeltaPosition += tr.deltaPosition;
		tr.overallDeltaTime += tr.deltaTime;
		tr.position = touch.position;
		tr.justStarted = false;
		
		if(OnUpdateTouch != null) {
			OnUpdateTouch(tr);
		}
	}

	public void UpdateMouse() {
		TouchReference tr = touchRefs[-1];
		// Input.mousePosition is a Vector3; the subtraction result is assigned to a Vector2 field,
		// which drops z.
		tr.deltaPosition = Input.mousePosition - lastMousePos;
		tr.overallDeltaPosition += tr.deltaPosition;
		tr.deltaTime = Time.deltaTime;
		tr.overallDeltaTime += tr.deltaTime;
		tr.position = Input.mousePosition;
		tr.justStarted = false;

		lastMousePos = Input.mousePosition;

		if(OnUpdateTouch != null) {
			OnUpdateTouch(tr);
		}
	}

	/// <summary>
	/// Debug drawing only: a green ray shows average speed scaled by 0.005 and a red line joins the
	/// start and current positions.
	/// </summary>
	void LateUpdate() {
		for(int i = 0; i < fingerIds.Count; i++) {
			if(touchRefs.ContainsKey(fingerIds[i])) {
				TouchReference tr = touchRefs[fingerIds[i]];
				DebugDrawUtils.DrawScreenRay(tr.position, tr.overallSpeed * 0.005f, Color.green);
				DebugDrawUtils.DrawScreenLine(tr.startPosition, tr.position, Color.red);
			}
		}
	}

	void ShowMouseOver(Rect rect) {
		if(rect.Contains(Input.mousePosition)) {
			mouseOver = true;
		}
	}

	/// <summary>
	/// With the full-screen rect in Out mode, a touch counts only once its current position lies
	/// outside the screen.
	/// </summary>
	public bool CheckSwipe(Vector3 swipeDir) {
		return CheckSwipe(swipeDir, new Rect(0, 0, Screen.width, Screen.height), SwipeMode.Out);
	}

	public bool CheckSwipe(Vector3 swipeDir, Rect rect, SwipeMode mode = SwipeMode.Out) {
		if(!inputEnabled) {
			return false;
		}

		for(int i = 0; i < fingerIds.Count; i++) {
			TouchReference tr = touchRefs[fingerIds[i]];
			if(tr.ignoreInput) continue;

			// Out needs the touch to have started inside the rect and to be outside now. OutOrOver
			// also accepts the start-to-current segment crossing the rect, as reported by
			// LineCrossesRect.
			bool outRect = rect.Contains(tr.startPosition) && !rect.Contains(tr.position);
			bool overRect = false;
			
			if(mode == SwipeMode.OutOrOver) {
				overRect = GeometryUtils.LineCrossesRect(tr.startPosition, tr.position, rect);
			}

			// && binds tighter than ||, so each mode is checked against its own condition.
			if(mode == SwipeMode.Out && outRect || mode == SwipeMode.OutOrOver && (outRect || overRect)) {
				if(IsSwipe(tr, swipeDir)) {
					// Marks the touch so it reports a swipe at most once and ContainsTouchUp
					// ignores it afterwards.
					tr.swiped = true;
					DebugDrawUtils.DrawScreenRect(rect, Color.green);
					return true;
				}
				else {
					DebugDrawUtils.DrawScreenRect(rect, Color.blue);
				}
			}
			else {
				DebugDrawUtils.DrawScreenRect(rect, Color.red);
			}
		}
		return false;
	}

	/// <summary>
	/// The caller's Vector3 direction becomes a Vector2 here, so its z is dropped before
	/// normalizing.
	/// </summary>
	private bool IsSwipe(TouchReference touchRef, Vector2 swipeDir) {
		swipeDir.Normalize();
		if(touchRef.swiped) {
			return false;
		}
		// The projection length has no sign, so the dot test makes sure the overall movement
		// points along swipeDir. For example, with swipeDir (1,0), a speed of (300,50) and a
		// threshold of 100, the projection is 300 and passes only if the x displacement is
		// positive.
		return Vector3.Project(touchRef.overallSpeed, swipeDir).magnitude > Screen.height / Camera.main.orthographicSize * swipeThresholdNormalized && Vector3.Dot(touchRef.overallDeltaPosition, swipeDir) > 0;
	}

	//	========================================
	//	CONTAINS
	//	========================================

	public bool ContainsTouch(Rect rect, bool showFeedback = true) {
		TouchReference tr;
		return ContainsTouch(rect, out tr, showFeedback);
	}
	
	/// <summary>
	/// Returns the first live, non-ignored record whose current position is inside the rect, and
	/// null otherwise.
	/// </summary>
	public bool ContainsTouch(Rect rect, out TouchReference touchRef, bool showFeedback = true) {
		if(!inputEnabled) {
			touchRef = null;
			return false;
		}

		if(showFeedback) {
			ShowMouseOver(rect);
		}

		for(int i = 0; i < fingerIds.Count; i++) {
			touchRef = touchRefs[fingerIds[i]];
			if(touchRef.ignoreInput) continue;
			if(rect.Contains(touchRef.position)) {
				DebugDrawUtils.DrawScreenRect(rect, Color.blue);
				return true;
			}
		}

		touchRef = null;
		return false;
	}

	public bool ContainsTouchDown(Rect rect, bool showFeedback = true) {
		TouchReference tr;
		return ContainsTouchDown(rect, out tr, showFeedback);
	}

	/// <summary>
	/// justStarted is cleared by the first update, which comes one Update later, so this matches
	/// only in the frame a touch begins.
	/// </summary>
	public bool ContainsTouchDown(Rect rect, out TouchReference touchRef, bool showFeedback = true) {
		if(!inputEnabled) {
			touchRef = null;
			return false;
		}

		if(showFeedback) {
			ShowMouseOver(rect);
		}
		
		for(int i = 0; i < fingerIds.Count; i++) {
			touchRef = touchRefs[fingerIds[i]];
			if(touchRef.ignoreInput) continue;
			if(rect.Contains(touchRef.position) && touchRef.justStarted) {
				DebugDrawUtils.DrawScreenRect(rect, Color.blue);
				return true;
			}
		}
		
		touchRef = null;
		return false;
	}

	public bool ContainsTouchUp(Rect rect, bool showFeedback = true) {
		TouchReference tr;
		return ContainsTouchUp(rect, out tr, showFeedback);
	}
	
	/// <summary>
	/// Matches a held touch inside the rect like ContainsTouch does, but excludes touches already
	/// used by a swipe.
	/// </summary>
	public bool ContainsTouchUp(Rect rect, out TouchReference touchRef, bool showFeedback = true) {
		if(!inputEnabled) {
			touchRef = null;
			return false;
		}

		if(showFeedback) {
			ShowMouseOver(rect);
		}
		
		for(int i = 0; i < fingerIds.Count; i++) {
			touchRef = touchRefs[fingerIds[i]];
			if(touchRef.ignoreInput) continue;
			if(!touchRef.swiped && rect.Contains(touchRef.position)) {
				DebugDrawUtils.DrawScreenRect(rect, Color.green);
				return true;
			}
		}
		
		touchRef = null;
		return false;
	}

	/// <summary>
	/// Looks only at records released in the latest Update, and needs both the start and the
	/// release point inside the rect.
	/// </summary>
	public bool ContainsClick(Rect rect, bool showFeedback = true) {
		if(!inputEnabled) {
			return false;
		}

		if(showFeedback) {
			ShowMouseOver(rect);
		}
		
		for(int i = 0; i < removedTouches.Count; i++) {
			TouchReference tr = removedTouches[i];
			if(tr.ignoreInput) continue;
			if(rect.Contains(tr.position) && rect.Contains(tr.startPosition)) {
				DebugDrawUtils.DrawScreenRect(rect, Color.blue);
				return true;
			}
		}

		return false;
	}
	
}

/// <summary>
/// Per-finger or mouse state, in screen pixels, shared by reference with every event handler and
/// query.
/// </summary>
public class TouchReference {
	public int fingerId;
	public Vector2 startPosition;
	public float startTime;
	public Vector2 deltaPosition;
	public Vector2 overallDeltaPosition;
	public float deltaTime;
	public float overallDeltaTime;
	public Vector2 position;
	public bool justStarted;
	public bool ended;
	public bool swiped;
	private Vector2 lastMousePos;

	/// <summary>
	/// Once set, every Contains and swipe query skips this record.
	/// </summary>
	public bool ignoreInput;

	/// <summary>
	/// Average velocity in pixels per second since startTime, measured against the current
	/// Time.time. It is zero in the start frame to avoid dividing by zero. For example, (200,0)
	/// after 0.5 s gives (400,0).
	/// </summary>
	public Vector2 overallSpeed {
		get {
			if((Time.time - startTime) < Mathf.Epsilon) {
				return Vector2.zero;
			}
			return overallDeltaPosition / (Time.time - startTime);
		}
	}
}
