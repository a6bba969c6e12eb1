/*
 * Builds a physical cable between startItem and endItem and draws it as a spline. Awake samples
 * the authored spline into a chain of hinged segment bodies, hinges the two end items to the first
 * and last segments, then empties the spline. Every LateUpdate, RefreshLine refills the spline
 * from the segment positions plus a fixed Perlin wobble, and UpdateSound maps smoothed segment
 * speed, hinge force and contact count onto three looping sounds. cableItems is the state these
 * steps share; Awake indexes its first and last entries, so at least one segment must exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cable : MonoBehaviour
{
	public float itemLength = 0.5f;

	public float noiseScale = 0.5f;

	public float noiseAmplitude = 0.1f;

	/// <summary>
	/// The noiseScale the current noise table was built with; when noiseScale changes, RefreshLine
	/// rebuilds the table.
	/// </summary>
	private float noiseScaleInitialized = -1f;

	/// <summary>
	/// RefreshLine starts reading cableItems at this index, so this many entries at the front of
	/// the list are not drawn.
	/// </summary>
	public int ignoredPointCountAtEnd;

	/// <summary>
	/// This many entries before the last one in cableItems are not drawn; the last entry itself is
	/// always replaced by the visual end point.
	/// </summary>
	public int ignoredPointCountAtStart;

	public Transform overrideVisualStart;

	public Transform overrideVisualEnd;

	private Transform visualStart;

	private Transform visualEnd;

	private float[] noiseValues;

	public GameObject startItem;

	public GameObject endItem;

	public GameObject inbetweenItemPrefab;

	public float startTangentLength = 1f;

	public float endTangentLength = 1f;

	private GameObject ropeStart;

	private Vector3 ropeStartOffset;

	private BezierSplineComponent line;

	/// <summary>
	/// Set in Awake when an end body was already kinematic, so SetKinematic leaves that end alone.
	/// </summary>
	private bool startWasKinematic;

	private bool endWasKinematic;

	public SoundDefinition tensionSound;

	public SoundDefinition moveAirSound;

	public SoundDefinition dragSound;

	private AudioSource tensionSoundSource;

	private AudioSource moveAirSoundSource;

	private AudioSource dragSoundSource;

	private GameObject soundPosition;

	public List<CableItem> cableItems = new List<CableItem>();

	public bool startKinematic;

	public bool setLayerOfParent;

	private HingeJoint2D startItemJoint;

	private Transform _generatedContainer;

	/// <summary>
	/// Smoothed averages that UpdateSound eases toward each frame; they drive sound volume and
	/// pitch.
	/// </summary>
	private float avgMovement;

	private float avgReactionForce;

	/// <summary>
	/// Finds or creates the _Generated child that holds the segments and caches it, so the lookup
	/// happens once per instance.
	/// </summary>
	public Transform generatedContainer
	{
		get
		{
			if (!_generatedContainer)
			{
				Transform transform = base.transform.Find("_Generated");
				if ((bool)transform)
				{
					_generatedContainer = transform;
				}
				else
				{
					_generatedContainer = new GameObject("_Generated").transform;
					_generatedContainer.parent = base.transform;
				}
			}
			return _generatedContainer;
		}
	}

	private void Awake()
	{
		// The start item needs its hinge before segments are made, because CreateElement aims the
		// first segment from this joint's anchor.
		startItemJoint = startItem.GetComponent<HingeJoint2D>();
		if (!startItemJoint)
		{
			startItemJoint = startItem.AddComponent<HingeJoint2D>();
		}
		line = GetComponent<BezierSplineComponent>();
		// Equidistant reparameterisation with ten steps lets CreateInbetweens step by true
		// distance along the authored curve. The points are then removed because RefreshLine
		// rebuilds them from the segments every frame.
		line.Spline.ReparamType = BaseSpline.SplineReparamType.EquidistantPoints;
		line.Spline.StepCount = 10;
		line.Spline.Build();
		CreateInbetweens();
		line.Spline.ReparamType = BaseSpline.SplineReparamType.Distance;
		line.Spline.StepCount = 2;
		line.Spline.RemoveAllPoints();
		line.Spline.Build();
		HingeJoint2D hingeJoint2D = endItem.GetComponent<HingeJoint2D>();
		if (!hingeJoint2D)
		{
			hingeJoint2D = endItem.AddComponent<HingeJoint2D>();
		}
		// Both bodies take the end item's rotation while the hinge is connected, then the segment
		// gets its own rotation back, so the link is made at equal angles.
		float rotation = endItem.GetComponent<Rigidbody2D>().rotation;
		float rotation2 = cableItems[cableItems.Count - 1].rigidbody2D.rotation;
		endItem.GetComponent<Rigidbody2D>().rotation = rotation;
		cableItems[cableItems.Count - 1].rigidbody2D.rotation = rotation;
		hingeJoint2D.connectedBody = cableItems[cableItems.Count - 1].rigidbody2D;
		endItem.GetComponent<Rigidbody2D>().rotation = rotation;
		cableItems[cableItems.Count - 1].rigidbody2D.rotation = rotation2;
		// The same equal-angle connection for the start item and the first segment.
		float rotation3 = startItem.GetComponent<Rigidbody2D>().rotation;
		float rotation4 = cableItems[0].rigidbody2D.rotation;
		startItem.GetComponent<Rigidbody2D>().rotation = rotation3;
		cableItems[0].rigidbody2D.rotation = rotation3;
		startItemJoint.connectedBody = cableItems[0].rigidbody2D;
		// Pins the start joint to the first item's tail, its length back along its local x.
		startItemJoint.connectedAnchor = Vector3.left * cableItems[0].GetComponent<BoxCollider2D>().size.x;
		startItem.GetComponent<Rigidbody2D>().rotation = rotation3;
		cableItems[0].rigidbody2D.rotation = rotation4;
		CableEnd component = startItem.GetComponent<CableEnd>();
		if ((bool)component)
		{
			visualStart = component.visualConnectionPoint;
		}
		else
		{
			visualStart = startItem.transform;
		}
		CableEnd component2 = endItem.GetComponent<CableEnd>();
		if ((bool)component2)
		{
			visualEnd = component2.visualConnectionPoint;
		}
		else
		{
			visualEnd = endItem.transform;
		}
		if (endItem.GetComponent<Rigidbody2D>().isKinematic)
		{
			endWasKinematic = true;
		}
		if (startItem.GetComponent<Rigidbody2D>().isKinematic)
		{
			startWasKinematic = true;
		}
		// startKinematic freezes the whole chain until SetKinematic(false) is called, for example
		// from the context menu.
		if (startKinematic)
		{
			SetKinematic(kinematic: true);
		}
		// Draws the line once so it is right before the first LateUpdate.
		RefreshLine();
	}

	private void OnEnable()
	{
		// A child object kept halfway between the end items carries all three sounds; UpdateSound
		// moves it every frame.
		soundPosition = new GameObject();
		soundPosition.transform.parent = base.transform;
		dragSoundSource = dragSound.Play(soundPosition, 0f, 1f);
		moveAirSoundSource = moveAirSound.Play(soundPosition, 0f, 1f);
		tensionSoundSource = tensionSound.Play(soundPosition, 0f, 1f);
		UpdateSound();
	}

	private void OnDisable()
	{
		if ((bool)moveAirSoundSource)
		{
			Object.Destroy(moveAirSoundSource.gameObject);
		}
		if ((bool)tensionSoundSource)
		{
			Object.Destroy(tensionSoundSource.gameObject);
		}
		if ((bool)dragSoundSource)
		{
			Object.Destroy(dragSoundSource.gameObject);
		}
	}

	private void LateUpdate()
	{
		RefreshLine();
		UpdateSound();
	}

	private void UpdateSound()
	{
		soundPosition.transform.position = Vector3.Lerp(startItem.transform.position, endItem.transform.position, 0.5f);
		float num = 0f;
		float num2 = 0f;
		float num3 = 0f;
		// Sums the segment speeds and the hinge reaction forces, using 0.2 as the time step, and
		// counts the segments touching something.
		for (int i = 0; i < cableItems.Count; i++)
		{
			num += cableItems[i].rigidbody2D.velocity.magnitude;
			if ((bool)cableItems[i].hingeJoint2D)
			{
				num2 += cableItems[i].hingeJoint2D.GetReactionForce(0.2f).magnitude;
			}
			if (cableItems[i].isColliding)
			{
				num3 += 1f;
			}
		}
		num /= (float)cableItems.Count;
		// Divided by Count-1, the number of segments that keep a hinge to a previous segment;
		// Max(1, …) stops a one-segment cable from dividing by zero.
		num2 /= Mathf.Max(1f, cableItems.Count - 1);
		// Eases toward the new averages at a rate of five per second; at 60 fps each frame covers
		// about 8% of the gap, which softens brief spikes.
		avgMovement = Mathf.Lerp(avgMovement, num, Time.deltaTime * 5f);
		avgReactionForce = Mathf.Lerp(avgReactionForce, num2, Time.deltaTime * 5f);
		if ((bool)dragSoundSource)
		{
			// The drag sound needs both speed and contact. With avgMovement 5 and 2 colliding
			// segments, volume is 0.5 × 0.5 = 0.25 and pitch is 1.25.
			dragSoundSource.volume = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(0f, 10f, avgMovement)) * Mathf.InverseLerp(0f, 4f, num3);
			dragSoundSource.pitch = Mathf.Lerp(0.5f, 2f, Mathf.InverseLerp(0f, 10f, avgMovement));
		}
		if ((bool)moveAirSoundSource)
		{
			// The air sound peaks at volume 0.1 once avgMovement reaches 20.
			moveAirSoundSource.volume = Mathf.Lerp(0f, 0.1f, Mathf.InverseLerp(0f, 20f, avgMovement));
			moveAirSoundSource.pitch = Mathf.Lerp(0.5f, 1.5f, Mathf.InverseLerp(0f, 20f, avgMovement));
		}
		if ((bool)tensionSoundSource)
		{
			// Tension is silent below a smoothed force of 120. At 160, volume is 0.25 and pitch
			// 1.0; at 200 they reach 0.5 and 1.5.
			tensionSoundSource.volume = Mathf.Lerp(0f, 0.5f, Mathf.InverseLerp(120f, 200f, avgReactionForce));
			tensionSoundSource.pitch = Mathf.Lerp(0.5f, 1.5f, Mathf.InverseLerp(120f, 200f, avgReactionForce));
		}
	}

	public void RefreshLine()
	{
		if (!line)
		{
			line = GetComponent<BezierSplineComponent>();
		}
		// The point count is the drawn segments plus the two visual ends. With 10 segments and
		// nothing ignored there are 11 points: point 0 is the start, points 1–9 are segments 0–8,
		// and point 10 is the end.
		int num = cableItems.Count - 1 - ignoredPointCountAtEnd - ignoredPointCountAtStart + 2;
		// Grows the spline to the needed count; points are only ever appended here.
		while (line.Spline.GetPointCount() < num)
		{
			line.Spline.AppendPoint(Vector3.zero, BaseSpline.SplinePointType.Linear, Vector3.zero, Vector3.zero);
		}
		for (int i = 0; i < cableItems.Count - 1 - ignoredPointCountAtStart - ignoredPointCountAtEnd; i++)
		{
			// Segment positions are stored in the line's local space.
			line.Spline.m_points[i + 1].m_point = line.transform.InverseTransformPoint(((Component)cableItems[i + ignoredPointCountAtEnd]).transform.position);
			line.Spline.m_points[i + 1].m_type = BaseSpline.SplinePointType.Linear;
		}
		Vector3 vector = ((!overrideVisualStart) ? visualStart.position : overrideVisualStart.position);
		Vector3 vector2 = ((!overrideVisualStart) ? visualStart.right : overrideVisualStart.right);
		line.Spline.m_points[0].m_point = line.transform.InverseTransformPoint(vector);
		line.Spline.m_points[0].m_type = BaseSpline.SplinePointType.Bezier;
		// The start point leaves along its visual transform's right axis, scaled by
		// startTangentLength.
		line.Spline.m_points[0].m_nextctrl = vector2 * startTangentLength;
		// When items are skipped, the first drawn segment becomes a Bezier point. Its outgoing
		// handle aims at the next point and its incoming handle is half as long, which rounds the
		// turn toward the start end.
		if (ignoredPointCountAtEnd > 0)
		{
			Vector3 b = line.Spline.m_points[ignoredPointCountAtEnd + 1].m_point - line.Spline.m_points[ignoredPointCountAtEnd].m_point;
			line.Spline.m_points[ignoredPointCountAtEnd].m_type = BaseSpline.SplinePointType.Bezier;
			line.Spline.m_points[ignoredPointCountAtEnd].m_nextctrl = b * startTangentLength;
			line.Spline.m_points[ignoredPointCountAtEnd].m_prevctrl = -b * startTangentLength * 0.5f;
		}
		Vector3 vector3 = ((!overrideVisualEnd) ? visualEnd.position : overrideVisualEnd.position);
		Vector3 vector4 = ((!overrideVisualEnd) ? visualEnd.right : overrideVisualEnd.right);
		line.Spline.m_points[num - 1].m_point = line.transform.InverseTransformPoint(vector3);
		line.Spline.m_points[num - 1].m_type = BaseSpline.SplinePointType.Bezier;
		// The end point's incoming handle follows the visual end's right axis, scaled by
		// endTangentLength.
		line.Spline.m_points[num - 1].m_prevctrl = vector4 * endTangentLength;
		// Mirrors the start case: the last drawn segment gets a handle pointing away from the
		// point before it.
		if (ignoredPointCountAtStart > 0)
		{
			Vector3 b2 = line.Spline.m_points[num - 1 - ignoredPointCountAtStart - 1].m_point - line.Spline.m_points[num - 1 - ignoredPointCountAtStart].m_point;
			line.Spline.m_points[num - 1 - ignoredPointCountAtStart].m_type = BaseSpline.SplinePointType.Bezier;
			line.Spline.m_points[num - 1 - ignoredPointCountAtStart].m_nextctrl = -b2 * endTangentLength;
			line.Spline.m_points[num - 1 - ignoredPointCountAtStart].m_prevctrl = b2 * endTangentLength * 0.5f;
		}
		// Built once here, so the noise pass below reads the Length and control vectors of the new
		// points.
		line.Spline.Build();
		// The table is rebuilt only when the point count or noiseScale changes, so the wobble
		// keeps its shape instead of flickering each frame.
		if (noiseValues == null || noiseValues.Length != line.Spline.m_points.Count || noiseScale != noiseScaleInitialized)
		{
			// The int overload returns 0 to 99; this shifts each table to a different part of the
			// Perlin field.
			float num2 = Random.Range(0, 100);
			noiseValues = new float[line.Spline.m_points.Count];
			for (int j = 0; j < noiseValues.Length; j++)
			{
				float value = Mathf.InverseLerp(0f, noiseValues.Length - 1, j);
				// Samples span noiseScale × Length noise units, so a 10-unit line with scale 0.5
				// covers 5 units of the field. Each result is then mapped from 0..1 to -1..1.
				noiseValues[j] = Mathf.PerlinNoise(value * noiseScale * line.Spline.Length + num2, 0f);
				noiseValues[j] = Mathf.Lerp(-1f, 1f, noiseValues[j]);
			}
			noiseScaleInitialized = noiseScale;
		}
		// Only interior points are nudged, perpendicular to their outgoing handle in the XY plane;
		// the ends stay on their anchors. Those points are reset from the segments on every call,
		// so the offset never accumulates.
		for (int k = 0; k < num - 2; k++)
		{
			line.Spline.m_points[k + 1].m_point += Vector3.Cross(line.Spline.m_points[k + 1].m_nextctrl, Vector3.forward).normalized * noiseValues[k] * noiseAmplitude;
		}
		line.Spline.Build();
	}

	public void ClearInbetweens()
	{
		// Destroys the container and every segment under it at once, rather than at the end of the
		// frame.
		Object.DestroyImmediate(generatedContainer.gameObject);
	}

	public void CreateInbetweens()
	{
		CableItem cableItem = null;
		BezierSplineComponent component = GetComponent<BezierSplineComponent>();
		BaseSpline.SplineIterator iterator = component.Spline.GetIterator();
		// The count rounds down and the step spreads the remainder, so length 5.2 with itemLength
		// 0.5 gives 10 segments of 0.52. A spline shorter than itemLength yields no segments.
		int num = Mathf.FloorToInt(component.Spline.Length / itemLength);
		float num2 = component.Spline.Length / (float)num;
		for (int i = 0; i < num; i++)
		{
			// Each segment sits at the far end of its step, so its collider and hinge reach back
			// toward the previous segment.
			iterator.Iterate(num2);
			cableItem = CreateElement("CableItem " + (i + 1), cableItem, iterator.GetPosition(), num2);
			cableItems.Add(cableItem);
		}
	}

	private CableItem CreateElement(string itemName, CableItem previousItem, Vector3 localPosition, float length)
	{
		GameObject obj = Object.Instantiate(inbetweenItemPrefab);
		obj.name = itemName;
		obj.transform.parent = generatedContainer;
		if (setLayerOfParent)
		{
			obj.layer = base.gameObject.layer;
		}
		// The iterator gives a position in this object's local space, which is converted to world
		// space here.
		obj.transform.position = base.transform.TransformPoint(localPosition);
		if ((bool)previousItem)
		{
			Vector3 vector = obj.transform.position - previousItem.transform.position;
			// Aims the segment's x axis from the previous segment to itself; 57.29578 converts
			// radians to degrees, so an offset of (0, 1) gives 90°.
			float z = Mathf.Atan2(vector.y, vector.x) * 57.29578f;
			obj.transform.localRotation = Quaternion.Euler(0f, 0f, z);
			HingeJoint2D component = obj.GetComponent<HingeJoint2D>();
			// Anchors the hinge at the segment's tail, one length back along local x, which is
			// where the previous segment's origin lies.
			component.anchor = Vector3.left * length;
			component.connectedBody = previousItem.rigidbody2D;
		}
		else
		{
			// The first segment aims from the start item's hinge anchor and loses its own hinge,
			// because the start item's joint connects to it instead.
			Vector3 vector2 = obj.transform.position - startItemJoint.transform.TransformPoint(startItemJoint.anchor);
			float z2 = Mathf.Atan2(vector2.y, vector2.x) * 57.29578f;
			obj.transform.localRotation = Quaternion.Euler(0f, 0f, z2);
			HingeJoint2D component2 = obj.GetComponent<HingeJoint2D>();
			if ((bool)component2)
			{
				Object.Destroy(component2);
			}
		}
		BoxCollider2D component3 = obj.GetComponent<BoxCollider2D>();
		// The box is one segment long and is offset back by half that length, so it ends at the
		// segment's origin.
		component3.size = new Vector2(length, component3.size.y);
		component3.offset = new Vector2((0f - length) / 2f, 0f);
		return obj.GetComponent<CableItem>();
	}

	[ContextMenu("Set Not Kinematic")]
	private void SetNotKinematic()
	{
		SetKinematic(kinematic: false);
	}

	/// <summary>
	/// Switches every segment body, plus each end body that was not kinematic when Awake ran.
	/// </summary>
	public void SetKinematic(bool kinematic)
	{
		for (int i = 0; i < cableItems.Count; i++)
		{
			((Component)cableItems[i]).GetComponent<Rigidbody2D>().isKinematic = kinematic;
		}
		if (!startWasKinematic)
		{
			startItem.GetComponent<Rigidbody2D>().isKinematic = kinematic;
		}
		if (!endWasKinematic)
		{
			endItem.GetComponent<Rigidbody2D>().isKinematic = kinematic;
		}
	}
}
