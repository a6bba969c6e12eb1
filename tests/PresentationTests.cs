/*
 * Drives the camera, screen-size UI and sound components and checks what they produce. Each test
 * either builds its objects directly or loads the game scene. It then advances time with Frames
 * and Host.StepSeconds and changes the screen with Host.SetScreen between assertions, so the order
 * of steps inside a test matters. Guy and Sound build the follow targets and sound definitions
 * that several tests share.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PresentationTests : TestBase
{
	/// <summary>
	/// Follow and tween positions are floats that land near the expected point rather than exactly
	/// on it, so this passes within a distance of 0.001.
	/// </summary>
	static void Near(Vector3 want, Vector3 got) => Assert.True(Vector3.Distance(want, got) < 1e-3f, $"{want} != {got}");

	/// <summary>
	/// Builds a follow target whose InteractiveObject carries the camera offset; the follow tests
	/// expect the camera at position plus offset, with z at -10.
	/// </summary>
	static Transform Guy(Vector3 pos, Vector3 offset)
	{
		var io = new GameObject("guy", typeof(SpriteAnimationRenderer), typeof(SpriteAnimationControllerQueued), typeof(InteractiveObject)).GetComponent<InteractiveObject>();
		io.cameraFollowOffset = offset;
		io.transform.position = pos;
		return io.transform;
	}

	static SoundDefinition Sound(string name, SoundDefinition.SelectMode mode, params string[] clips)
	{
		var d = ScriptableObject.CreateInstance<SoundDefinition>();
		d.name = name;
		d.selectMode = mode;
		// Each clip is 4410 samples at 44100 Hz, so 0.1 s long; the half-pitch test further down
		// depends on that length.
		d.clips = clips.Select(c => AudioClip.Create(c, 4410, 1, 44100, false)).ToList();
		return d;
	}

	static string Clip(AudioSource s) => s.clip.name;

	[Fact]
	public void Camera_InvertsSizesFollowsShakesAndResetsOnLoad()
	{
		var g = LoadGameScene(s => new GameObject("Screen", typeof(ScreenManager)));
		Frames();
		MainCamera mc = g.camera;
		Camera cam = mc.cam;
		var told = new List<bool>();
		// Records every inversion notice, so the test can check that the two calls report true and
		// then false, in that order.
		mc.OnInverted += told.Add;
		mc.Invert();
		Assert.Equal((Color.black, 1f), (cam.backgroundColor, Shader.GetGlobalFloat("_Invert")));
		mc.Invert();
		Assert.Equal((Color.white, 0f), (cam.backgroundColor, Shader.GetGlobalFloat("_Invert")));
		Assert.Equal(new[] { true, false }, told);

		// Expected sizes in this block: 1/0.5555 (about 1.8) by default, 0.9 after sceneScale 2
		// and scaleMultiplier 4, 0.5 once the screen turns small, and 1 after maxScale drops to
		// 0.5.
		Assert.Equal(1 / 0.5555f, cam.orthographicSize, 3); // 768 px at the default 92 dpi: a big screen
		mc.sceneScale = 2;
		mc.scaleMultiplier = 4;
		Assert.Equal(0.9f, cam.orthographicSize, 3);
		Host.SetScreen(1080, 720, 400); // 1.8 inches high: small
		Frames();
		Assert.Equal(0.5f, cam.orthographicSize, 3);
		mc.maxScale = 0.5f;
		Assert.Equal(1f, cam.orthographicSize, 3);

		Transform a = Guy(new Vector3(3, 1, 0), new Vector3(0, 2, 0)), b = Guy(new Vector3(-5, 0, 0), new Vector3(1, 0, 0));
		mc.SetFollowTarget(a);
		// Camera position is target plus offset: (3,1,0) plus (0,2,0) gives (3,3,-10), and
		// SetFollowTarget snaps there at once, without a frame.
		Near(new Vector3(3, 3, -10), mc.transform.position);
		a.position = new Vector3(4, 1, 0);
		Frames();
		Near(new Vector3(4, 3, -10), mc.transform.position);
		// A smooth switch tweens toward (-5,0,0) plus (1,0,0), that is (-4,0,-10). It is still
		// between the two points at 0.5 s and has arrived by 1.05 s.
		mc.SetFollowTargetSmooth(b);
		Host.StepSeconds(0.5f);
		Assert.InRange(mc.transform.position.x, -3f, 3f);
		Host.StepSeconds(0.55f);
		Near(new Vector3(-4, 0, -10), mc.transform.position);

		// Shaking is checked only without a target, so any movement comes from the shake. After
		// 1.1 s the camera must be back exactly on its rest point.
		mc.SetFollowTarget(null);
		Vector3 rest = mc.transform.position;
		mc.Shake();
		Frames(2);
		Assert.NotEqual(rest, mc.transform.position);
		Host.StepSeconds(1.1f);
		Assert.Equal(rest, mc.transform.position);

		mc.Invert();
		mc.scaleMultiplier = 2;
		// Loading a level must reset inversion, the global _Invert value and the scale multiplier,
		// so the new scene's camera starts white at size 1.
		Application.LoadLevelAsync(1);
		Frames(2);
		Assert.False(Scene.mainCamera.isInverted);
		Assert.Equal((Color.white, 0f, 1f), (Scene.mainCamera.cam.backgroundColor, Shader.GetGlobalFloat("_Invert"), Scene.mainCamera.cam.orthographicSize));
	}

	[Fact]
	public void ScreenSizeUi_ScalesForBigAndSmallScreens_LabelFollowsTarget()
	{
		new GameObject("Screen", typeof(ScreenManager));
		var cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		// One canvas carries both the auto camera and the auto scale, so it picks up the tagged
		// main camera and scales by screen size.
		var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(AutoCanvasCamera), typeof(AutoCanvasScale)).GetComponent<Canvas>();
		// Creates a UI child of the canvas, with RectTransform put in front of the requested
		// components so each item is laid out as UI.
		GameObject Item(params System.Type[] types)
		{
			var go = new GameObject("item", types.Prepend(typeof(RectTransform)).ToArray());
			go.transform.parent = canvas.transform;
			return go;
		}
		var rect = Item(typeof(AutoRectScale)).transform;
		var text = Item(typeof(Text), typeof(AutoTextScale)).GetComponent<Text>();
		var half = Item(typeof(Text), typeof(HalfItemSizeOnSmallScreens)).GetComponent<HalfItemSizeOnSmallScreens>();
		half.useForSize = half.useForText = true;
		half.smallScreenSize = new Vector2(100, 50);
		half.normalScreenSize = new Vector2(200, 100);
		half.smallTextSize = 13.6f;
		half.normalTextSize = 20;
		var label = Item(typeof(GUIFollow)).GetComponent<GUIFollow>();
		var lrt = (RectTransform)label.transform;
		lrt.anchorMin = new Vector2(0.1f, 0.2f);
		lrt.anchorMax = new Vector2(0.9f, 0.8f);
		label.target = new GameObject("target").transform;
		label.target.position = new Vector3(2.5f, -2.5f, 0);
		// Only the left and top edges follow: in the asserted anchors, anchorMin.x and anchorMax.y
		// move while anchorMin.y stays at 0.2 and anchorMax.x at 0.9.
		label.followLeft = label.followTop = true;

		Frames(); // 1024x768 at the default 92 dpi: big
		Assert.Same(cam.GetComponent<Camera>(), canvas.worldCamera);
		Assert.Equal(768 / 640f * 0.5555f, canvas.scaleFactor, 4);
		// On the big screen: rect scale 1, auto text 14, and the half item at its normal size
		// (200,100) with text 20.
		Assert.Equal((Vector3.one, 14, 20), (rect.localScale, text.fontSize, half.GetComponent<Text>().fontSize));
		Assert.Equal(new Vector2(200, 100), ((RectTransform)half.transform).sizeDelta);
		Assert.Equal((new Vector2(0.6875f, 0.2f), new Vector2(0.9f, 0.25f)), (lrt.anchorMin, lrt.anchorMax));

		Host.SetScreen(1080, 720, 400);
		Frames();
		Assert.Equal(720 / 768f, canvas.scaleFactor, 4);
		// On the small screen: rect scale 0.8, auto text 50, and the half item at its small size
		// (100,50). Its font settles at 14 although smallTextSize is 13.6.
		Assert.Equal((Vector3.one * 0.8f, 50, 14), (rect.localScale, text.fontSize, half.GetComponent<Text>().fontSize));
		Assert.Equal(new Vector2(100, 50), ((RectTransform)half.transform).sizeDelta);
	}

	[Fact]
	public void Sound_DefinitionsPickAndThrottle_MusicMutes_OneAtmo_ButtonsSound()
	{
		var g = LoadGameScene();
		Frames();
		var steps = Sound("step", SoundDefinition.SelectMode.Random, "a", "b", "c");
		var names = new List<string>();
		for (int i = 0; i < 30; i++)
		{
			steps.Play(out AudioSource src);
			names.Add(Clip(src));
			Assert.Same(AudioUtils.container.transform, src.transform.parent.parent);
			// Four frames between plays keep the throttle from dropping the next play; two plays
			// in one frame are tested just below.
			Frames(4);
		}
		// Random mode never picks the same clip twice in a row, yet over 30 plays it still uses
		// all three clips.
		Assert.DoesNotContain(names.Zip(names.Skip(1)), p => p.First == p.Second);
		Assert.Equal(3, names.Distinct().Count());
		Assert.NotNull(steps.Play(Vector3.zero, 1f));
		// A second play in the same frame is throttled and returns null.
		Assert.Null(steps.Play(Vector3.zero, 1f));
		var clicks = Sound("click", SoundDefinition.SelectMode.InOrder, "x", "y", "z");
		// InOrder mode steps through the clips and wraps, so four plays give x, y, z, x.
		Assert.Equal("xyzx", string.Concat(Enumerable.Range(0, 4).Select(i => { Frames(4); return Clip(clicks.Play(Vector3.zero, 1f)); })));
		Frames(4);
		AudioSource slow = clicks.Play(Vector3.zero, 1f, 0.5f); // a 0.1 s clip at half pitch plays 0.2 s, then goes
		Host.StepSeconds(0.15f);
		Assert.True(slow && slow.isPlaying);
		Host.StepSeconds(0.1f);
		// A destroyed source compares as false, so this checks that the source was removed after
		// its 0.2 s of playback.
		Assert.False(slow);

		MusicPlayer m = MusicPlayer.instance;
		m.Play();
		Frames(30);
		m.Mute(true);
		Frames(30);
		Assert.False(m.isPlaying);
		m.Mute(false);
		Assert.True(m.isPlaying);
		// Thirty frames muted, then unmuted: playback resumes where it paused, about 0.5 s in, at
		// the 60 frames per second the host steps.
		Assert.InRange(m.audio.time, 0.45f, 0.55f);
		m.audio.Stop();
		m.Mute(true);
		m.Mute(false);
		// Unmuting restarts only what muting paused; a source that was stopped before the mute
		// stays stopped.
		Assert.False(m.isPlaying);

		AtmoManager atmo = g.atmo;
		AudioSource[] all = { atmo.inside, atmo.outside, atmo.night, atmo.birds };
		// Exactly one atmosphere source may play at a time; Assert.Single fails on zero or on two.
		AudioSource Playing() => Assert.Single(all, s => s.isPlaying);
		atmo.activeAtmo = AtmoType.Outside;
		Assert.Same(atmo.outside, Playing());
		atmo.overrideAtmo = AtmoType.Inside;
		atmo.activeAtmo = AtmoType.Night;
		// An override takes precedence over the active atmosphere until it is set back to None.
		Assert.Same(atmo.inside, Playing());
		atmo.overrideAtmo = AtmoType.None;
		Assert.Same(atmo.night, Playing());
		atmo.volume = 0.5f;
		// Setting volume 0.5 leaves every source, playing or not, at 0.4.
		Assert.All(all, s => Assert.Equal(0.4f, s.volume, 5));

		var ev = new GameObject("Button", typeof(AudioEvents)).GetComponent<AudioEvents>();
		ev.downSound = Sound("down", SoundDefinition.SelectMode.Random, "down");
		ev.upSound = Sound("up", SoundDefinition.SelectMode.Random, "up");
		ev.OnButtonDown(null);
		ev.OnButtonUp(null);
		// Button sounds are played as sources under the camera, down first and then up.
		Assert.Equal(new[] { "down", "up" }, g.camera.GetComponentsInChildren<AudioSource>().Select(Clip));
	}

	[Fact]
	public void Camera_DpiFallbacks_TweenCancelled_PlainOrLostTarget_DestroyClearsInvert()
	{
		Host.SetScreen(320, 240); // no dpi and no ScreenManager: 72 dpi, 3.3 inches, big
		var g = LoadGameScene();
		Frames();
		MainCamera mc = g.camera;
		Assert.Equal(1 / 0.5555f, mc.cam.orthographicSize, 3);
		// Adding a ScreenManager changes the size with no frame in between, so a new dpi takes
		// effect as soon as it appears.
		new GameObject("Screen", typeof(ScreenManager)); // its default 92 dpi: 2.6 inches, small, told at once
		Assert.Equal(1f, mc.cam.orthographicSize, 3);

		Transform a = new GameObject("plain").transform, b = Guy(new Vector3(-6, 0, 0), new Vector3(1, 1, 0));
		a.position = new Vector3(2, 2, 0);
		// The smooth tween toward b is interrupted: a plain SetFollowTarget cancels it and snaps
		// to a.
		mc.SetFollowTargetSmooth(b);
		Frames(10);
		mc.SetFollowTarget(a);
		Frames(2);
		// A target without InteractiveObject is followed with no offset: (2,2,0) gives (2,2,-10).
		Near(new Vector3(2, 2, -10), mc.transform.position);
		Object.Destroy(a.gameObject);
		Frames(2);
		// Once the target is destroyed, the camera stays where it was and does not throw.
		Near(new Vector3(2, 2, -10), mc.transform.position);

		mc.Invert();
		Object.Destroy(mc.gameObject);
		Frames();
		// Destroying an inverted camera clears the global _Invert value.
		Assert.Equal(0f, Shader.GetGlobalFloat("_Invert"));
	}

	[Fact]
	public void ScreenSizeUi_WithoutCameraOrTarget_KeepsWhatItHas()
	{
		var other = new GameObject("Other", typeof(Camera)).GetComponent<Camera>();
		var lone = new GameObject("Lone", typeof(RectTransform), typeof(Canvas), typeof(AutoCanvasScale), typeof(GUIFollow)).GetComponent<Canvas>();
		var set = new GameObject("Set", typeof(Canvas), typeof(AutoCanvasCamera)).GetComponent<Canvas>();
		set.worldCamera = other;
		var follow = lone.GetComponent<GUIFollow>();
		follow.followLeft = true;
		// Even with a target, there is no main camera to place the label with, so its anchor stays
		// at the default.
		follow.target = other.transform; // no main camera yet
		Frames();
		Assert.Equal((1f, 0.5f), (lone.scaleFactor, ((RectTransform)lone.transform).anchorMin.x));
		// A canvas that already has a world camera keeps it instead of switching to the main
		// camera.
		Assert.Same(other, set.worldCamera);
		NoExceptions();
	}

	[Fact]
	public void Sound_SingleClip_RealTimeThrottle_KeptAcrossLoads_AtmoResumes_UnsetSkipped()
	{
		var g = LoadGameScene();
		Frames();
		var one = Sound("one", SoundDefinition.SelectMode.Random, "o");
		var clicks = Sound("click", SoundDefinition.SelectMode.InOrder, "x", "y");
		Assert.Equal("o", Clip(one.Play(Vector3.zero, 1f)));
		Assert.Equal("x", Clip(clicks.Play(Vector3.zero, 1f)));
		Time.timeScale = 0;
		Frames(4);
		// The throttle counts real time, so with timeScale 0 four frames still allow the single
		// clip to replay; with only one clip, Random returns it every time.
		Assert.Equal("o", Clip(one.Play(Vector3.zero, 1f)));
		Time.timeScale = 1;
		Application.LoadLevelAsync(1);
		Frames(4);
		// The InOrder position survives a level load: y follows the x that was played before the
		// load.
		Assert.Equal("y", Clip(clicks.Play(Vector3.zero, 1f)));

		AtmoManager atmo = Scene.atmoManager;
		atmo.activeAtmo = AtmoType.Night;
		Frames(30);
		// Setting the current atmosphere again does not restart it, and clearing an override
		// resumes night where it was, about 0.5 s in.
		atmo.activeAtmo = AtmoType.Night;
		atmo.overrideAtmo = AtmoType.Inside;
		atmo.overrideAtmo = AtmoType.None;
		Assert.True(atmo.night.isPlaying);
		Assert.InRange(atmo.night.time, 0.45f, 0.55f);
		atmo.birds = null;
		// Choosing an atmosphere whose source is null stops the others and does not throw.
		atmo.activeAtmo = AtmoType.Birds;
		Assert.DoesNotContain(new[] { atmo.inside, atmo.outside, atmo.night }, s => s.isPlaying);

		var ev = new GameObject("Button", typeof(AudioEvents)).GetComponent<AudioEvents>();
		ev.OnButtonDown(null);
		ev.OnButtonUp(null);
		// A button with no sounds set plays nothing and adds no sources.
		Assert.Empty(Scene.mainCamera.GetComponentsInChildren<AudioSource>());
		NoExceptions();
	}
}
