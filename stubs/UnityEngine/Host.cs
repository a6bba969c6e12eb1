// The host's part (not Unity API): what the Unity player does around the game's scripts. It resets the world,
// registers scenes and resources, sets input and screen, and steps frames or runs until the player quits.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Prints Debug output to the console as it is logged.</summary>
		public static bool echoLog { get => Debug.echo; set => Debug.echo = value; }
		public static IReadOnlyList<string> log => Debug.log;
		public static IReadOnlyList<string> openedUrls => Application.openedUrls;
		public static bool quitRequested => World.quitRequested;

		/// <summary>Destroys every object and clears time, input, screen, scenes, resources and prefs.</summary>
		public static void Reset() => World.ResetAll();

		public static void RegisterScene(int index, string name, Action build) =>
			World.scenes[index] = new KeyValuePair<string, Action>(name, build);

		public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

		/// <summary>Loads a scene at once, as the player does with the first scene at boot.</summary>
		public static void LoadScene(int index)
		{
			World.RequestLoad(index);
			World.LoadNow();
		}

		/// <summary>Everything created inside is a prefab asset: no messages, not found, copied by Instantiate.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			World.makingAsset = true;
			try { return build(); }
			finally { World.makingAsset = false; }
		}

		public static void SetScreen(int width, int height, float dpi = 0)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.dpi = dpi;
		}

		public static void SetMouse(Vector2 position) => Input.hostMouse = position;
		public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
		public static void SetMousePresent(bool present) => Input.mousePresent = present;
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) Input.hostKeys.Add(key); else Input.hostKeys.Remove(key);
		}
		public static void SetTouch(int fingerId, Vector2 position) => Input.hostTouches[fingerId] = position;
		/// <summary>The touch shows as Ended for one frame, then is gone.</summary>
		public static void EndTouch(int fingerId) => Input.hostEnded.Add(fingerId);

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) World.Step();
		}

		public static void StepSeconds(float realSeconds) => Step(Mathf.Max(1, Mathf.RoundToInt(realSeconds / World.frameDeltaReal)));

		/// <summary>Runs frames until the player has quit, at most maxFrames; returns the frames run.</summary>
		public static int Run(int maxFrames)
		{
			int n = 0;
			while (!World.quit && n < maxFrames) { World.Step(); n++; }
			return n;
		}
	}
}
