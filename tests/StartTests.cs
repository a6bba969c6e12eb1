/*
 * Checks booting and the single Game. Booting from scene 0 must end in "scene" with exactly one
 * Game, whose statics point at its own components. A second Game made beside the first must remove
 * itself. Reloading the game scene while a Game survives loads must leave only that one.
 */
using UnityEngine;
using Xunit;

public class StartTests : TestBase
{
	[Fact]
	public void BootLoadsTheGameSceneMakesOneGameAndQuitsOnTheRefusedCheck()
	{
		// Loads boot scene 0 and runs 100 frames. The refused check is expected to request a quit,
		// and the boot object must be gone afterwards.
		Program.RegisterScenes();
		Host.LoadScene(0);
		Assert.Equal(0, Application.loadedLevel);
		Host.Run(100);
		Assert.Equal("scene", Application.loadedLevelName);
		Game game = Object.FindObjectOfType<Game>();
		Assert.Single(Object.FindObjectsOfType<Game>());
		Assert.Same(game, Game.instance);
		Assert.Same(game.GetComponent<SceneLoader>(), Game.sceneLoader);
		Assert.Same(game.GetComponent<InputManager>(), Game.input);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.True(Host.quitRequested);
		Assert.True(Game.isQuitting);
		Assert.False(Object.FindObjectOfType<EnsureGameInstance>());
	}

	[Fact]
	public void ASecondGameRemovesItselfAndKeepsTheFirstOnesStatics()
	{
		Game first = MakeGame();
		Game second = MakeGame();
		Frames();
		Assert.True(first);
		Assert.False(second);
		Assert.Same(first, Game.instance);
		Assert.Same(first.GetComponent<InputManager>(), Game.input);
		Assert.Same(first.GetComponent<SceneLoader>(), Game.sceneLoader);
	}

	[Fact]
	public void TheGameSceneKeepsTheRunningGameInsteadOfMakingAnother()
	{
		Program.RegisterScenes();
		Host.LoadScene(1);
		Frames();
		Game game = Game.instance;
		// Kept across loads, this Game must stay the instance when scene 1 loads again.
		Object.DontDestroyOnLoad(game.gameObject);
		Host.LoadScene(1);
		Frames();
		Assert.Same(game, Game.instance);
		Assert.Single(Object.FindObjectsOfType<Game>());
	}
}
