// Replacement for the Bezier spline component the cable uses: linear or Bezier points, measured by Build, walked by distance.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BezierSplineComponent : MonoBehaviour
{
	public BaseSpline Spline = new BaseSpline();
}

/// <summary>
/// Points in the component's local space. Segment i runs from point i to point i + 1 as a cubic Bezier; a Bezier
/// point's handles (relative to it) are its controls, a Linear point is its own control. Build samples each segment
/// StepCount times; the iterator walks by the measured distance whatever ReparamType says.
/// </summary>
[Serializable]
public class BaseSpline
{
	public enum SplineReparamType { None, EquidistantPoints, Distance }
	public enum SplinePointType { Linear, Bezier }

	[Serializable]
	public class SplinePoint
	{
		public Vector3 m_point, m_prevctrl, m_nextctrl;
		public SplinePointType m_type;
	}

	public class SplineIterator
	{
		readonly BaseSpline spline;
		float distance;
		internal SplineIterator(BaseSpline spline) { this.spline = spline; }
		public void Iterate(float distance) { this.distance += distance; }
		public Vector3 GetPosition() => spline.PositionAt(distance);
	}

	public List<SplinePoint> m_points = new List<SplinePoint>();
	public SplineReparamType ReparamType;
	public int StepCount = 10;
	readonly List<Vector3> samples = new List<Vector3>();
	readonly List<float> distances = new List<float>();

	public float Length { get; private set; }
	public int GetPointCount() => m_points.Count;
	public SplineIterator GetIterator() => new SplineIterator(this);
	public void RemoveAllPoints() => m_points.Clear();

	public void AppendPoint(Vector3 point, SplinePointType type, Vector3 prevctrl, Vector3 nextctrl)
	{
		m_points.Add(new SplinePoint { m_point = point, m_type = type, m_prevctrl = prevctrl, m_nextctrl = nextctrl });
	}

	public void Build()
	{
		samples.Clear();
		distances.Clear();
		int steps = Math.Max(1, StepCount);
		for (int i = 0; i < m_points.Count; i++)
		{
			if (i == 0) { samples.Add(m_points[0].m_point); distances.Add(0); continue; }
			SplinePoint a = m_points[i - 1], b = m_points[i];
			Vector3 c1 = a.m_type == SplinePointType.Bezier ? a.m_point + a.m_nextctrl : a.m_point;
			Vector3 c2 = b.m_type == SplinePointType.Bezier ? b.m_point + b.m_prevctrl : b.m_point;
			for (int s = 1; s <= steps; s++)
			{
				float t = (float)s / steps, u = 1 - t;
				Vector3 p = u * u * u * a.m_point + 3 * u * u * t * c1 + 3 * u * t * t * c2 + t * t * t * b.m_point;
				distances.Add(distances[distances.Count - 1] + Vector3.Distance(samples[samples.Count - 1], p));
				samples.Add(p);
			}
		}
		Length = distances.Count > 0 ? distances[distances.Count - 1] : 0;
	}

	Vector3 PositionAt(float d)
	{
		if (samples.Count == 0) return Vector3.zero;
		int i = 1;
		while (i < samples.Count - 1 && distances[i] < d) i++;
		if (i >= samples.Count) return samples[0];
		float span = distances[i] - distances[i - 1];
		return Vector3.Lerp(samples[i - 1], samples[i], span > 0 ? (d - distances[i - 1]) / span : 1);
	}
}
