using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public static class UnityExtensions
{
	public static void DelayedAction(this MonoBehaviour behaviour, float delay, Action action)
	{
		behaviour.StartCoroutine(RunAfter(new WaitForSeconds(delay), action));
	}

	public static void DelayedActionOneFrame(this MonoBehaviour behaviour, Action action)
	{
		behaviour.StartCoroutine(RunAfter(null, action));
	}

	public static void DoActionAtEndOfFrame(this MonoBehaviour behaviour, Action action)
	{
		behaviour.StartCoroutine(RunAfter(new WaitForEndOfFrame(), action));
	}

	static IEnumerator RunAfter(object wait, Action action)
	{
		yield return wait;
		action();
	}

	public static void SetActiveWithCheck(this GameObject gameObject, bool active)
	{
		if (gameObject.activeSelf != active)
		{
			gameObject.SetActive(active);
		}
	}

	public static T GetComponentInChildrenIncludeInactive<T>(this GameObject gameObject)
	{
		return gameObject.GetComponentInChildren<T>(true);
	}

	public static T[] GetComponentsImplementing<T>(this GameObject gameObject) where T : class
	{
		return gameObject.GetComponents<Component>().OfType<T>().ToArray();
	}

	/// <summary>
	/// Offsets the transform's localPosition by strength times the curve, in a random direction each frame, over
	/// the curve's time span, then takes the offset back. Runs on the component if it is a MonoBehaviour, else on the
	/// nearest MonoBehaviour of its object or its parents (none: no shake).
	/// </summary>
	public static void Shake(this Component component, AnimationCurve curve, Vector2 strength)
	{
		MonoBehaviour runner = component as MonoBehaviour ?? component.GetComponentInParent<MonoBehaviour>();
		if (runner)
		{
			runner.StartCoroutine(ShakeRoutine(component.transform, curve, strength));
		}
	}

	static IEnumerator ShakeRoutine(Transform transform, AnimationCurve curve, Vector2 strength)
	{
		// Only the shake's own offset is added and taken back, so a move by anyone else meanwhile is kept.
		Vector3 rest = transform.localPosition, set = rest, offset = Vector3.zero;
		float end = curve.keys.Length > 0 ? curve.keys[curve.keys.Length - 1].time : 0;
		for (float t = curve.keys.Length > 0 ? curve.keys[0].time : 0; t < end; t += Time.deltaTime)
		{
			if (transform.localPosition != set)
			{
				rest = transform.localPosition - offset;
			}
			Vector2 dir = UnityEngine.Random.insideUnitCircle;
			offset = new Vector3(dir.x * strength.x, dir.y * strength.y, 0) * curve.Evaluate(t);
			transform.localPosition = set = rest + offset;
			yield return null;
		}
		transform.localPosition = transform.localPosition == set ? rest : transform.localPosition - offset;
	}
}
