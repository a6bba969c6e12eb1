// Replacement for the LeanTween tweening library: value tweens with linear or easeInOutCubic easing, cancel, updated every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeInOutCubic }

public class LTDescr
{
	internal GameObject gameObject;
	internal Action<float> callback;
	internal float from, to, time, passed;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal bool realTime, done;

	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
	/// <summary>True counts real time instead of scaled time.</summary>
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { realTime = useEstimatedTime; return this; }
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	static LeanTween()
	{
		World.EngineUpdate += Update;
		World.Reset += tweens.Clear;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		var t = new LTDescr { gameObject = gameObject, callback = callOnUpdate, from = from, to = to, time = time };
		tweens.Add(t);
		return t;
	}

	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr t in tweens)
			if (t.gameObject == gameObject) t.done = true;
		tweens.RemoveAll(t => t.done);
	}

	/// <summary>Each frame: a tween whose object is gone is dropped; the others get their eased value, the last one exactly `to`.</summary>
	static void Update()
	{
		foreach (LTDescr t in tweens.ToArray())
		{
			if (t.done) continue;
			if (!t.gameObject) { t.done = true; continue; }
			t.passed += t.realTime ? Time.unscaledDeltaTime : Time.deltaTime;
			float r = t.time > 0 ? Mathf.Clamp01(t.passed / t.time) : 1;
			if (r >= 1) t.done = true;
			if (t.ease == LeanTweenType.easeInOutCubic) r = r < 0.5f ? 4 * r * r * r : 1 - (2 - 2 * r) * (2 - 2 * r) * (2 - 2 * r) / 2;
			t.callback(t.done ? t.to : t.from + (t.to - t.from) * r);
		}
		tweens.RemoveAll(t => t.done);
	}
}
