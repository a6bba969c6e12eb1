/*
 * Swaps a sprite to mirror a Clickable: the down sprite while pressed, the toggle-on sprite for a
 * switched-on toggle, and the up sprite otherwise. It refreshes on enable and whenever the
 * Clickable fires onDown, onRelease or onToggle.
 */
using UnityEngine;

public class ClickableSpriteRenderer : MonoBehaviour 
{
	public Clickable source;

	public SpriteRenderer spriteRenderer;

	public Sprite downSprite;
	public Sprite toggleOnSprite;
	public Sprite upSprite;

	public int lastState = 0;

	void Reset()
	{
		this.source = GetComponent<Clickable> ();
		this.spriteRenderer = GetComponent<SpriteRenderer> ();
	}

	void OnEnable()
	{
		UpdateSprite ();
	}

	void Awake()
	{
		// Without an up sprite, the sprite shown at Awake is used.
		if (!this.upSprite) 
		{
			this.upSprite = this.spriteRenderer.sprite;
		}
		// Listeners added here are removed again in OnDestroy.
		this.source.onDown.AddListener (this.UpdateSprite);
		this.source.onRelease.AddListener (this.UpdateSprite);
		this.source.onToggle.AddListener (this.UpdateSprite);
	}

	void OnDestroy()
	{
		this.source.onDown.RemoveListener (this.UpdateSprite);
		this.source.onRelease.RemoveListener (this.UpdateSprite);
		this.source.onToggle.RemoveListener (this.UpdateSprite);
	}

	private void UpdateSprite()
	{
		this.spriteRenderer.sprite = this.upSprite;
		// Down takes priority over toggle, so a toggled-on switch shows downSprite while it is
		// held.
		this.spriteRenderer.sprite = source.isDown ? downSprite : 
			source.isToggleSwitch && source.toggleOn ? toggleOnSprite : upSprite;
	}

	public void Shake()
	{
		this.Shake (Scene.mainCamera.shakeStrengthCurve, new Vector2(0.2f, 0));
	}
}
