/*
 * Controls the main camera. It follows a target transform in LateUpdate, sizes its orthographic
 * view from the screen-size class, scene scale and multipliers, and toggles a global colour
 * inversion. Setting maxScale, scaleMultiplier or sceneScale recomputes the size at once, as does
 * a ScreenManager resolution change. A target change either snaps or blends from the old position
 * over a one-second LeanTween value. ResetCamera runs on Awake and on each level load.
 */
using UnityEngine;
using System;

public class MainCamera : MonoBehaviour {

	private Camera _cam;
	public Camera cam {
		get {
			if(!_cam) {
				_cam = GetComponentInChildren<Camera>();
			}
			return _cam;
		}
	}
	
	/// <summary>
	/// Static, so the value is shared by every instance and survives scene loads until ResetCamera
	/// clears it.
	/// </summary>
	private static bool _isInverted;
	
	private float _maxScale;
	
	private float _scaleMultiplier = 1f;
	
	private float _sceneScale = 1f;

	public Vector2 worldSize {
		get {
			return new Vector2(cam.orthographicSize * 2f * cam.aspect, cam.orthographicSize * 2f);
		}
	}

	public Vector2 worldExtents {
		get {
			return new Vector2(cam.orthographicSize * cam.aspect, cam.orthographicSize);
		}
	}

	public enum FollowUpdateMode {
		FrameTick,
		LateUpdate
	};
	public FollowUpdateMode followUpdateMode;
	
	public event Action<bool> OnInverted;
	
	public AnimationCurve shakeStrengthCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	void OnLevelWasLoaded(int levelid) {
		ResetCamera();
	}
	
	void Awake () {
		ResetCamera();
	}
	
	void Start () {
		OnResolutionChanged();
		ScreenManager.OnResolutionChanged += OnResolutionChanged;
	}
	
	void OnDestroy () {
		// Clears the global shader value so inverted materials do not stay inverted after the
		// camera is gone.
		Shader.SetGlobalFloat("_Invert", 0f);
		ScreenManager.OnResolutionChanged -= OnResolutionChanged;
	}
	
	void OnEnable() {
		FrameTickManager.OnLateFrameTick += OnLateFrameTick;
	}
	
	void OnDisable() {
		FrameTickManager.OnLateFrameTick -= OnLateFrameTick;
	}
	
	void OnLateFrameTick() {
	}
	
	void LateUpdate() {
		transform.position = GetFollowTargetPos();
	}
	
	void OnResolutionChanged() {
		RefreshSize();
	}
	
	public void JumpToTarget() {
	}
	
	public void ResetPosition() {
		transform.position = new Vector3(0, 0, transform.position.z);
	}
	
	public void ResetCamera() {
		followTarget = null;
		isInverted = false;
		// Each scale setter refreshes the size at once, so the view is recomputed twice here.
		maxScale = 1;
		scaleMultiplier = 1;

		// A value of 1 means no blending, so the camera sits on the target directly.
		smoothTargetChangeLerp = 1f;

		JumpToTarget();
	}
	
	public bool isInverted {
		get {
			return _isInverted;
		}
		// Sets the background to black when inverted, sets _Invert to 1 or 0, and raises
		// OnInverted even if the value did not change.
		set {
			_isInverted = value;
			if(cam) {
				cam.backgroundColor = _isInverted ? Color.black : Color.white;
			}
			Shader.SetGlobalFloat("_Invert", _isInverted ? 1 : 0);
			if(OnInverted != null) {
				OnInverted(_isInverted);
			}
		}
	}
	
	[ContextMenu("Invert")]
	public void Invert() {
		isInverted = !isInverted;
	}
	
	public float maxScale {
		get {
			return _maxScale;
		}
		set {
			_maxScale = value;
			RefreshSize();
		}
	}
	
	public float scaleMultiplier {
		get {
			return _scaleMultiplier;
		}
		set {
			_scaleMultiplier = value;
			RefreshSize();
		}
	}
	
	public float sceneScale {
		get {
			return _sceneScale;
		}
		set {
			_sceneScale = value;
			RefreshSize();
		}
	}
	
	private void RefreshSize() {
		if(ScreenManager.IsSmallScreen) {
			// Size is 1 / min(maxScale, screen-class scale) * sceneScale / scaleMultiplier. For
			// example, maxScale 1, class scale 0.5, sceneScale 2 and multiplier 1 give 1 / 0.5 * 2
			// = 4.
			cam.orthographicSize = 1f / Mathf.Min(maxScale, ScreenManager.smallScreenScale) * sceneScale / scaleMultiplier;
		}
		else {
			cam.orthographicSize = 1f / Mathf.Min(maxScale, ScreenManager.bigScreenScale) * sceneScale / scaleMultiplier;
		}
	}

	public Transform followTarget { get; private set; }

	private Vector3 GetFollowTargetPos() {
		if(!followTarget) {
			return transform.position;
		}
		// The target keeps the camera's z and adds cameraFollowOffset when it has an
		// InteractiveObject. The result is then lerped from oldFollowTargetPos, and a factor of 1
		// lands exactly on the target.
		InteractiveObject interactiveObject = followTarget.GetComponent<InteractiveObject>();
		Vector3 cameraFollowOffset = Vector3.zero;
		if(interactiveObject) {
			cameraFollowOffset = interactiveObject.cameraFollowOffset;
		}
		Vector3 followTargetPosWithOffset = new Vector3(followTarget.position.x, followTarget.position.y, transform.position.z);
		followTargetPosWithOffset += cameraFollowOffset;

		return Vector3.Lerp(oldFollowTargetPos, followTargetPosWithOffset, smoothTargetChangeLerp);
	}

	private Vector3 GetFollowTargetPosWithoutOffset() {
		if(!followTarget) {
			return transform.position;
		}
		return new Vector3(followTarget.position.x, followTarget.position.y, transform.position.z);
	}

	public void SetFollowTarget(Transform target) {
		// Stops a running smooth change so it cannot write the lerp factor after it is set to 1.
		LeanTween.cancel(gameObject);
		followTarget = target;
		smoothTargetChangeLerp = 1f;
		transform.position = GetFollowTargetPos();
	}

	public void Shake(float strength) {
		cam.Shake(shakeStrengthCurve, new Vector2(strength, strength));
	}

	public void Shake() {
		Shake(0.2f);
	}
	
	private float smoothTargetChangeLerp = 1f;
	private Vector3 oldFollowTargetPos = Vector3.zero;
	public void SetFollowTargetSmooth(Transform target) {
		// Captures the current, possibly mid-blend, position. It stays fixed while the target side
		// is recomputed every LateUpdate, so a moving target is still followed.
		oldFollowTargetPos = GetFollowTargetPos();
		followTarget = target;
		LeanTween.cancel(gameObject);
		smoothTargetChangeLerp = 0;
		// Drives the blend factor from 0 to 1 over one second with cubic ease in and out.
		LeanTween.value(gameObject, (obj) => {
			smoothTargetChangeLerp = obj;
		}, 0, 1, 1).setEase(LeanTweenType.easeInOutCubic);
	}
}
