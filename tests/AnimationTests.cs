/*
 * Tests build sprite animations in code, load them into the game scene, then create characters
 * with their controller, renderer and sprite renderers, step frames and check what each character
 * shows, where it stands, which way it faces and what it logs. The handlers added in Char write
 * each animation event as "name:event" and each finished animation as "name done anim" into log,
 * and the queue callbacks write their own tags there too, so several tests assert on the order of
 * one log. Tick is the clock for most checks: it steps whole frames until the asked number of
 * frame ticks has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Job 32: characters play sprite animations on frame ticks (SpriteAnimation classes, InteractiveObject,
/// Character, CharacterManager). Animations made in code: "walk" moves -0.5 (forward when facing left) a frame and
/// raises "step" on its second frame, "turn" flips at its end.</summary>
public class AnimationTests : TestBase
{
	/// <summary>
	/// The sprite is 100 by 200 texels with its pivot at bottom centre; the screen-rect test
	/// expects it, on a character at x 0, to span x -0.5 to 0.5 and y 0 to 2 in world units.
	/// </summary>
	static Sprite Spr() => Sprite.Create(new Texture2D(100, 200), new Rect(0, 0, 100, 200), new Vector2(0.5f, 0));

	static SpriteAnimation Anim(string name, int frames, float dx = 0, string evt = null, bool flip = false, GameObject prefab = null)
	{
		var a = ScriptableObject.CreateInstance<SpriteAnimation>();
		a.name = name; a.flipDirectionAtEnd = flip; a.prefab = prefab;
		for (int i = 0; i < frames; i++)
		{
			var cs = ScriptableObject.CreateInstance<CompoundSprite>();
			cs.sprite = Spr(); cs.shadowSprite = Spr(); cs.shadowSpriteMirrored = Spr(); cs.additionalSprite = Spr();
			cs.secondaryPivotOffset = new Vector2(0.3f, 0.5f); cs.secondaryPivotAngle = 20;
			// The event goes on frame frames - 2, the second-last: for the 3-frame walk that is
			// frame 1, for a 2-frame animation frame 0; a 1-frame animation gets none, since index
			// -1 never matches.
			a.frames.Add(new SpriteAnimation.Frame { sprite = cs, worldOffset = new Vector2(dx, 0), eventName = i == frames - 2 ? evt : null });
		}
		return a;
	}

	/// <summary>
	/// The part sits 2 units right of the root, so with the instance parented to a character at x 1
	/// the puppet test expects it at world x 3.
	/// </summary>
	static GameObject Puppet() => Host.Prefab(() =>
	{
		var go = new GameObject("puppet", typeof(SpriteAnimationPrefab));
		var part = new GameObject("part", typeof(SpriteRenderer));
		part.transform.parent = go.transform;
		part.transform.localPosition = new Vector3(2, 0, 0);
		part.GetComponent<SpriteRenderer>().sprite = Spr();
		go.GetComponent<SpriteAnimationPrefab>().spriteRenderersForBounds = new[] { part.GetComponent<SpriteRenderer>() };
		return go;
	});

	/// <summary>
	/// xUnit makes a new instance of the class for each test, so these start empty in every test.
	/// </summary>
	Dictionary<string, SpriteAnimation> anims = new Dictionary<string, SpriteAnimation>();
	List<string> log = new List<string>();

	/// <summary>The game scene with the animations, then one Start frame (AnimationManager indexes them).</summary>
	void World()
	{
		SpriteAnimation[] a = { Anim("walk", 3, -0.5f, "step"), Anim("turn", 2, 0, null, true), Anim("idle", 1),
			Anim("anim-female", 2, 0, "female"), Anim("anim-male", 2, 0, "male"), Anim("anim-x-puppet", 0, 0, null, false, Puppet()) };
		foreach (var x in a) anims[x.name] = x;
		LoadGameScene(null, a);
		Frames();
	}

	/// <summary>A character as a scene holds it: controller, renderer, the game's Character on the root, and the
	/// main, shadow and pin sprite renderers below it.</summary>
	Character Char(float x, string name = "c")
	{
		var go = new GameObject(name, typeof(SpriteAnimationControllerQueued), typeof(SpriteAnimationRenderer), typeof(Character));
		go.transform.position = new Vector3(x, 0, 0);
		var r = go.GetComponent<SpriteAnimationRenderer>();
		SpriteRenderer Part(string n) { var p = new GameObject(n, typeof(SpriteRenderer)); p.transform.parent = go.transform; p.transform.localPosition = Vector3.zero; return p.GetComponent<SpriteRenderer>(); }
		r.mainRenderer = Part("main"); r.shadowRenderer = Part("shadow"); r.pinRenderer = Part("pin");
		var c = go.GetComponent<Character>();
		Ctl(c).OnAnimationEvent += e => log.Add(name + ":" + e);
		Ctl(c).OnAnimationFinished += e => log.Add(name + " done " + e);
		return c;
	}

	/// <summary>Steps frames until n frame ticks have passed (12 a second at 60 frames a second).</summary>
	static void Tick(int n = 1)
	{
		// Half a tick less than n keeps float drift from needing an extra tick: for n = 1 the
		// target is half a tick ahead, reached by the first tick. A tick takes 5 frames at 12 a
		// second, so 10n frames leave room twice over.
		float end = FrameTickManager.time + (n - 0.5f) * FrameTickManager.deltaTime;
		for (int i = 0; i < 10 * n && FrameTickManager.time < end; i++) Frames();
		Assert.True(FrameTickManager.time >= end, "no frame tick");
	}

	static void Near(Rect e, Rect a)
	{
		// Corners are compared within 0.01, since screen projection adds float error.
		Assert.Equal(new[] { e.xMin, e.yMin, e.xMax, e.yMax }, new[] { a.xMin, a.yMin, a.xMax, a.yMax }, (x, y) => Math.Abs(x - y) < 0.01f);
	}

	static SpriteAnimationControllerQueued Ctl(Character c) => c.GetComponent<SpriteAnimationControllerQueued>();
	static SpriteAnimationRenderer Ren(Character c) => c.GetComponent<SpriteAnimationRenderer>();
	static Sprite Shown(Character c) => Ren(c).mainRenderer.sprite;
	CompoundSprite Frame(string anim, int i) => anims[anim].frames[i].sprite;

	[Fact]
	public void ACharacterPlaysItsQueueOnFrameTicksMovesRaisesFinishesFlipsAndRepeatsTheLast()
	{
		World();
		Character c = Char(0);
		// Each walk frame moves -0.5, so the two walks cover 6 frames, that is -3, in the first 6
		// ticks; the finish is logged before the callback.
		c.QueueAction("walk", () => log.Add("cb1"));
		c.QueueAction("walk", () => log.Add("cb2"));
		c.QueueAction("turn", () => log.Add("cb3"));
		Assert.True(c.IsBusy);
		Assert.Equal("turn", c.queueEndAction);
		Assert.Equal(Direction.Right, c.queueEndLookDir);
		Assert.Null(Shown(c));
		Tick();
		Assert.Same(Frame("walk", 0).sprite, Shown(c));
		Assert.Equal(-0.5f, c.transform.position.x, 3);
		Tick(5);
		Assert.Equal(-3f, c.transform.position.x, 3);
		Assert.Equal(new[] { "c:step", "c done walk", "cb1", "c:step", "c done walk", "cb2" }, log);
		Assert.False(c.IsBusy);
		Assert.Equal("turn", c.currentAction);
		Assert.Equal(Direction.Left, c.lookDir);
		// The last queued animation repeats: after its first play turn has flipped the character
		// to Right, a second play flips it back to Left, and neither play moves it.
		Tick(2);
		Assert.Equal(Direction.Right, c.lookDir);
		Assert.Equal(Direction.Left, c.queueEndLookDir);
		Assert.True(Ren(c).mainRenderer.flipX);
		Assert.Same(Frame("turn", 1).shadowSpriteMirrored, Ren(c).shadowRenderer.sprite);
		Tick(2);
		Assert.Equal(Direction.Left, c.lookDir);
		Assert.Equal(new[] { "c done turn", "cb3", "c done turn" }, log.GetRange(6, log.Count - 6));
		Assert.Equal(-3f, c.transform.position.x, 3);
	}

	[Fact]
	public void StartActionImmediatelyDropsTheQueueAndItsCallbacksAndShowsItsFirstFrameNextTick()
	{
		World();
		Character c = Char(0);
		c.QueueAction("walk");
		c.QueueAction("turn", () => log.Add("cb"));
		Tick();
		// The queue and its callbacks are dropped at once, but the sprite on screen stays walk's
		// frame 0 until the next tick, and only that frame's -0.5 was moved.
		c.StartActionImmediately("idle");
		Assert.False(c.IsBusy);
		Assert.Equal("idle", c.queueEndAction);
		Assert.Same(Frame("walk", 0).sprite, Shown(c));
		Tick();
		Assert.Same(Frame("idle", 0).sprite, Shown(c));
		Tick(6);
		Assert.DoesNotContain("cb", log);
		Assert.DoesNotContain("c done walk", log);
		Assert.Equal(-0.5f, c.transform.position.x, 3);
	}

	[Fact]
	public void DestroyAfterQueueEndRemovesTheCharacterOnceTheLastAnimationFinishes()
	{
		World();
		Character c = Char(0);
		c.destroyAfterQueueEnd = true;
		c.QueueAction("walk");
		c.QueueAction("idle");
		// Walk takes 3 ticks and idle's single frame the 4th, so the character still exists after
		// 3 and is gone after 4; the new character at x 3 then has no left neighbour.
		Tick(3);
		Assert.True(c);
		Tick();
		Assert.False(c);
		Assert.Null(Char(3).nextPlayerOnLeft);
	}

	[Fact]
	public void APuppetAnimationHoldsItsPrefabUntilItEndsThenTheQueueGoesOn()
	{
		World();
		Character c = Char(1);
		int ends = 0;
		Ctl(c).OnPrefabEnd += () => ends++;
		// The puppet animation has no frames, only a prefab, so it holds for 10 ticks without
		// moving; the second End raises nothing, and walk then moves the character from 1 to 0.5
		// in one tick.
		c.StartActionImmediately("anim-x-puppet");
		c.QueueAction("walk");
		SpriteAnimationPrefab p = Ren(c).activePrefabInstance;
		Assert.Same(c.transform, p.transform.parent);
		Near(SpriteUtils.GetScreenRect(p.spriteRenderersForBounds, Camera.main), c.screenRect);
		Assert.Equal(3f, p.spriteRenderersForBounds[0].transform.position.x, 3);
		Tick(10);
		Assert.Equal("anim-x-puppet", c.currentAction);
		Assert.Equal(1f, c.transform.position.x, 3);
		p.End();
		p.End();
		Assert.Equal(1, ends);
		Assert.Equal("walk", c.currentAction);
		Assert.Null(Ren(c).activePrefabInstance);
		Assert.Contains("c done anim-x-puppet", log);
		Frames();
		Assert.False(p);
		Tick();
		Assert.Equal(0.5f, c.transform.position.x, 3);
	}

	[Fact]
	public void CharactersStayInLeftToRightOrderAndNeighboursSkipInactiveOnes()
	{
		World();
		// By x the order is b (-1), m (0.5), a (2); deactivating m relinks b and a without a
		// frame, and moving b to 3 gives m, a, b after one tick.
		Character a = Char(2, "a"), b = Char(-1, "b"), m = Char(0.5f, "m");
		Frames();
		Assert.Equal(new[] { m, a, null }, new[] { b.nextPlayerOnRight, m.nextPlayerOnRight, a.nextPlayerOnRight });
		m.gameObject.SetActive(false);
		Assert.Same(a, b.nextPlayerOnRight);
		Assert.Same(b, a.nextPlayerOnLeft);
		Assert.Null(a.nextPlayerOnRight);
		Assert.True(b.FindPlayerInDir(a, Direction.Right));
		b.transform.position = new Vector3(3, 0, 0);
		Tick();
		Assert.Same(b, a.nextPlayerOnRight);
		Assert.Same(a, m.nextPlayerOnRight);
	}

	[Fact]
	public void TheFemaleAndMaleEventsSwitchThePinOverlay()
	{
		World();
		Character c = Char(0);
		c.StartActionImmediately("anim-female");
		Tick();
		Assert.True(c.isFemale);
		Assert.False(Ren(c).pinRenderer.enabled);
		c.StartActionImmediately("anim-male");
		Tick();
		Assert.False(c.isFemale);
		Assert.True(Ren(c).pinRenderer.enabled);
	}

	// The branches these rest on.

	[Fact]
	public void TheQueuedOffsetCountsTheUnplayedRestAndFlipsSoACorrectedStartEndsWherePlaced()
	{
		World();
		Character c = Char(0);
		c.lookDir = Direction.Right;
		c.StartActionImmediately("walk");
		c.QueueAction("walk");
		// Facing right, each walk frame moves +0.5, so the started walk and the queued one still
		// owe 6 frames, 3 units; starting 3 units back makes them end at 0.
		Assert.Equal(3f, c.GetQueuedAnimWorldOffset().x, 3);
		c.transform.position -= c.GetQueuedAnimWorldOffset();
		Tick();
		Assert.Equal(2.5f, c.GetQueuedAnimWorldOffset().x, 3);
		Tick(5);
		Assert.Equal(0f, c.transform.position.x, 3);
		c.StartActionImmediately("walk");
		c.QueueAction("turn");
		c.QueueAction("walk");
		// Walk moves +1.5 facing right, turn flips to left, and the second walk moves -1.5, so the
		// queued offset is 0; Tick(8) covers 3 + 2 + 3 frames.
		Assert.Equal(0f, c.GetQueuedAnimWorldOffset().x, 3);
		Tick(8);
		Assert.Equal(0f, c.transform.position.x, 3);
		Assert.Equal(Direction.Left, c.lookDir);
	}

	[Fact]
	public void AHandlerThatStartsAnotherAnimationIsNotOverriddenByTheOneItInterrupts()
	{
		World();
		Character c = Char(0);
		Ctl(c).OnAnimationFinished += n => { if (n == "walk") c.StartActionImmediately("idle"); };
		c.QueueAction("walk");
		c.QueueAction("turn");
		Tick(3);
		Assert.Equal("idle", c.currentAction);
		Tick();
		Assert.Same(Frame("idle", 0).sprite, Shown(c));
		Character d = Char(5, "d");
		// The step event comes on walk's second frame, so d has moved two frames, from 5 to 4,
		// when idle replaces walk, and walk's finish is never logged.
		Ctl(d).OnAnimationEvent += e => d.StartActionImmediately("idle");
		d.QueueAction("walk");
		Tick(3);
		Assert.Equal(4f, d.transform.position.x, 3);
		Assert.DoesNotContain("d done walk", log);
	}

	[Fact]
	public void AReplacedPuppetInstanceEndsUnheardAndGoesAtTheEndOfTheFrame()
	{
		World();
		Character c = Char(0);
		int ends = 0;
		Ctl(c).OnPrefabEnd += () => ends++;
		c.StartActionImmediately("anim-x-puppet");
		SpriteAnimationPrefab p = Ren(c).activePrefabInstance;
		// End on the instance that was replaced neither raises OnPrefabEnd nor changes the action;
		// the instance is gone after the next frame.
		c.StartActionImmediately("walk");
		p.End();
		Assert.Equal(0, ends);
		Assert.Equal("walk", c.currentAction);
		Frames();
		Assert.False(p);
	}

	[Fact]
	public void UnknownNamesThrowAtTheCallerAndLeaveTheQueue()
	{
		World();
		Character c = Char(0);
		c.QueueAction("idle");
		// Unknown names throw at the call, and the queue end stays idle.
		Assert.Throws<KeyNotFoundException>(() => c.QueueAction("nope"));
		Assert.Throws<KeyNotFoundException>(() => c.StartActionImmediately("nope"));
		Assert.Equal("idle", c.queueEndAction);
	}

	[Fact]
	public void ThePinSitsAtTheSecondaryPivotMirroredWhenFlipped()
	{
		World();
		Character c = Char(1);
		c.StartActionImmediately("idle");
		Tick();
		Transform pin = Ren(c).pinRenderer.transform;
		// The pin is the character's x 1 plus the secondary pivot offset (0.3, 0.5) at angle 20;
		// flipped, x mirrors to 1 - 0.3 = 0.7 and the angle to -20, read back as 340.
		Assert.True(pin.position == new Vector3(1.3f, 0.5f, 0));
		Assert.Equal(20f, pin.eulerAngles.z, 3);
		c.isFlipped = true;
		Assert.True(pin.position == new Vector3(0.7f, 0.5f, 0));
		Assert.Equal(340f, pin.eulerAngles.z, 3);
		Assert.True(Ren(c).pinRenderer.flipX);
	}

	[Fact]
	public void ScreenRectsVisibilityAndTheLeaveStripsFollowTheCamera()
	{
		World();
		Character c = Char(0);
		c.StartActionImmediately("idle");
		Tick();
		Rect r = c.screenRect;
		Vector2 lo = ScreenOf(new Vector3(-0.5f, 0)), hi = ScreenOf(new Vector3(0.5f, 2));
		Near(Rect.MinMaxRect(lo.x, lo.y, hi.x, hi.y), r);
		Assert.True(c.isVisible);
		Near(new Rect(0, 0, r.xMin, Screen.height), SpriteUtils.GetRect(RectExtensionType.LEFT, r));
		Near(new Rect(r.xMax, 0, Screen.width - r.xMax, Screen.height), SpriteUtils.GetRect(RectExtensionType.RIGHT, r));
		// A rect that only reaches the screen's corner at 0, 0 is still expected to count as
		// visible, while one starting at x 101 on a 100-wide screen is not.
		Assert.True(SpriteUtils.IsPixelRectVisible(new Rect(-10, -10, 10, 10), 100, 100));
		Assert.False(SpriteUtils.IsPixelRectVisible(new Rect(101, 0, 10, 10), 100, 100));
		c.destroyWhenInvisible = true;
		// At x 100 the character is off screen, so with destroyWhenInvisible set it is expected
		// gone after one tick.
		c.transform.position = new Vector3(100, 0, 0);
		Tick();
		Assert.False(c);
	}
}
