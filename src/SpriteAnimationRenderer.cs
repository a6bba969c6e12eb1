using UnityEngine;

/// <summary>
/// Shows what the animation controller plays: a frame's sprite on mainRenderer, its shadow on
/// shadowRenderer and its additional sprite on pinRenderer, or a puppet prefab's instance. An
/// unflipped sprite faces left; isFlipped mirrors the sprite, the pin's offset and angle and the
/// prefab instance, and shows the shadow's mirrored variant.
/// </summary>
public class SpriteAnimationRenderer : MonoBehaviour {

	public SpriteRenderer mainRenderer;
	public SpriteRenderer shadowRenderer;
	public SpriteRenderer pinRenderer;

	public SpriteAnimationPrefab activePrefabInstance { get; private set; }

	bool flipped;
	CompoundSprite frame;

	public bool isFlipped {
		get {
			return flipped;
		}
		set {
			flipped = value;
			ShowFrame(frame);
		}
	}

	/// <summary>
	/// Null shows nothing, as while a puppet prefab is shown.
	/// </summary>
	internal void ShowFrame(CompoundSprite sprite) {
		frame = sprite;
		float sign = flipped ? -1 : 1;
		if(mainRenderer) {
			mainRenderer.sprite = sprite ? sprite.sprite : null;
			mainRenderer.flipX = flipped;
		}
		if(shadowRenderer) {
			shadowRenderer.sprite = sprite ? (flipped ? sprite.shadowSpriteMirrored : sprite.shadowSprite) : null;
		}
		if(pinRenderer) {
			pinRenderer.sprite = sprite ? sprite.additionalSprite : null;
			pinRenderer.flipX = flipped;
			if(sprite) {
				Vector3 origin = mainRenderer ? mainRenderer.transform.position : transform.position;
				pinRenderer.transform.position = origin + new Vector3(sprite.secondaryPivotOffset.x * sign, sprite.secondaryPivotOffset.y, 0);
				pinRenderer.transform.rotation = Quaternion.Euler(0, 0, sprite.secondaryPivotAngle * sign);
			}
		}
		if(activePrefabInstance) {
			Vector3 scale = activePrefabInstance.transform.localScale;
			activePrefabInstance.transform.localScale = new Vector3(Mathf.Abs(scale.x) * sign, scale.y, scale.z);
		}
	}

	/// <summary>
	/// Puts an instance of the prefab under this object, in place of the frames.
	/// </summary>
	internal SpriteAnimationPrefab ShowPrefab(GameObject prefab) {
		ClearPrefab();
		GameObject go = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
		go.transform.parent = transform;
		activePrefabInstance = go.GetComponent<SpriteAnimationPrefab>();
		ShowFrame(null);
		return activePrefabInstance;
	}

	internal void ClearPrefab() {
		if(activePrefabInstance) {
			Destroy(activePrefabInstance.gameObject);
		}
		activePrefabInstance = null;
	}
}
