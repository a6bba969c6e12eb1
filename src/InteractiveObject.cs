/*
 * Base component for animated scene objects. Awake finds a queued sprite animation controller and
 * renderer among its children. While enabled, it advances the animation on each global frame tick
 * and may destroy itself when off screen. Animation events and finishes come back through the
 * controller's events. Properties turn the renderer's flip state into a facing direction and
 * predict the facing and world offset once the queued animations have played.
 */
using UnityEngine;

public class InteractiveObject : MonoBehaviour {
	
	public bool destroyWhenInvisible;
	public bool destroyAfterQueueEnd;
	
	internal SpriteAnimationControllerQueued animationController;
	internal SpriteAnimationRenderer animationRenderer;

	public Vector3 cameraFollowOffset = Vector3.zero;
	
	//	bounds
	public Rect screenRect {
		get {
			if(animationRenderer.activePrefabInstance) {
				return SpriteUtils.GetScreenRect(animationRenderer.activePrefabInstance.spriteRenderersForBounds, Camera.main);
			}
			return SpriteUtils.GetScreenRect(animationRenderer.mainRenderer, Camera.main);
		}
	}
	
	//	renderer
	public bool isFlipped {
		get {
			return animationRenderer.isFlipped;
		}
		set {
			animationRenderer.isFlipped = value;
		}
	}
	
	//	visibility
	public bool isVisible {
		// The main renderer's rect must be visible, and the shadow's rect too when a shadow
		// renderer exists.
		get {
			return SpriteUtils.IsPixelRectVisible(SpriteUtils.GetScreenRect(animationRenderer.mainRenderer, Camera.main), Screen.width, Screen.height) && (!animationRenderer.shadowRenderer || SpriteUtils.IsPixelRectVisible(SpriteUtils.GetScreenRect(animationRenderer.shadowRenderer, Camera.main), Screen.width, Screen.height));
		}
	}

	//	direction
	public Direction lookDir {
		// An unflipped sprite faces left, and flipped means facing right.
		get {
			return animationRenderer.isFlipped ? Direction.Right : Direction.Left;
		}
		set {
			animationRenderer.isFlipped = value == Direction.Right;
		}
	}
	
	public Direction backDir {
		get {
			return lookDir == Direction.Right ? Direction.Left : Direction.Right;
		}
	}
	
	public Vector3 lookDirVector {
		get {
			return lookDir == Direction.Right ? Vector3.right : Vector3.left;
		}
	}
	
		//	sorting
	public int sortingOrder {
		get {
			// Reads the first SpriteRenderer including inactive ones, while the setter changes
			// only active renderers.
			return gameObject.GetComponentInChildrenIncludeInactive<SpriteRenderer>().sortingOrder;
		}
		set {
			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
			for(int i = 0; i < sprites.Length; i++) {
				sprites[i].sortingOrder = value;
			}
		}
	}
	
	public bool IsBusy {
		get {
			if(animationController.animQueue.Count > 0) {
				return true;
			}
			return false;
		}
	}
	
	public string currentAction {
		get {
			if(animationController && animationController.currentAnim) {
				return animationController.currentAnim.name;
			}
			return string.Empty;
		}
	}
	
	public string queueEndAction {
		get {
			if(animationController.animQueue.Count > 0) {
				// Last queued animation name, else the current animation, else an empty string.
				return animationController.animQueue[animationController.animQueue.Count - 1];
			}
			else if(animationController.currentAnim) {
				return animationController.currentAnim.name;
			}
			return string.Empty;
		}
	}
	
	public Direction queueEndLookDir {
		get {
			// Each animation with flipDirectionAtEnd, current or queued, toggles the result. Two
			// flipping animations cancel out and leave lookDir.
			bool flip = false;
			if(animationController.currentAnim && animationController.currentAnim.flipDirectionAtEnd) {
				flip = !flip;
			}
			for(int i = 0; i < animationController.animQueue.Count; i++) {
				if(Scene.animationManager.GetAnimationByName(animationController.animQueue[i]).flipDirectionAtEnd) {
					flip = !flip;
				}
			}
			if(flip) {
				return backDir;
			}
			return lookDir;
		}
	}
	
	
	/// <summary>
	/// Must run before OnEnable, which subscribes to animationController. Overrides need to call
	/// the base method.
	/// </summary>
	protected virtual void Awake() {
		animationRenderer = GetComponentInChildren<SpriteAnimationRenderer>();
		animationController = GetComponentInChildren<SpriteAnimationControllerQueued>();
	}
	
	protected virtual void Start() {
		
	}

	protected virtual void LateUpdate () {
		
	}

	protected virtual void OnDestroy() {
		
	}
	
	protected virtual void OnEnable() {
		// Subscribes to a static event, and OnDisable removes the same handlers, so a disabled
		// object receives no ticks.
		FrameTickManager.OnFrameTick += OnFrameTick;
		animationController.OnAnimationEvent += OnAnimationEvent;
		animationController.OnAnimationFinished += OnAnimationFinished;
	}
	
	protected virtual void OnDisable() {
		FrameTickManager.OnFrameTick -= OnFrameTick;
		animationController.OnAnimationEvent -= OnAnimationEvent;
		animationController.OnAnimationFinished -= OnAnimationFinished;
	}
	
	protected virtual void OnAnimationEvent(string eventName) {
		// An "invert" event in an animation toggles the main camera's colour inversion.
		if(eventName == "invert") {
			Scene.mainCamera.Invert();
		}
	}
	
	void OnAnimationFinished(string anim) {
		// Destroys the object only once the queue is empty after an animation finishes.
		if(destroyAfterQueueEnd && !animationController.HasAnimationsInQueue()) {
			Destroy(gameObject);
		}
	}
	
	void OnFrameTick () {
		
		if(!enabled || !gameObject.activeInHierarchy) {
			return;
		}
		
		if(!isVisible && destroyWhenInvisible) {
			// Destroy takes effect at the end of the frame, so UpdateAnimation below still runs
			// this tick.
			Destroy(gameObject);
		}
		
		animationController.UpdateAnimation();
	}
	
	public void StartActionImmediately(string animName) {
		animationController.PlayImmediately(animName);
	}
	
	public void StartActionImmediately(string animName, System.Action onFinish) {
		animationController.PlayImmediately(animName, onFinish);
	}
	
	public void QueueAction(string animName) {
		animationController.AddToQueue(animName);
	}
	
	public void QueueAction(string animName, System.Action onFinish) {
		animationController.AddToQueue(animName, onFinish);
	}
	
	public void ClearQueue() {
		animationController.ClearQueue();
	}
	
	public Vector3 GetQueuedAnimWorldOffset() {
		Vector2 offset = animationController.GetQueuedAnimWorldOffset();
		// Mirrors x when flipped and leaves z at 0. An offset of (2,1) on a flipped object gives
		// (-2,1,0).
		return (Vector2)new Vector2(offset.x * (isFlipped ? -1 : 1), offset.y);
	}
	
	public Vector3 GetAnimWorldOffset(params string[] animNames) {
		Vector3 offset = Vector3.zero;
		for(int i = 0; i < animNames.Length; i++) {
			// Sums the offsets of all named animations before mirroring.
			offset += SpriteUtils.GetAddedWorldOffsets(Scene.animationManager.GetAnimationByName(animNames[i]));
		}
		return (Vector2)new Vector2(offset.x * (isFlipped ? -1 : 1), offset.y);
	}

}
