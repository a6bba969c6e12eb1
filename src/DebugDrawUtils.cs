using UnityEngine;

/// <summary>
/// Debug lines given in screen pixels, drawn in the world through Camera.main. Nothing without a main camera.
/// </summary>
public static class DebugDrawUtils
{
	public static void DrawScreenLine(Vector2 from, Vector2 to, Color color)
	{
		Camera cam = Camera.main;
		if (!cam) return;
		Debug.DrawLine(cam.ScreenToWorldPoint(from), cam.ScreenToWorldPoint(to), color);
	}

	public static void DrawScreenRay(Vector2 from, Vector2 dir, Color color)
	{
		DrawScreenLine(from, from + dir, color);
	}

	public static void DrawScreenRect(Rect rect, Color color)
	{
		Vector2 a = rect.min, b = new Vector2(rect.xMax, rect.yMin), c = rect.max, d = new Vector2(rect.xMin, rect.yMax);
		DrawScreenLine(a, b, color);
		DrawScreenLine(b, c, color);
		DrawScreenLine(c, d, color);
		DrawScreenLine(d, a, color);
	}
}
