using UnityEngine;

public static class GeometryUtils
{
	/// <summary>
	/// Whether the segment from a to b touches the rect (an end inside counts). Clips the segment against the
	/// rect's four sides (Liang-Barsky).
	/// </summary>
	public static bool LineCrossesRect(Vector2 a, Vector2 b, Rect rect)
	{
		Vector2 d = b - a;
		float[] p = { -d.x, d.x, -d.y, d.y };
		float[] q = { a.x - rect.xMin, rect.xMax - a.x, a.y - rect.yMin, rect.yMax - a.y };
		float t0 = 0f, t1 = 1f;
		for (int i = 0; i < 4; i++)
		{
			if (p[i] == 0f)
			{
				if (q[i] < 0f) return false;
			}
			else if (p[i] < 0f)
			{
				t0 = Mathf.Max(t0, q[i] / p[i]);
			}
			else
			{
				t1 = Mathf.Min(t1, q[i] / p[i]);
			}
		}
		return t0 <= t1;
	}
}
