using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sprite animations by name, one after another, on the object it sits on (the
/// InteractiveObject's root), shown through the SpriteAnimationRenderer on it or below it.
///
/// Timing: UpdateAnimation runs once per frame tick and plays exactly one frame: its sprite is
/// shown, its offset moves the object and its event is raised, all on that tick. The tick that
/// plays the last frame also finishes the animation. An animation that starts (PlayImmediately,
/// AddToQueue with nothing playing, or the next in the queue) shows its first frame on the
/// following tick, so every frame stays up for one tick and none is skipped. A puppet animation
/// shows its prefab as soon as it starts and plays no frames: it finishes when that prefab ends.
/// </summary>
public class SpriteAnimationControllerQueued : MonoBehaviour {

	public event Action<string> OnAnimationEvent;
	public event Action<string> OnAnimationFinished;
	public event Action OnPrefabEnd;

	// Names waiting after currentAnim, with the finish callback each was given.
	public List<string> animQueue = new List<string>();
	List<Action> finishQueue = new List<Action>();

	public SpriteAnimation currentAnim { get; private set; }
	Action onFinish;
	// The next frame of currentAnim to play.
	int frameIndex;
	// Counts starts, so a handler that starts another animation stops the old one's steps.
	int started;

	SpriteAnimationRenderer _animRenderer;
	SpriteAnimationRenderer animRenderer {
		get {
			if(!_animRenderer) {
				_animRenderer = GetComponentInChildren<SpriteAnimationRenderer>(true);
			}
			return _animRenderer;
		}
	}

	public void PlayImmediately(string animName) {
		PlayImmediately(animName, null);
	}

	/// <summary>
	/// Drops the queue and the current animation (whose callback is not called) and starts this one.
	/// </summary>
	public void PlayImmediately(string animName, Action onFinish) {
		SpriteAnimation anim = Scene.animationManager.GetAnimationByName(animName);
		ClearQueue();
		Play(anim, onFinish);
	}

	public void AddToQueue(string animName) {
		AddToQueue(animName, null);
	}

	public void AddToQueue(string animName, Action onFinish) {
		// Looked up now, so an unknown name fails at the caller.
		SpriteAnimation anim = Scene.animationManager.GetAnimationByName(animName);
		if(!currentAnim) {
			Play(anim, onFinish);
			return;
		}
		animQueue.Add(animName);
		finishQueue.Add(onFinish);
	}

	public void ClearQueue() {
		animQueue.Clear();
		finishQueue.Clear();
	}

	public bool HasAnimationsInQueue() {
		return animQueue.Count > 0;
	}

	/// <summary>
	/// How far the object still moves until the queue is played out: the frames of currentAnim not
	/// yet played plus every queued animation, unflipped (x as seen now: animations after a flip
	/// count mirrored). Right after PlayImmediately and AddToQueue this is the whole sequence, which
	/// callers subtract to start it where it ends at the object's placed position.
	/// </summary>
	public Vector2 GetQueuedAnimWorldOffset() {
		Vector2 offset = Vector2.zero;
		if(!currentAnim) {
			return offset;
		}
		for(int i = frameIndex; i < currentAnim.frames.Count; i++) {
			offset += currentAnim.frames[i].worldOffset;
		}
		float sign = currentAnim.flipDirectionAtEnd ? -1 : 1;
		for(int i = 0; i < animQueue.Count; i++) {
			SpriteAnimation anim = Scene.animationManager.GetAnimationByName(animQueue[i]);
			Vector2 o = SpriteUtils.GetAddedWorldOffsets(anim);
			offset += new Vector2(o.x * sign, o.y);
			if(anim.flipDirectionAtEnd) {
				sign = -sign;
			}
		}
		return offset;
	}

	/// <summary>
	/// One frame tick: plays the next frame; the tick of the last frame finishes the animation.
	/// </summary>
	public void UpdateAnimation() {
		if(!currentAnim || currentAnim.prefab) {
			return;
		}
		int start = started;
		if(frameIndex < currentAnim.frames.Count) {
			SpriteAnimation.Frame frame = currentAnim.frames[frameIndex++];
			transform.position += new Vector3(frame.worldOffset.x * (animRenderer.isFlipped ? -1 : 1), frame.worldOffset.y, 0);
			animRenderer.ShowFrame(frame.sprite);
			if(!string.IsNullOrEmpty(frame.eventName) && OnAnimationEvent != null) {
				OnAnimationEvent(frame.eventName);
			}
			if(start != started) {
				return;
			}
		}
		// An animation without frames finishes on its first tick.
		if(frameIndex >= currentAnim.frames.Count) {
			Finish();
		}
	}

	void Play(SpriteAnimation anim, Action callback) {
		started++;
		animRenderer.ClearPrefab();
		currentAnim = anim;
		onFinish = callback;
		frameIndex = 0;
		if(anim.prefab) {
			SpriteAnimationPrefab instance = animRenderer.ShowPrefab(anim.prefab);
			instance.onEnd = () => OnInstanceEnd(instance);
		}
	}

	void OnInstanceEnd(SpriteAnimationPrefab instance) {
		// An instance already replaced by another animation ends unheard.
		if(instance != animRenderer.activePrefabInstance) {
			return;
		}
		int start = started;
		if(OnPrefabEnd != null) {
			OnPrefabEnd();
		}
		if(start != started) {
			return;
		}
		animRenderer.ClearPrefab();
		Finish();
	}

	/// <summary>
	/// OnAnimationFinished, then the animation's own callback (once: a repeat doesn't call it
	/// again), then the flip, then the next queued animation or, with none, this one again. The
	/// handlers still see the finished one as currentAnim, unflipped; when one of them starts another
	/// animation, the finished one only flips.
	/// </summary>
	void Finish() {
		SpriteAnimation done = currentAnim;
		Action callback = onFinish;
		onFinish = null;
		int start = started;
		if(OnAnimationFinished != null) {
			OnAnimationFinished(done.name);
		}
		if(callback != null) {
			callback();
		}
		if(done.flipDirectionAtEnd) {
			animRenderer.isFlipped = !animRenderer.isFlipped;
		}
		if(start != started) {
			return;
		}
		if(animQueue.Count > 0) {
			string next = animQueue[0];
			Action nextFinish = finishQueue[0];
			animQueue.RemoveAt(0);
			finishQueue.RemoveAt(0);
			Play(Scene.animationManager.GetAnimationByName(next), nextFinish);
		}
		else {
			Play(done, null);
		}
	}
}
