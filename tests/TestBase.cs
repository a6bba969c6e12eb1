using System;
using System.Collections.Generic;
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
			if (t.TypeInitializer == null) continue;
			// Reflection runs a type initializer only once per process; an emitted call runs it again.
			var init = new System.Reflection.Emit.DynamicMethod("init", null, Type.EmptyTypes, t.Module, true);
			System.Reflection.Emit.ILGenerator il = init.GetILGenerator();
			il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
			il.Emit(System.Reflection.Emit.OpCodes.Ret);
			init.Invoke(null, null);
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

	/// <summary>The game scene's shared objects, as the scene holds them.</summary>
	protected sealed class GameScene
	{
		public Game game;
		public MainCamera camera;
		public AtmoManager atmo;
		public MusicPlayer music;
		public AnimationManager animations;
		public Scene scene;
		public ObjectFSM subScenes;
	}

	/// <summary>Loads "scene" as the player does (Awake held back until all objects exist): Game, main camera,
	/// atmosphere sources, music, character and animation managers and the Scene with its sub-scene FSM; build adds
	/// the test's own objects, usually sub-scenes made with AddSubScene.</summary>
	protected static GameScene LoadGameScene(Action<GameScene> build = null, params SpriteAnimation[] animations)
	{
		var s = new GameScene();
		Host.RegisterScene(1, "scene", () =>
		{
			s.game = MakeGame();
			s.camera = MakeCamera();
			var atmo = new GameObject("Atmo");
			AudioSource Source(string name)
			{
				var go = new GameObject(name, typeof(AudioSource));
				go.transform.parent = atmo.transform;
				var src = go.GetComponent<AudioSource>();
				src.clip = AudioClip.Create(name, 441000, 1, 44100, false);
				src.loop = true;
				src.volume = 0.8f;
				return src;
			}
			AudioSource inside = Source("inside"), outside = Source("outside"), night = Source("night"), birds = Source("birds");
			s.atmo = atmo.AddComponent<AtmoManager>();
			s.atmo.inside = inside; s.atmo.outside = outside; s.atmo.night = night; s.atmo.birds = birds;
			var music = new GameObject("Music", typeof(AudioSource));
			music.GetComponent<AudioSource>().clip = AudioClip.Create("music", 4410000, 1, 44100, false);
			s.music = music.AddComponent<MusicPlayer>();
			new GameObject("Characters", typeof(CharacterManager));
			s.animations = new GameObject("Animations").AddComponent<AnimationManager>();
			s.animations.allAnimations = animations;
			s.scene = new GameObject("Scene").AddComponent<Scene>();
			s.subScenes = new GameObject("SubScenes").AddComponent<ObjectFSM>();
			s.subScenes.transform.parent = s.scene.transform;
			s.scene.subSceneFsm = s.subScenes;
			s.scene.loadableScenes = new List<SubSceneState>();
			build?.Invoke(s);
		});
		Host.LoadScene(1);
		return s;
	}

	/// <summary>A sub-scene state under the scene's sub-scene FSM; loadable ones count for progress and the menu.</summary>
	protected static SubSceneState AddSubScene(GameScene s, string name, bool loadable = true)
	{
		var go = new GameObject(name);
		go.transform.parent = s.subScenes.transform;
		var state = go.AddComponent<SubSceneState>();
		state.endings = new List<SubSceneState.SceneEnd>();
		if (loadable) s.scene.loadableScenes.Add(state);
		return state;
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

	/// <summary>A mouse drag: press at from, move there in steps, hold settle frames, release.</summary>
	protected static void Drag(Vector2 from, Vector2 to, int steps = 20, int settle = 10)
	{
		Host.SetMouse(ScreenOf(from));
		Host.SetMouseButton(0, true);
		Frames(3);
		for (int i = 1; i <= steps; i++) { Host.SetMouse(ScreenOf(Vector2.Lerp(from, to, (float)i / steps))); Frames(); }
		Frames(settle);
		Host.SetMouseButton(0, false);
		Frames(2);
	}

	/// <summary>No message or coroutine of the game threw (the stand-in logs those, as Unity does).</summary>
	protected static void NoExceptions() => Assert.DoesNotContain(Host.log, l => l.StartsWith("Exception"));

	/// <summary>A male plug on a dynamic body, or a female socket on a kinematic one that is still offered.</summary>
	protected static Plug MakePlug(Rigidbody2D body, bool socket)
	{
		body.isKinematic = socket;
		body.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
		var p = body.gameObject.AddComponent<Plug>();
		p.type = socket ? Plug.PlugType.Female : Plug.PlugType.Male;
		p.direction = socket ? Plug.PlugDirection.Front : Plug.PlugDirection.Back;
		p.hideIfKinematic = false;
		return p;
	}

	/// <summary>The screen point of a world position through the main camera.</summary>
	protected static Vector2 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);
}
