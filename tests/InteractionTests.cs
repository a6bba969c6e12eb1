/*
 * Drives simulated mouse and touch input through Host and frame stepping, then checks the input
 * manager, grabbing, plugs, cables, buttons, cursors, touch rings, pins and the puppet trigger by
 * their resulting state. Each test builds its world with Build, which loads a scene holding the
 * game, an input camera and a wide trigger background, then adds the test's own objects. Press and
 * Up set the mouse button before stepping frames, so the stepped frames see the new button state.
 * Events under test append to the shared log, and the asserts compare its order. Dispose checks
 * for exceptions after every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

// Jobs 13 to 20: input, grab and drag, plugs, cables, buttons, cursor and touch feedback, pins, puppet trigger.
public class InteractionTests : TestBase, IDisposable
{
	/// <summary>
	/// xUnit disposes each test's instance when the test ends, so NoExceptions runs once after
	/// every test here.
	/// </summary>
	public void Dispose() => NoExceptions();
	/// <summary>
	/// A new instance is made per test, so the log starts empty each time; Logged events and added
	/// listeners append to it in firing order.
	/// </summary>
	readonly List<string> log = new List<string>();

	/// <summary>
	/// Counts grab and release callbacks so tests can check that each fires exactly once per press
	/// and per release.
	/// </summary>
	class Handler : MonoBehaviour, IGrabHandler
	{
		public int grabs, releases;
		public void OnGrabObject(PhysicsGrabObject grabber) => grabs++;
		public void OnReleaseObject() => releases++;
	}

	// Game, main camera with PhysicsTouchInput, Scene, a background that rays meet, and build's objects.
	static T Build<T>(Func<T> build)
	{
		// Assigned inside the scene callback, so the objects are only available after LoadScene
		// and a frame have run it; if the callback never runs, default is returned.
		T made = default;
		Host.RegisterScene(1, "scene", () =>
		{
			MakeGame();
			new GameObject("PhysicsTouchInput", typeof(PhysicsTouchInput)).transform.parent = MakeCamera().transform;
			new GameObject("Scene", typeof(Scene));
			// A trigger collider can be hit by rays but does not collide with the test bodies, and
			// at 100 by 100 units it covers the whole view.
			var plane = new GameObject("background").AddComponent<BoxCollider2D>();
			(plane.size, plane.isTrigger) = (Vector2.one * 100, true);
			made = build();
		});
		Host.LoadScene(1);
		Frames();
		return made;
	}

	static GameObject Body(string name, float x, float y, bool kinematic = false, params Type[] more)
	{
		// The Rigidbody2D always comes first, so callers pass only the extra components, and
		// GetComponent below always finds the body.
		var go = new GameObject(name, more.Prepend(typeof(Rigidbody2D)).ToArray());
		go.transform.position = new Vector3(x, y);
		go.GetComponent<Rigidbody2D>().isKinematic = kinematic;
		return go;
	}

	static SoundDefinition Sound(string name)
	{
		var s = ScriptableObject.CreateInstance<SoundDefinition>();
		s.name = name;
		// One second of mono audio: 44100 samples at 44100 Hz, not streamed. Playing matches
		// sources against this first clip.
		s.clips = new List<AudioClip> { AudioClip.Create(name, 44100, 1, 44100, false) };
		return s;
	}

	/// <summary>
	/// The buffer holds 20 particles, so the count is capped at 20; the tests expect 10 and 5.
	/// </summary>
	static int Particles(Component c) => c.GetComponentInChildren<ParticleSystem>().GetParticles(new ParticleSystem.Particle[20]);
	/// <summary>
	/// Counts every AudioSource in the scene that is playing this definition's first clip, so 1
	/// means exactly one source is playing it.
	/// </summary>
	static int Playing(SoundDefinition s) => Object.FindObjectsOfType<AudioSource>().Count(a => a.isPlaying && a.clip == s.clips[0]);

	/// <summary>
	/// Each time the returned event is invoked, the entry is appended to the log, so the order in
	/// which events fire can be asserted.
	/// </summary>
	UnityEvent Logged(string entry)
	{
		var e = new UnityEvent();
		e.AddListener(() => log.Add(entry));
		return e;
	}

	static void Mouse(Vector2 screen) { Host.SetMouse(screen); Frames(); }
	/// <summary>
	/// The button goes down before the mouse moves, so the single frame stepped by Mouse sees the
	/// press already at the new point.
	/// </summary>
	static void Press(Vector2 screen) { Host.SetMouseButton(0, true); Mouse(screen); }
	static void Down(Component c) => Press(ScreenOf(c.transform.position));
	/// <summary>
	/// By default the pointer is held for 30 frames, which gives dragged physics bodies time to
	/// reach it.
	/// </summary>
	static void MoveTo(float x, float y, int frames = 30) { Host.SetMouse(ScreenOf(new Vector3(x, y))); Frames(frames); }
	static void Up() { Host.SetMouseButton(0, false); Frames(); }
	/// <summary>
	/// With frames set to 0 the touch is only set, so it begins in the same frame as the next touch
	/// that does step.
	/// </summary>
	static void Touch(int id, float x, float y, int frames = 1) { Host.SetTouch(id, new Vector2(x, y)); Frames(frames); }
	static void Near(Vector3 e, Vector3 actual) => Near(e.x, e.y, actual);
	/// <summary>
	/// Only x and y are compared, with a tolerance of 0.02 units; the failure message shows the
	/// actual position.
	/// </summary>
	static void Near(float x, float y, Vector3 actual) =>
		Assert.True((new Vector2(x, y) - (Vector2)actual).magnitude < 0.02f, actual.ToString());

	[Fact]
	public void MouseAndTouchesAreTrackedAndAnswerRectQueries()
	{
		Build(() => 0);
		InputManager input = Game.input;
		// Each handler logs its kind and the finger id; the mouse reports as finger -1.
		Action<TouchReference> Log(string what) => t => log.Add(what + t.fingerId);
		input.OnStartTouch += Log("start ");
		input.OnUpdateTouch += Log("update ");
		input.OnEndTouch += Log("end ");
		// rect is the 200-pixel square at the screen origin, all is the full 1024 by 768 screen,
		// and from spans 500–700 by 400–600.
		Rect rect = new Rect(0, 0, 200, 200), all = new Rect(0, 0, 1024, 768), from = new Rect(500, 400, 200, 200);
		Press(new Vector2(100, 100));
		// In the frame of a press inside rect, the down, held and up queries all hold.
		Assert.True(input.ContainsTouchDown(rect) && input.ContainsTouch(rect) && input.ContainsTouchUp(rect));
		Mouse(new Vector2(150, 120));
		// Once the pointer has moved, the down query no longer holds, and no click exists until
		// the button is released.
		Assert.False(input.ContainsTouchDown(rect) || input.ContainsClick(rect));
		Up();
		// A click is reported only in the release frame and is gone one frame later.
		Assert.True(input.ContainsClick(rect));
		Frames();
		Assert.False(input.ContainsClick(rect));
		// A press, a move and a release give one start, two updates and one end, all for finger
		// -1.
		Assert.Equal(new[] { "start -1", "update -1", "update -1", "end -1" }, log);

		log.Clear();
		Touch(0, 50, 50, 0);
		// Finger 1 starts at (600, 500) inside from and moves to (900, 500), a rightward swipe
		// that begins in from.
		Touch(1, 600, 500);
		Touch(1, 900, 500);
		Assert.True(input.CheckSwipe(Vector3.right, from));
		Assert.False(input.CheckSwipe(Vector3.left, from));
		// With input disabled, every query answers false even though touches are still held.
		input.inputEnabled = false;
		Assert.False(input.ContainsTouch(all) || input.ContainsTouchUp(all) || input.CheckSwipe(Vector3.right, from));
		input.inputEnabled = true;
		// Released touches stay unreported after input is enabled again, while the fingers are
		// still down.
		input.ReleaseAllInput();
		Assert.False(input.ContainsTouch(all) || input.CheckSwipe(Vector3.right, from));
		Host.EndTouch(0);
		Host.EndTouch(1);
		Frames(2);
		// Both starts come before any update because finger 0 was set without stepping a frame;
		// the ends still arrive after ReleaseAllInput.
		Assert.Equal(new[] { "start 0", "start 1", "update 0", "update 1" }, log.Take(4));
		Assert.Equal(new[] { "end 0", "end 1" }, log.Skip(log.Count - 2));
	}

	[Fact]
	public void SwipeClickAndIgnoredTouchRules()
	{
		Build(() => 0);
		InputManager input = Game.input;
		// rect spans 400–600 by 300–500, so a stroke along y 400 from x 300 to 700 enters it from
		// the left and leaves on the right.
		Rect rect = new Rect(400, 300, 200, 200);
		// A stroke across the rect from outside is over it, not out of it.
		Touch(0, 300, 400);
		Touch(0, 700, 400);
		Assert.False(input.CheckSwipe(Vector3.right, rect, SwipeMode.Out));
		Assert.True(input.CheckSwipe(Vector3.right, rect, SwipeMode.OutOrOver));
		// One stroke is one swipe, however long it goes on.
		Touch(0, 750, 400);
		// The same finger moving on to x 750 does not yield a second swipe.
		Assert.False(input.CheckSwipe(Vector3.right, rect, SwipeMode.OutOrOver));
		Host.EndTouch(0);
		Frames(2);
		// A press that starts outside and ends inside is no click.
		Press(new Vector2(300, 400));
		Mouse(new Vector2(500, 400));
		Up();
		Assert.False(input.ContainsClick(rect));
		// A touch begun while input is off stays ignored.
		input.inputEnabled = false;
		Touch(1, 500, 400);
		input.inputEnabled = true;
		// A frame after input is enabled again, the touch that began while it was off is still not
		// reported.
		Frames();
		Assert.False(input.ContainsTouch(rect));
		Touch(2, 450, 350);
		// The out parameter gives the touch that matched, here finger 2.
		Assert.True(input.ContainsTouch(rect, out TouchReference touch));
		Assert.Equal(2, touch.fingerId);
	}

	static PhysicsGrabSettings Grabbable(string name, float x, float y)
	{
		var s = Body(name, x, y, false, typeof(BoxCollider2D), typeof(Handler), typeof(PhysicsGrabSettings)).GetComponent<PhysicsGrabSettings>();
		// Set to false so the body can be grabbed; a test sets it back to true to check that the
		// press is then ignored.
		s.ignore = false;
		return s;
	}

	[Fact]
	public void APressGrabsAndDragsABodyAndReleaseTellsIt()
	{
		// box and ignored sit at y 0, and rail and fragile at y -1.2, each 1.5 units either side
		// of the centre.
		var (box, ignored, rail, fragile) = Build(() => (Grabbable("box", -1.5f, 0), Grabbable("ignored", 1.5f, 0), Grabbable("rail", -1.5f, -1.2f), Grabbable("fragile", 1.5f, -1.2f)));
		box.grabSound = Sound("grab");
		ignored.ignore = true;
		rail.noHorizontalForce = true;
		fragile.breakForce = 200;
		Handler handler = box.GetComponent<Handler>(), fragileHandler = fragile.GetComponent<Handler>();
		Down(box);
		// A grab joins the pressed body to the pointer through a SpringJoint2D and marks it with
		// PhysicsGrabbedObject.
		Assert.Same(box.GetComponent<Rigidbody2D>(), Object.FindObjectOfType<SpringJoint2D>().connectedBody);
		Assert.True(box.GetComponent<PhysicsGrabbedObject>());
		Assert.Equal(1, handler.grabs);
		// The grab sound set on the box plays once when the box is grabbed.
		Assert.Equal(1, Playing(box.grabSound));
		MoveTo(-1.5f, 1);
		Near(-1.5f, 1, box.transform.position);
		Up();
		Assert.Equal(1, handler.releases);
		// Release removes both the marker and the spring joint.
		Assert.False(box.GetComponent<PhysicsGrabbedObject>());
		Assert.False(Object.FindObjectOfType<SpringJoint2D>());

		Down(ignored);
		Assert.False(Object.FindObjectOfType<SpringJoint2D>());
		Up();

		Down(rail);
		MoveTo(-0.5f, -0.7f);
		// With noHorizontalForce, a drag toward (-0.5, -0.7) moves the rail only vertically, so x
		// stays at -1.5.
		Near(-1.5f, -0.7f, rail.transform.position);
		Up();

		// A slow drag holds; a fast jerk pulls past the break force.
		Down(fragile);
		// Over 10 frames the pointer moves 0.3 units and the body follows without letting go.
		MoveTo(1.5f, -0.9f, 10);
		Near(1.5f, -0.9f, fragile.transform.position);
		Assert.Equal(0, fragileHandler.releases);
		// Moving 3.5 units in 4 frames pulls harder than breakForce 200, and the handler is told
		// of the release once.
		MoveTo(-2, -0.9f, 4);
		Assert.Equal(1, fragileHandler.releases);
	}

	/// <summary>
	/// Plugs join only when both type and direction differ: a male back plug fits a female front
	/// socket.
	/// </summary>
	static Plug MakePlug(string name, bool male, bool front, float x, float y, bool kinematic = false)
	{
		var plug = Body(name, x, y, kinematic, typeof(BoxCollider2D)).AddComponent<Plug>();
		plug.type = male ? Plug.PlugType.Male : Plug.PlugType.Female;
		plug.direction = front ? Plug.PlugDirection.Front : Plug.PlugDirection.Back;
		// Kept false so kinematic sockets stay usable; a test sets it to true to check that a
		// hidden plug refuses.
		plug.hideIfKinematic = false;
		return plug;
	}

	[Fact]
	public void PlugsPlugInByDragOrMagnetAndUnplugByGrab()
	{
		// loose sits 0.3 units above the kinematic socket2, close enough for the magnet to plug it
		// in without any input.
		var (plug, socket, loose, socket2) = Build(() => (MakePlug("plug", true, false, -1.5f, 0), MakePlug("socket", false, true, 1, 0, true),
			MakePlug("loose", true, false, -1, -0.9f), MakePlug("socket2", false, true, -1, -1.2f, true)));
		plug.plugSound = Sound("plug");
		var pair = new GameObject("pair").AddComponent<PlugConnectionEvent>();
		(pair.plug1, pair.plug2) = (plug, socket);
		(pair.onConnect, pair.onDisconnect) = (Logged("pair+"), Logged("pair-"));
		(pair.onReleaseConnected, pair.onReleaseDisconnected) = (Logged("pair released+"), Logged("pair released-"));
		Frames(15);
		Assert.Same(socket2, loose.plugged);

		foreach (Plug p in new[] { plug, socket })
			foreach (var (e, what) in new[] { (p.OnPlug, "+"), (p.OnUnplug, "-"), (p.OnReleasePlugged, " released+"), (p.OnReleaseUnplugged, " released-") })
				e.AddListener(() => log.Add(p.name + what));
		Down(plug);
		// The plug is dragged onto the socket over 40 frames and released there.
		MoveTo(1, 0, 40);
		Up();
		Assert.Same(plug, socket.plugged);
		// Once plugged, the plug holds a SliderJoint2D to the socket's body.
		Assert.Same(socket.GetComponent<Rigidbody2D>(), plug.GetComponent<SliderJoint2D>().connectedBody);
		Assert.Equal(1, Playing(plug.plugSound));
		// The pair's connect event fires before each plug's own, and all release events follow the
		// connection events.
		Assert.Equal(new[] { "pair+", "plug+", "socket+", "pair released+", "plug released+", "socket released+" }, log);

		log.Clear();
		Down(plug);
		// Pressing a plugged plug unplugs it at once, before any drag.
		Assert.Null(socket.plugged);
		MoveTo(-1.5f, 0);
		Up();
		Frames();
		Assert.False(plug.GetComponent<SliderJoint2D>());
		// Unplugging repeats the pattern, except that the socket's release event fires before the
		// plug's.
		Assert.Equal(new[] { "pair-", "plug-", "socket-", "pair released-", "socket released-", "plug released-" }, log);

		// With lockPlugged set, the plug joins again, and grabbing and dragging it away no longer
		// unplugs it.
		plug.lockPlugged = true;
		Down(plug);
		MoveTo(1, 0, 40);
		Assert.Same(socket, plug.plugged);
		Up();
		Down(plug);
		MoveTo(-1.5f, 0);
		Assert.Same(socket, plug.plugged);
	}

	[Fact]
	public void PlugRulesAndTheReplugDelay()
	{
		var (male, female, sameType, sameDirection, hidden, off) = Build(() => (MakePlug("male", true, false, -2, 1), MakePlug("female", false, true, 2, 1),
			MakePlug("sameType", true, true, -2, -1), MakePlug("sameDirection", false, false, 0, -1), MakePlug("hidden", false, true, 2, -1, true), MakePlug("off", false, true, 0, 1)));
		hidden.hideIfKinematic = true;
		off.gameObject.SetActive(false);
		// PlugIn throws for the plug itself, the same type, the same direction, a hidden kinematic
		// socket and an inactive one.
		foreach (Plug other in new[] { male, sameType, sameDirection, hidden, off })
			Assert.Throws<UnityException>(() => male.PlugIn(other));
		Assert.True(male.PlugIn(female));
		// A socket that is already taken also throws for another plug.
		Assert.Throws<UnityException>(() => sameType.PlugIn(female));
		male.Unplug();
		Assert.Null(female.plugged);
		// Right after Unplug, PlugIn returns false in both directions.
		Assert.False(male.PlugIn(female));
		Assert.False(female.PlugIn(male));
		// Still close: the magnet plugs them again once the delay has passed.
		Frames(3);
		Assert.Null(male.plugged);
		Frames(4);
		Assert.Same(female, male.plugged);
	}

	[Fact]
	public void ACableIsCutIntoHingedItemsAndRedrawn()
	{
		Cable cable = Build(() =>
		{
			var go = new GameObject("cable", typeof(BezierSplineComponent));
			go.transform.position = new Vector3(-2, 1);
			BaseSpline spline = go.GetComponent<BezierSplineComponent>().Spline;
			Vector3 o = Vector3.zero;
			spline.AppendPoint(o, BaseSpline.SplinePointType.Linear, o, o);
			// The spline runs five units right from the object at (-2, 1), ending at (3, 1), which
			// is where the end item is placed.
			spline.AppendPoint(Vector3.right * 5, BaseSpline.SplinePointType.Linear, o, o);
			var c = go.AddComponent<Cable>();
			(c.startItem, c.endItem) = (Body("start", -2, 1, true), Body("end", 3, 1, true));
			c.inbetweenItemPrefab = Host.Prefab(() => new GameObject("item", typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(BoxCollider2D), typeof(CableItem)));
			(c.tensionSound, c.moveAirSound, c.dragSound) = (Sound("tension"), Sound("air"), Sound("drag"));
			// A 6 by 0.2 kinematic ground lies along the cable.
			Body("ground", 0.5f, 1, true, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(6, 0.2f);
			return c;
		});
		List<CableItem> items = cable.cableItems;
		for (int i = 0; i < items.Count; i++)
		{
			// Items are spaced 0.5 apart starting at x -1.5, and each one is hinged to the item
			// before it.
			Near(-1.5f + 0.5f * i, 1, items[i].transform.position);
			if (i > 0) Assert.Same(items[i - 1].rigidbody2D, items[i].hingeJoint2D.connectedBody);
		}
		Assert.False(items[0].hingeJoint2D);
		// The first item has no hinge of its own; the start item's hinge holds it, and the end
		// item's hinge holds the last of the ten.
		Assert.Same(items[0].rigidbody2D, cable.startItem.GetComponent<HingeJoint2D>().connectedBody);
		Assert.Same(items[9].rigidbody2D, cable.endItem.GetComponent<HingeJoint2D>().connectedBody);

		BaseSpline line = cable.GetComponent<BezierSplineComponent>().Spline;
		items[3].transform.position += Vector3.up;
		cable.endItem.transform.position = new Vector3(3, 0);
		Frames();
		// The redrawn points are local to the cable: item 3 at world (0, 2) becomes local (2, 1),
		// and the end item moved to (3, 0) becomes local (5, -1).
		Near(0, 0, line.m_points[0].m_point);
		Near(2, 1, line.m_points[4].m_point);
		Near(5, -1, line.m_points[10].m_point);

		// Single throws unless exactly one child source is playing a clip with that name.
		AudioSource Source(string name) => cable.GetComponentsInChildren<AudioSource>().Single(a => a.isPlaying && a.clip.name == name);
		AudioSource air = Source("air"), drag = Source("drag");
		Source("tension");
		// At rest the air and drag sources play silently.
		Assert.Equal(0, air.volume + drag.volume);
		foreach (CableItem item in items) item.rigidbody2D.velocity = new Vector2(2, 0);
		Frames(10);
		// Moving every item at 2 units per second raises both volumes and pushes both pitches
		// above 0.5.
		Assert.True(air.volume > 0 && air.pitch > 0.5f && drag.volume > 0 && drag.pitch > 0.5f);
	}

	Clickable Button(string name, float x, float y, params Type[] more)
	{
		var go = new GameObject(name, more.Prepend(typeof(BoxCollider2D)).ToArray());
		go.transform.position = new Vector3(x, y);
		var button = go.AddComponent<Clickable>();
		button.interactionArea = go.GetComponent<BoxCollider2D>();
		button.onPress = Logged(name + " press");
		button.onToggle = Logged(name + " toggle");
		(button.onDown, button.onRelease) = (new UnityEvent(), new UnityEvent());
		button.downSound = Sound(name + " down");
		button.upSound = Sound(name + " up");
		return button;
	}

	[Fact]
	public void ButtonsPressToggleSoundAndShowTheirState()
	{
		var view = Build(() =>
		{
			var v = Button("toggle", -1.5f, 1, typeof(SpriteRenderer)).gameObject.AddComponent<ClickableSpriteRenderer>();
			(v.source, v.spriteRenderer) = (v.GetComponent<Clickable>(), v.GetComponent<SpriteRenderer>());
			Sprite S() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			// No up sprite: the one the renderer shows at wake is kept as it.
			(v.spriteRenderer.sprite, v.downSprite, v.toggleOnSprite) = (S(), S(), S());
			return v;
		});
		Assert.NotNull(view.spriteRenderer.sprite);
		// onPlug is a clickable on an object that also carries a Plug and a Rigidbody2D.
		Clickable toggle = view.source, button = Button("button", 1.5f, 1), onPlug = Button("onPlug", 0, -1, typeof(Rigidbody2D), typeof(Plug));
		toggle.isToggleSwitch = true;
		Down(button);
		// The down sound plays on press and the up sound on release.
		Assert.Equal(1, Playing(button.downSound));
		Up();
		Assert.Equal(1, Playing(button.upSound));
		Down(button);
		MoveTo(0, 0, 1);
		Up();
		// Pressing, dragging off the button in one frame and releasing fires no press, so only the
		// first click is logged.
		Assert.Equal(new[] { "button press" }, log);

		log.Clear();
		Down(toggle);
		// The down sprite is shown while the button is held.
		Assert.Same(view.downSprite, view.spriteRenderer.sprite);
		Up();
		Assert.True(toggle.toggleOn);
		Assert.Same(view.toggleOnSprite, view.spriteRenderer.sprite);
		Click(ScreenOf(toggle.transform.position));
		Assert.False(toggle.toggleOn);
		// upSprite now holds the sprite the renderer showed at wake.
		Assert.Same(view.upSprite, view.spriteRenderer.sprite);
		// On each click the toggle event fires before the press event.
		Assert.Equal(new[] { "toggle toggle", "toggle press", "toggle toggle", "toggle press" }, log);

		log.Clear();
		Click(ScreenOf(onPlug.transform.position));
		// A clickable on a Plug fires nothing when clicked.
		Assert.Empty(log);
	}

	[Fact]
	public void CursorPerStateAndTouchFeedbackRing()
	{
		Build(() => 0);
		new GameObject("EventSystem", typeof(EventSystem));
		var cursors = new GameObject("Cursor").AddComponent<CursorManager>();
		// Every public Texture2D field gets its own texture, so Assert.Same can tell the cursor
		// states apart.
		foreach (var f in typeof(CursorManager).GetFields().Where(f => f.FieldType == typeof(Texture2D))) f.SetValue(cursors, new Texture2D(32, 32));
		Body("body", -1.5f, 0, false, typeof(BoxCollider2D));
		Button("button", 1.5f, 1);
		var feedbackCam = new GameObject("FeedbackCam", typeof(Camera), typeof(FeedbackCam)).GetComponent<Camera>();
		var feedback = new GameObject("TouchFeedback").AddComponent<TouchFeedbackManager>();
		feedback.targetCamera = feedbackCam;
		feedback.prefab = Host.Prefab(() =>
		{
			var ring = new GameObject("ring", typeof(TouchFeedbackInstance));
			new GameObject("particles", typeof(ParticleSystem)).transform.parent = ring.transform;
			return ring;
		});
		void Is(Texture2D t) => Assert.Same(t, Cursor.current);
		// Over nothing the cursor is the default, over the button the point cursor, over the body
		// the prepare-grab cursor, and holding the button gives the grab cursor.
		MoveTo(0, -1.5f, 2);
		Is(cursors.cursorDefault);
		MoveTo(1.5f, 1, 2);
		Is(cursors.cursorPoint);
		MoveTo(-1.5f, 0, 2);
		Is(cursors.cursorPrepareGrab);
		Host.SetMouseButton(0, true);
		Frames(2);
		Is(cursors.cursorGrab);
		Up();
		// After the release the mouse is still over the body, and the inverted camera switches to
		// the inverted prepare-grab cursor.
		Scene.mainCamera.Invert();
		Frames();
		Is(cursors.cursorPrepareGrabInvert);

		Host.SetMousePresent(false);
		Touch(0, 300, 200, 2);
		// Without a mouse, a touch clears the cursor and turns on the feedback camera.
		Assert.Null(Cursor.current);
		Assert.True(feedbackCam.enabled);
		TouchFeedbackInstance ring = Object.FindObjectOfType<TouchFeedbackInstance>();
		Touch(0, 500, 400);
		// The ring follows the touch through the feedback camera's screen-to-world mapping and
		// emits 10 particles.
		Near(feedbackCam.ScreenToWorldPoint(new Vector3(500, 400)), ring.transform.position);
		Assert.Equal(10, Particles(ring));
		Host.EndTouch(0);
		Frames(3);
		// The ring survives at least 3 frames after the touch ends and is gone within 18.
		Assert.True(ring);
		Frames(15);
		Assert.False(ring);

		// A touch on nothing: the ring grows in and circles close, its pulse scaling the radius.
		MoveTo(0, -1.5f, 2);
		Touch(1, 500, 400, 30);
		ring = Object.FindObjectOfType<TouchFeedbackInstance>();
		var dots = new ParticleSystem.Particle[10];
		ring.GetComponentInChildren<ParticleSystem>().GetParticles(dots);
		// Each dot lies between 0.05 and 0.6 units from the ring's centre.
		Assert.All(dots, p => Assert.InRange((p.position - ring.transform.position).magnitude, 0.05f, 0.6f));
		Assert.All(dots, p => Assert.True(p.size > 0));
	}

	[Fact]
	public void AClickSpawnsAPinThatLandsAndReportsOnce()
	{
		Build(() => 0);
		var spawner = new GameObject("Pins").AddComponent<PinSpawner>();
		spawner.pinPrefab = Host.Prefab(() =>
		{
			// The prefab root is a 10 by 0.1 ground collider carrying the Pin; the falling body
			// and the sparks are its children.
			var ground = new GameObject("pin").AddComponent<BoxCollider2D>();
			ground.size = new Vector2(10, 0.1f);
			var pin = ground.gameObject.AddComponent<Pin>();
			pin.groundCollider = ground;
			var body = Body("body", 0, 0, false, typeof(BoxCollider2D), typeof(SpriteRenderer));
			body.transform.parent = pin.transform;
			new GameObject("sparks", typeof(ParticleSystem)).transform.parent = pin.transform;
			pin.physicObj = body.GetComponent<Rigidbody2D>();
			pin.collisionSound = Sound("land");
			return pin.gameObject;
		});
		var dropped = new List<Pin>();
		spawner.OnPinDropped += dropped.Add;
		Click(ScreenOf(new Vector3(0.5f, 0.5f)));
		Pin pin = Assert.Single(spawner.pins);
		// A click at world (0.5, 0.5) spawns one pin, and its body appears at the click point.
		Near(0.5f, 0.5f, pin.physicObj.transform.position);
		// No gravity in the stand-in: the pin is given its falling speed.
		pin.physicObj.velocity = new Vector2(0, -5);
		Frames(20);
		Assert.True(pin.dropped);
		// Landing sets dropped, reports the pin once, emits 5 sparks and plays the landing sound.
		Assert.Equal(new[] { pin }, dropped);
		Assert.Equal(5, Particles(pin));
		Assert.Equal(1, Playing(pin.collisionSound));
		pin.physicObj.velocity = new Vector2(0, 5);
		Frames(30);
		// Bouncing up and landing again does not report the pin a second time.
		Assert.Equal(new[] { pin }, dropped);
	}

	[Fact]
	public void PuppetTriggerEnterLeaveAndReleaseInside()
	{
		Build(() => 0);
		// The kinematic lamp is the only listed trigger object; the post at x 2.3 is not listed.
		var lamp = Body("lamp", 1.5f, 0, true, typeof(BoxCollider2D));
		Body("post", 2.3f, 0, true, typeof(BoxCollider2D));
		var shown = new GameObject("shown");
		var puppet = Body("puppet", -1.5f, 0, false, typeof(CircleCollider2D), typeof(PhysicalPuppet));
		puppet.GetComponent<CircleCollider2D>().isTrigger = true;
		var trigger = puppet.AddComponent<PuppetTrigger>();
		trigger.triggerObjects = new List<GameObject> { lamp };
		(trigger.enableOnEnter, trigger.invertOnEnter) = (shown, true);
		(trigger.triggerEnterSound, trigger.triggerExitSound) = (Sound("enter"), Sound("exit"));
		Down(puppet.transform);
		// By the time of the press, the trigger has turned off the object it enables.
		Assert.False(shown.activeSelf);
		MoveTo(1.5f, 0);
		Assert.True(Scene.mainCamera.isInverted && shown.activeSelf);
		// Entering the lamp inverts the main camera, shows the object and plays the enter sound.
		Assert.Equal(1, Playing(trigger.triggerEnterSound));
		// An unlisted collider leaving while the lamp is still inside changes nothing.
		MoveTo(1.1f, 0);
		Assert.True(Scene.mainCamera.isInverted && shown.activeSelf);
		MoveTo(-1.5f, 0);
		// Leaving the lamp reverts both and plays the exit sound.
		Assert.False(Scene.mainCamera.isInverted || shown.activeSelf);
		Assert.Equal(1, Playing(trigger.triggerExitSound));
		MoveTo(1.5f, 0);
		Up();
		Frames(10);
		Assert.True(Scene.mainCamera.isInverted);
		// Releasing the puppet inside the lamp keeps the camera inverted and makes the puppet
		// kinematic.
		Assert.True(puppet.GetComponent<Rigidbody2D>().isKinematic);
	}
}
