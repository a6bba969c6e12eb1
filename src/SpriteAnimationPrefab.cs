using UnityEngine;

/// <summary>
/// Sits on the root of a puppet animation's prefab. While its instance is shown the object's
/// screen rect comes from spriteRenderersForBounds. End() hands control back to the animation
/// controller, which removes the instance and finishes the animation.
/// </summary>
public class SpriteAnimationPrefab : MonoBehaviour {

	public SpriteRenderer[] spriteRenderersForBounds;

	// Set by the controller that shows this instance.
	internal System.Action onEnd;

	bool ended;

	public void End() {
		// Only the first call counts.
		if(ended) {
			return;
		}
		ended = true;
		if(onEnd != null) {
			onEnd();
		}
	}
}
