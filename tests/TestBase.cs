using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Every test starts from a reset world: the host is reset and the game's statics return to their
/// initial values, as at a fresh start of the player.</summary>
public abstract class TestBase
{
	protected TestBase()
	{
		Host.Reset();
		foreach (Type t in typeof(Game).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			t.TypeInitializer?.Invoke(null, null);
		}
	}

	/// <summary>The Game object as the game scene's prefab holds it; its Awake sets the statics, then the refused
	/// integrity check asks to quit, and the test goes on behind it.</summary>
	protected static Game MakeGame() =>
		new GameObject("Game", typeof(SceneLoader), typeof(InputManager), typeof(FrameTickManager), typeof(Game)).GetComponent<Game>();

	/// <summary>A main camera (tagged "MainCamera") at z -10, orthographic size 5, with the game's MainCamera.</summary>
	protected static MainCamera MakeCamera()
	{
		var go = new GameObject("Main Camera", typeof(Camera));
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 0, -10);
		go.GetComponent<Camera>().orthographicSize = 5;
		return go.AddComponent<MainCamera>();
	}

	protected static void Frames(int n = 1) => Host.Step(n);

	protected static void PressKey(KeyCode key)
	{
		Host.SetKey(key, true);
		Host.Step();
		Host.SetKey(key, false);
		Host.Step();
	}

	/// <summary>Mouse down at a screen point for one frame, then up.</summary>
	protected static void Click(Vector2 screen)
	{
		Host.SetMouse(screen);
		Host.SetMouseButton(0, true);
		Host.Step();
		Host.SetMouseButton(0, false);
		Host.Step();
	}

	/// <summary>The screen point of a world position through the main camera.</summary>
	protected static Vector2 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);
}
