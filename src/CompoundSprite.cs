/*
 * Data asset pairing a sprite with shadow, mirrored shadow and additional sprites, plus a
 * secondary pivot.
 */
using UnityEngine;

public class CompoundSprite : ScriptableObject
{
	public Sprite sprite;

	public Sprite shadowSprite;

	public Sprite shadowSpriteMirrored;

	public Sprite additionalSprite;

	public Vector2 secondaryPivotOffset;

	public float secondaryPivotAngle;
}
