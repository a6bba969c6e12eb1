// The start: does the host's part for the game's scripts and no more. It registers the boot scene and the game
// scene, boots the player and runs frames until the player quits, then prints what happened.
using System;
using UnityEngine;

public static class Program
{
	/// <summary>Registers scene 0 (the boot scene, holding Startup) and scene 1, "scene", holding what the game scene
	/// needs up to the Game: EnsureGameInstance with a Game prefab of SceneLoader, InputManager, FrameTickManager and
	/// Game.</summary>
	public static void RegisterScenes()
	{
		GameObject gamePrefab = Host.Prefab(() => new GameObject("Game",
			typeof(SceneLoader), typeof(InputManager), typeof(FrameTickManager), typeof(Game)));
		Host.RegisterScene(0, "boot", () => new GameObject("Startup", typeof(Startup)));
		Host.RegisterScene(1, "scene", () =>
		{
			var ensure = new GameObject("EnsureGameInstance");
			ensure.AddComponent<EnsureGameInstance>().gamePrefab = gamePrefab;
		});
	}

	public static int Main()
	{
		Host.Reset();
		Host.echoLog = true;
		RegisterScenes();
		Host.LoadScene(0);
		Console.WriteLine("Booted: " + Application.loadedLevelName);
		int frames = Host.Run(600);
		Console.WriteLine("Loaded: " + Application.loadedLevelName);
		Console.WriteLine("Games: " + UnityEngine.Object.FindObjectsOfType<Game>().Length
			+ ", sceneLoader set: " + (bool)Game.sceneLoader + ", input set: " + (bool)Game.input);
		Console.WriteLine(Host.quitRequested
			? "The player quit after " + frames + " frames: the integrity check (Application.genuine) refused."
			: "The player still runs after " + frames + " frames.");
		return 0;
	}
}
