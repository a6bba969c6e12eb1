using UnityEngine;

/// <summary>
/// Screen-space helpers for sprite renderers. Rects are in screen pixels from the bottom left,
/// as Input.mousePosition is.
/// </summary>
public static class SpriteUtils {

	public static Rect GetScreenRect(SpriteRenderer renderer, Camera cam) {
		Bounds b = renderer.bounds;
		Vector3 a = cam.WorldToScreenPoint(b.min);
		Vector3 c = cam.WorldToScreenPoint(b.max);
		return Rect.MinMaxRect(Mathf.Min(a.x, c.x), Mathf.Min(a.y, c.y), Mathf.Max(a.x, c.x), Mathf.Max(a.y, c.y));
	}

	/// <summary>
	/// The rect enclosing every renderer given; an empty rect when there is none.
	/// </summary>
	public static Rect GetScreenRect(SpriteRenderer[] renderers, Camera cam) {
		Rect rect = new Rect();
		bool any = false;
		for(int i = 0; i < renderers.Length; i++) {
			if(!renderers[i]) {
				continue;
			}
			Rect r = GetScreenRect(renderers[i], cam);
			rect = any ? Rect.MinMaxRect(Mathf.Min(rect.xMin, r.xMin), Mathf.Min(rect.yMin, r.yMin), Mathf.Max(rect.xMax, r.xMax), Mathf.Max(rect.yMax, r.yMax)) : r;
			any = true;
		}
		return rect;
	}

	/// <summary>
	/// True when any part of the rect is on a screen of that size; touching an edge counts.
	/// </summary>
	public static bool IsPixelRectVisible(Rect rect, float width, float height) {
		return rect.xMax >= 0 && rect.xMin <= width && rect.yMax >= 0 && rect.yMin <= height;
	}

	/// <summary>
	/// The strip beside the rect on that side, out to the screen's edge, over the full screen
	/// height, so a tap anywhere on that side of the rect counts (StupsWaitState's leave tap).
	/// </summary>
	public static Rect GetRect(RectExtensionType type, Rect rect) {
		if(type == RectExtensionType.LEFT) {
			return new Rect(0, 0, Mathf.Max(0, rect.xMin), Screen.height);
		}
		return new Rect(rect.xMax, 0, Mathf.Max(0, Screen.width - rect.xMax), Screen.height);
	}

	/// <summary>
	/// How far a whole play of the animation moves its object, unflipped. Puppet animations
	/// have no frames and so no offset.
	/// </summary>
	public static Vector3 GetAddedWorldOffsets(SpriteAnimation anim) {
		Vector3 offset = Vector3.zero;
		for(int i = 0; i < anim.frames.Count; i++) {
			offset += (Vector3)anim.frames[i].worldOffset;
		}
		return offset;
	}
}
