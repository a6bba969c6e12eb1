/*
 * Builds small sub-scene graphs inside the loaded game scene and checks how endings, starts,
 * relays and state setters move between them. It also plays four cable puzzles through plugs,
 * drags and clicks. Load assembles each puzzle: its own sub-scene, a sub-scene visited on the way
 * and a next one, joined by endings, with the build callback adding plugs, sockets, buttons and
 * relays. Helpers write to the shared Puzzle record, and event listeners add to its log, so tests
 * can check the order in which puzzle steps happened. Time moves only through Frames and
 * Host.StepSeconds, so each assertion depends on the steps before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>Jobs 21-25: sub-scene flow and the cable puzzles, as the game scene holds them.</summary>
public class PuzzleTests : TestBase
{
	/// <summary>
	/// Returns an event even when no action is given, so components that invoke it never meet a
	/// null event.
	/// </summary>
	static UnityEvent Ev(UnityAction a = null)
	{
		var e = new UnityEvent();
		if (a != null) e.AddListener(a);
		return e;
	}

	/// <summary>
	/// Adds the ending to from's list and returns it, so callers can still switch it off or limit
	/// its count.
	/// </summary>
	static SubSceneState.SceneEnd Ending(SubSceneState from, string name, SubSceneState to, float delay = 0)
	{
		var e = new SubSceneState.SceneEnd { name = name, toState = to, delay = delay };
		from.endings.Add(e);
		return e;
	}

	/// <summary>
	/// Registers a start that runs a only when to is entered from from through the ending called
	/// name.
	/// </summary>
	static void OnStart(SubSceneState to, SubSceneState from, string name, UnityAction a) =>
		to.starts.Add(new SubSceneState.SceneStart { fromState = from, name = name, onEnterState = Ev(a) });

	/// <summary>
	/// Creates a child of parent at pos and returns the new component; a null parent makes a root
	/// object.
	/// </summary>
	static T Under<T>(Component parent, Vector2 pos = default) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.transform.parent = parent ? parent.transform : null;
		go.transform.position = pos;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Gives the plug a Rigidbody2D body under parent at pos, then hands it to the two-argument
	/// MakePlug.
	/// </summary>
	static Plug MakePlug(Component parent, Vector2 pos, bool socket = false) => MakePlug(Under<Rigidbody2D>(parent, pos), socket);

	/// <summary>
	/// Moves the plug onto the socket before plugging it in, so its position matches the plugged
	/// state.
	/// </summary>
	static void PlugAt(Plug plug, Plug socket) { plug.transform.position = socket.transform.position; plug.PlugIn(socket); }

	static SoundDefinition Sound()
	{
		var s = ScriptableObject.CreateInstance<SoundDefinition>();
		// One 441-sample clip at 44100 Hz, 0.01 s, so button sounds end almost at once.
		s.clips = new List<AudioClip> { AudioClip.Create("s", 441, 1, 44100, false) };
		return s;
	}

	/// <summary>
	/// The button's interaction area is the collider already on go; every event is set to a live
	/// event, so presses and toggles can fire without nulls.
	/// </summary>
	static Clickable Button(GameObject go, bool toggle = false, UnityAction onPress = null)
	{
		var c = go.AddComponent<Clickable>();
		c.interactionArea = go.GetComponent<Collider2D>();
		c.isToggleSwitch = toggle;
		c.downSound = Sound(); c.upSound = Sound();
		c.onPress = Ev(onPress); c.onDown = Ev(); c.onRelease = Ev(); c.onToggle = Ev();
		return c;
	}

	static EventRelay Relay(Component parent, UnityAction a, float delay = 0)
	{
		var r = Under<EventRelay>(parent);
		r.evt = Ev(a);
		r.delay = delay;
		return r;
	}

	/// <summary>
	/// Clicks the screen point of c's world position, then runs one frame so the click is handled
	/// before the next assertion.
	/// </summary>
	static void ClickAt(Component c) { Click(ScreenOf(c.transform.position)); Frames(); }

	[Fact]
	public void SubSceneSettingsAndDelayedEndIntoTheMatchingStart()
	{
		SubSceneState a = null, b = null, c = null;
		int started = 0, wrongFrom = 0;
		var s = LoadGameScene(g =>
		{
			a = AddSubScene(g, "a"); b = AddSubScene(g, "b"); c = AddSubScene(g, "c");
			a.cameraMaxScale = 0.5f; a.sceneScale = 2; a.cameraInverted = false; a.atmoType = AtmoType.Night; a.atmoVolume = 0.5f;
			b.cameraInverted = false; b.atmoType = AtmoType.Inside;
			Ending(a, "late", b, 1);
			Ending(a, "soon", c, 0.5f);
			Ending(b, "back", a);
			OnStart(b, b, "late", () => wrongFrom++);
			OnStart(b, a, "late", () => started++);
			g.subScenes.startState = a;
		});
		Frames();
		// Size 4 under a's maxScale 0.5 and sceneScale 2; night volume 0.5 comes out as 0.4 on the
		// source.
		Assert.Equal(4, Camera.main.orthographicSize, 3);
		Assert.False(s.camera.isInverted);
		Assert.True(s.atmo.night.isPlaying);
		Assert.Equal(0.4f, s.atmo.night.volume, 3);
		s.camera.transform.position = new Vector3(1, 2, -10);
		s.camera.Invert();

		a.End("late");
		// A second ending while the first is pending is dropped.
		a.End("soon");
		// Input stays off while the 1 s delay runs. At 0.9 s a is still current; at 1.1 s b is.
		Assert.False(Game.input.inputEnabled);
		Host.StepSeconds(0.9f);
		Assert.Same(a, s.subScenes.currentState);
		Host.StepSeconds(0.2f);
		Assert.Same(b, s.subScenes.currentState);
		Assert.True(Game.input.inputEnabled);
		// Only the start registered from a with the name "late" runs; the one from b does not.
		Assert.Equal((1, 0), (started, wrongFrom));
		Assert.False(s.camera.isInverted);
		Assert.False(s.atmo.night.isPlaying);
		// Entering b applies b's settings: not inverted, Inside instead of night, and the camera
		// back at (0,0,-10).
		Assert.Equal(new Vector3(0, 0, -10), s.camera.transform.position);

		b.End();
		Frames(2);
		Assert.Same(a, s.subScenes.currentState);
		Assert.True(s.camera.isInverted);
		// Returning to a gives back the inversion and camera position it had when left, not its
		// configured cameraInverted false, and keeps its size of 4.
		Assert.Equal(new Vector3(1, 2, -10), s.camera.transform.position);
		Assert.Equal(4, Camera.main.orthographicSize, 3);
		NoExceptions();
	}

	[Fact]
	public void EndingRulesRelaysStartEventSetStateSceneState()
	{
		SubSceneState a = null, b = null, c = null;
		EventRelay light = null, onEntry = null;
		ObjectFSM other = null, bare = null;
		ObjectFSMState idle = null;
		int started = 0, entered = 0, relayed = 0;
		var s = LoadGameScene(g =>
		{
			a = AddSubScene(g, "a"); b = AddSubScene(g, "b"); c = AddSubScene(g, "c");
			a.cameraInverted = b.cameraInverted = false;
			Ending(a, "off", b).enabled = false;
			Ending(a, "once", b).maxCount = 1;
			Ending(b, "back", a);
			OnStart(b, a, "", () => started++);
			light = Relay(Under<SceneState>(a), null, 0.5f);
			light.evt.AddListener(light.GetComponentInParent<SceneState>().SwitchLight);
			light.singleActivation = true;
			onEntry = Relay(b, () => relayed++);
			Under<StartEvent>(b).onStart = Ev(() => entered++);
			other = Under<ObjectFSM>(null);
			Under<SubSceneState>(other);
			idle = Under<ObjectFSMState>(other);
			bare = Under<ObjectFSM>(null);
			var set = Under<SetState>(b);
			set.fsm = new List<ObjectFSM> { other, bare };
			set.stateName = "ObjectFSMState";
			g.subScenes.startState = a;
		});
		Frames();
		a.End("off");
		Frames(2);
		// A disabled ending does not move the scene and does not leave input switched off.
		Assert.Same(a, s.subScenes.currentState);
		Assert.True(Game.input.inputEnabled);
		Assert.Throws<UnityException>(() => a.End("none"));
		// An unknown ending name throws, and so does ending c, which has no endings.
		Assert.Throws<UnityException>(() => c.End());

		// The light relay waits 0.5 s. The second call does not push the switch back, so the
		// camera inverts by 0.55 s after the first call.
		light.Invoke();
		Host.StepSeconds(0.45f);
		Assert.False(s.camera.isInverted);
		light.Invoke();
		Host.StepSeconds(0.1f);
		Assert.True(s.camera.isInverted);

		onEntry.Invoke();
		Frames(2);
		// While b is not current, neither its relay nor its start event counts, and SetState has
		// not yet run.
		Assert.Equal(0, relayed + entered);
		Assert.Null(other.currentState);
		a.End("once");
		Frames(2);
		Assert.Same(b, s.subScenes.currentState);
		// After entering b through "once", each counter is one: the start, the relay and the start
		// event.
		Assert.Equal((1, 1, 1), (started, relayed, entered));
		// SetState found the state type named by stateName under other, so other is now in idle.
		Assert.Same(idle, other.currentState);
		// Asked for the state it is in, with a callback: the callback runs once and the state stays.
		int calls = 0;
		other.SetStateByType<ObjectFSMState>(state => calls++);
		Assert.Equal(1, calls);
		Assert.Same(idle, other.currentState);
		Assert.Single(other.stateHistory);
		// bare had no such state; after entry its current state is named "State: ObjectFSMState".
		Assert.Equal("State: ObjectFSMState", bare.currentState.name);
		b.End();
		Frames(2);
		// maxCount 1 is used up, so "once" no longer leaves a and input stays enabled.
		a.End("once");
		Frames(2);
		Assert.Same(a, s.subScenes.currentState);
		Assert.True(Game.input.inputEnabled);
		NoExceptions();
	}

	/// <summary>
	/// Shared record of one puzzle: the scene, its three sub-scenes, the puzzle component, up to
	/// three plugs and sockets, and the log that event listeners write to.
	/// </summary>
	sealed class Puzzle<T> { public GameScene s; public SubSceneState scene, between, next; public T p; public Plug[] plugs = new Plug[3], sockets = new Plug[3]; public List<string> log = new List<string>(); }

	/// <summary>The puzzle's sub-scene (started), the one it visits on the way (ending `go`, back by `back`) and the
	/// next ("nextcable"); build adds the parts and wiring.</summary>
	static Puzzle<T> Load<T>(string between, string go, string back, System.Action<Puzzle<T>> build, bool touch = false) where T : Component
	{
		// touch puts PhysicsTouchInput under the camera, which the Drag-based tests use to move
		// plugs.
		var c = new Puzzle<T>();
		c.s = LoadGameScene(g =>
		{
			if (touch) Under<PhysicsTouchInput>(g.camera);
			c.scene = AddSubScene(g, typeof(T).Name); c.between = AddSubScene(g, between); c.next = AddSubScene(g, "next");
			// All three sub-scenes are set not inverted, so an inverted camera in a test comes
			// from the puzzle itself.
			c.scene.cameraInverted = c.between.cameraInverted = c.next.cameraInverted = false;
			c.p = Under<T>(c.scene);
			g.subScenes.startState = c.scene;
			Ending(c.scene, go, c.between);
			Ending(c.scene, "nextcable", c.next);
			Ending(c.between, back, c.scene);
			build(c);
		});
		Frames();
		return c;
	}

	/// <summary>
	/// Checks the puzzle went to between, ends between by name, and checks it came back to the
	/// puzzle sub-scene.
	/// </summary>
	static void Back<T>(Puzzle<T> c, string name)
	{
		Frames(2);
		Assert.Same(c.between, c.s.subScenes.currentState);
		c.between.End(name);
		Frames(2);
		Assert.Same(c.scene, c.s.subScenes.currentState);
	}

	[Fact]
	public void CableScene1TitleThenNextCableInvertingAfterTheTitle()
	{
		var c = Load<CableScene1>("title", "title", "default", c =>
		{
			MakePlug(c.p, Vector2.zero, true);
			c.plugs[0] = MakePlug(c.p, Vector2.right);
			c.plugs[0].OnReleasePlugged.AddListener(c.p.OnReleasePlugged);
			c.plugs[0].OnPlug.AddListener(c.p.OnPlug);
		}, true);
		// Dragging the plug from (1,0) onto the socket at the origin plugs it; the first plug goes
		// to title and leaves the scene uninverted.
		Drag(Vector2.right, Vector2.zero);
		Assert.NotNull(c.plugs[0].plugged);
		Frames();
		Assert.False(c.scene.cameraInverted);
		Back(c, "default");
		Drag(Vector2.zero, Vector2.right);
		Assert.Null(c.plugs[0].plugged);
		// After title, unplug and replug ends into next and marks the puzzle sub-scene as
		// inverted.
		Drag(Vector2.right, Vector2.zero);
		Assert.NotNull(c.plugs[0].plugged);
		Assert.Same(c.next, c.s.subScenes.currentState);
		Assert.True(c.scene.cameraInverted);
		NoExceptions();
	}

	// The knob is a plugged Plug that is the button and has a shaking sprite; the relay activates the cable.
	static Puzzle<CableScene2> LoadCable2() => Load<CableScene2>("stups", "stups", "finished", c =>
	{
		var p = c.p;
		p.buttonJumpInterval = 1;
		// Socket i sits at (i,-i) and plug i at (i,0), so the knob starts on socket 0 at the
		// origin while cable 1 sits above its socket.
		for (int i = 0; i < 2; i++) { c.sockets[i] = MakePlug(p, new Vector2(i, -i), true); c.plugs[i] = MakePlug(p, new Vector2(i, 0)); }
		p.knob = c.plugs[0];
		var look = Under<ClickableSpriteRenderer>(p.knob);
		look.source = Button(p.knob.gameObject, false, p.OnPressButton);
		look.spriteRenderer = look.gameObject.AddComponent<SpriteRenderer>();
		p.knob.OnUnplug.AddListener(p.OnKnobUnplug);
		c.plugs[1].OnPlug.AddListener(p.OnCablePlug);
		c.plugs[1].gameObject.SetActive(false);
		p.knobUnplug = Relay(p, () => c.log.Add("knob"));
		p.buttonPushActivateCable = Relay(p, () => c.plugs[1].gameObject.SetActive(true));
		OnStart(c.scene, c.between, "finished", () => p.stupsFinished = true);
	});

	/// <summary>
	/// Returns the largest local offset of the child sprite over seconds times 60 frames; 0 means
	/// it never shook.
	/// </summary>
	static float ShakeOver(Component c, float seconds)
	{
		float most = 0;
		for (int i = 0; i < seconds * 60; i++) { Frames(); most = Mathf.Max(most, c.GetComponentInChildren<SpriteRenderer>().transform.localPosition.magnitude); }
		return most;
	}

	[Fact]
	public void CableScene2StupsThenFifthPressCableAndShakingKnob()
	{
		var c = LoadCable2();
		// The first knob press goes to stups; coming back through "finished" sets stupsFinished.
		ClickAt(c.p.knob);
		Back(c, "finished");
		Assert.True(c.p.stupsFinished);
		for (int i = 0; i < 4; i++) ClickAt(c.p.knob);
		Assert.False(c.plugs[1].gameObject.activeSelf);
		ClickAt(c.p.knob);
		// Four more presses leave the cable hidden and the fifth shows it; the knob then shakes.
		Assert.True(c.plugs[1].gameObject.activeSelf);
		Assert.True(ShakeOver(c.p.knob, 1.2f) > 0.01f);
		PlugAt(c.plugs[1], c.sockets[1]);
		Frames(2);
		Assert.Same(c.next, c.s.subScenes.currentState);
		NoExceptions();
	}

	static Puzzle<CableScene3> LoadCable3() => Load<CableScene3>("sexchange", "sexchange", "back", c =>
	{
		var p = c.p;
		for (int i = 0; i < 3; i++)
		{
			int id = i;
			// Sockets at x 0 and plugs at x 1, rows y 1, 0 and -1; plug 2 is the end cable and
			// gets no listeners.
			c.sockets[i] = MakePlug(p, new Vector2(0, 1 - i), true);
			var plug = c.plugs[i] = MakePlug(p, new Vector2(1, 1 - i));
			if (i == 2) continue;
			plug.OnReleasePlugged.AddListener(p.ReleasePlugged);
			plug.OnReleaseUnplugged.AddListener(p.ReleaseUnplugged);
			plug.OnPlug.AddListener(() => p.Plug(id));
			plug.OnUnplug.AddListener(() => p.Unplug(id));
			plug.OnUnplug.AddListener(i == 0 ? (UnityAction)p.UnplugLeftCable : p.UnplugRightCable);
		}
		p.endCablePlug = c.plugs[2];
		// Toggle buttons at (-1.5,1) and (-1.5,-1), clear of the plug rows.
		p.button1 = Button(Under<CircleCollider2D>(p, new Vector2(-1.5f, 1)).gameObject, true);
		p.button2 = Button(Under<CircleCollider2D>(p, new Vector2(-1.5f, -1)).gameObject, true);
		UnityAction Log(string n) => () => c.log.Add(n);
		p.leftCableUnplugged = Ev(Log("left"));
		p.rightCableUnplugged = Ev(Log("right"));
		p.unlockCable1 = Relay(p, Log("cable1"));
		p.unlockCable2 = Relay(p, Log("cable2"));
		p.unlockKnob1 = Relay(p, Log("knob1"));
		p.unlockKnob2 = Relay(p, Log("knob2"));
		p.unlockCableEnd = Relay(p, Log("end"));
		Ending(c.between, "shit", c.scene);
		OnStart(c.scene, c.between, "shit", () => p.shitFinished = true);
	}, true);

	[Fact]
	public void CableScene3PlugsUnplugsButtonsThenToggleToNextCable()
	{
		var c = LoadCable3();
		PlugAt(c.plugs[0], c.sockets[0]);
		Back(c, "back");
		PlugAt(c.plugs[1], c.sockets[1]);
		Back(c, "shit");
		// Drags from a socket point back to the plug's start row unplug plug 0 and then plug 1.
		Drag(Vector2.up, Vector2.one);
		Drag(Vector2.zero, Vector2.right);
		Frames();
		ClickAt(c.p.button1);
		// Button 1 inverts the camera and the puzzle waits for the other button.
		Assert.True(c.s.camera.isInverted);
		Assert.Equal(CableScene3.State.WaitForButtonPress, c.p.state);
		ClickAt(c.p.button2);
		Back(c, "back");
		// After button 2's trip through between, button 1 is toggled off again.
		Assert.False(c.p.button1.toggleOn);
		ClickAt(c.p.button1);
		// Before the end cable is plugged, pressing button 1 stays in the puzzle sub-scene.
		Assert.Same(c.scene, c.s.subScenes.currentState);
		PlugAt(c.plugs[2], c.sockets[2]);
		ClickAt(c.p.button2);
		Frames();
		Assert.Same(c.next, c.s.subScenes.currentState);
		// Log order of the whole run, from the cable unlocks to the end cable.
		Assert.Equal(new[] { "cable1", "cable2", "knob1", "left", "right", "knob2", "end" }, c.log);
		NoExceptions();
	}

	// Top and bottom PlugConnectionEvents tell the puzzle; its event ends into scene 6, whose start zooms out.
	static Puzzle<CableScene5> LoadCable5() => Load<CableScene5>("chain", "chain", "finished", c =>
	{
		var p = c.p;
		c.next.cameraScaleMultiplier = 2;
		for (int i = 0; i < 2; i++)
		{
			// Sockets at (0,1) and (0,-1) with plugs at x 1; each PlugConnectionEvent reports
			// every change to UpdateConnected.
			c.sockets[i] = MakePlug(p, new Vector2(0, 1 - 2 * i), true);
			c.plugs[i] = MakePlug(p, new Vector2(1, 1 - 2 * i));
			var con = Under<PlugConnectionEvent>(p);
			con.plug1 = c.plugs[i]; con.plug2 = c.sockets[i];
			con.onConnect = Ev(p.UpdateConnected); con.onDisconnect = Ev(p.UpdateConnected);
			con.onReleaseConnected = Ev(p.UpdateConnected); con.onReleaseDisconnected = Ev(p.UpdateConnected);
			if (i == 0) p.topConnection = con; else p.bottomConnection = con;
		}
		p.onSecondConnected = Ev(() => { c.log.Add("second"); c.scene.End("nextcable"); });
		OnStart(c.scene, c.between, "finished", () => p.chainFinished = true);
		OnStart(c.next, c.scene, "nextcable", Under<CableScene6>(c.next).ZoomOut);
	});

	[Fact]
	public void CableScene5BothConnectionsAfterTheChainAndScene6ZoomsOut()
	{
		var c = LoadCable5();
		c.scene.End("chain");
		Back(c, "finished");
		PlugAt(c.plugs[0], c.sockets[0]);
		// After the chain, the first connection inverts the camera but logs nothing.
		Assert.True(c.s.camera.isInverted);
		Assert.Empty(c.log);
		PlugAt(c.plugs[1], c.sockets[1]);
		Frames(2);
		Assert.Equal(new[] { "second" }, c.log);
		Assert.Same(c.next, c.s.subScenes.currentState);
		Assert.Equal(1, c.s.camera.scaleMultiplier);
		// Entering next through "nextcable" runs ZoomOut, which takes the scale multiplier from
		// next's 2 down to 1 and moves the camera to y -0.5.
		Assert.Equal(-0.5f, c.s.camera.transform.position.y, 3);
		NoExceptions();
	}

	[Fact]
	public void CableScene3WaitsForBothSidesAndCountsEachOnceAfterTheShit()
	{
		var c = LoadCable3();
		PlugAt(c.plugs[0], c.sockets[0]);
		Back(c, "back");
		Drag(Vector2.up, Vector2.one);
		PlugAt(c.plugs[1], c.sockets[1]);
		// With plug 0 pulled out, plugging 1 leaves the puzzle waiting for plug 2 instead of
		// leaving.
		Assert.Equal(CableScene3.State.WaitForPlug2, c.p.state);
		PlugAt(c.plugs[0], c.sockets[0]);
		Back(c, "shit");
		Drag(Vector2.up, Vector2.one);
		PlugAt(c.plugs[0], c.sockets[0]);
		Drag(Vector2.up, Vector2.one);
		Frames();
		Assert.Equal(CableScene3.State.WaitForUnplug2, c.p.state);
		// Repeating the unplug and replug after "shit" adds knob1 and left once each.
		Assert.Equal(new[] { "cable1", "cable2", "knob1", "left" }, c.log);
	}

	[Fact]
	public void CableScenes2And5IgnorePartsBeforeTheirStageKnobRestsUnplugged()
	{
		var c = LoadCable2();
		c.plugs[1].gameObject.SetActive(true);
		Frames();
		// Plugging the cable before its stage leaves the puzzle sub-scene current.
		PlugAt(c.plugs[1], c.sockets[1]);
		c.p.knob.Unplug();
		c.p.knob.transform.position = Vector2.up;
		Frames(2);
		Assert.Same(c.scene, c.s.subScenes.currentState);
		c.p.stupsFinished = true;
		// stupsFinished alone does not start the shake; it needs the fifth-press stage.
		Assert.Equal(0, ShakeOver(c.p.knob, 1.5f));
		PlugAt(c.p.knob, c.sockets[0]);
		c.p.knob.Unplug();
		c.p.knob.transform.position = Vector2.up;
		Frames();
		// Only the unplug after stupsFinished reaches the knob relay, so the log holds one entry.
		Assert.Equal(new[] { "knob" }, c.log);

		var five = LoadCable5();
		PlugAt(five.plugs[0], five.sockets[0]);
		PlugAt(five.plugs[1], five.sockets[1]);
		Frames(2);
		// Scene 5 ignores both connections before the chain: nothing is logged and the camera is
		// not inverted.
		Assert.Empty(five.log);
		Assert.False(five.s.camera.isInverted);
		NoExceptions();
	}
}
