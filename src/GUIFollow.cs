/*
 * Every LateUpdate, and in edit mode, moves the chosen anchor edges of this RectTransform to the
 * target's screen position, normalized to the main camera's pixel rect, so the element tracks a
 * world object.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class GUIFollow : MonoBehaviour
{
	public Camera cam;

	public Transform target;

	private Canvas canvas;

	public bool followTop;

	public bool followBottom;

	public bool followLeft;

	public bool followRight;

	private void Awake()
	{
	}

	private void OnEnable()
	{
		UpdatePosition();
	}
	
	private void LateUpdate()
	{
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		if (target == null || Camera.main == null)
			return;

		if (canvas == null)
		{
			canvas = GetComponentInParent<Canvas>();
		}
		if (cam == null)
		{
			cam = Camera.main;
		}

		var rt = GetComponent<RectTransform>();
		// E.g. a target at pixel (480, 270) in a 960x540 rect gives norm (0.5, 0.5).
		var norm = Rect.PointToNormalized(Camera.main.pixelRect, RectTransformUtility.WorldToScreenPoint(cam, target.position));
		// Edges whose flag is off keep their current anchor value.
		rt.anchorMax = new Vector2(
			followRight ? norm.x : rt.anchorMax.x,
			followTop ? norm.y : rt.anchorMax.y
		);
		rt.anchorMin = new Vector2(
			followLeft ? norm.x : rt.anchorMin.x,
			followBottom ? norm.y : rt.anchorMin.y
		);
	}
}
