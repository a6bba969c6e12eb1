/*
 * Runs the puzzle sub-scenes end to end. Each test calls LoadGameScene, whose build callback
 * places sub-scenes, an ObjectFSM with its states and the figures those states drive, and passes
 * in the animations the AnimationManager will hold. The callback runs during that scene load, so
 * the objects it makes reach the test body through captured locals. The test then plays by
 * simulated clicks, drags, held touches, seconds and ticks. It asserts on current actions, FSM
 * states, sub-scene switches and the camera, and closes with NoExceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static DialogData;

/// <summary>Jobs 26-31: puzzle states under an ObjectFSM in their sub-scene, played by input and frames. Animations
/// ("anim-" + name) have one frame unless given, the event on the last; figures are 1x2 units.</summary>
public class SceneTests : TestBase
{
	/// <summary>
	/// Builds an animation named "anim-" + name. Given a prefab it gets no frames. Otherwise it
	/// gets frames copies of one 100 by 200 pixel sprite, pivoted at its bottom centre and shifted
	/// by dx, and only the last frame carries evt: A("x", 3, "e") yields the events null, null,
	/// "e".
	/// </summary>
	static SpriteAnimation A(string name, int frames = 1, string evt = null, GameObject prefab = null, bool flip = false, float dx = 0)
	{
		var a = ScriptableObject.CreateInstance<SpriteAnimation>();
		a.name = "anim-" + name; a.prefab = prefab; a.flipDirectionAtEnd = flip;
		var cs = ScriptableObject.CreateInstance<CompoundSprite>();
		cs.sprite = Sprite.Create(new Texture2D(100, 200), new Rect(0, 0, 100, 200), new Vector2(0.5f, 0));
		// The condition uses the Unity object bool test, so a null prefab gives the normal frame
		// count.
		for (int i = 0; i < (prefab ? 0 : frames); i++)
			a.frames.Add(new SpriteAnimation.Frame { sprite = cs, worldOffset = new Vector2(dx, 0), eventName = i == frames - 1 ? evt : null });
		return a;
	}

	/// <summary>
	/// Splits on single spaces into one-frame animations and appends the fully built ones in more.
	/// A double space would give an animation named just "anim-".
	/// </summary>
	static SpriteAnimation[] Anims(string names, params SpriteAnimation[] more) => names.Split(' ').Select(n => A(n)).Concat(more).ToArray();

	/// <summary>
	/// A null parent leaves the new object at the scene root, where localPosition is its world
	/// position.
	/// </summary>
	static T Under<T>(Component parent, float x = 0, float y = 0) where T : Component
	{
		var go = new GameObject();
		go.transform.parent = parent ? parent.transform : null;
		go.transform.localPosition = new Vector3(x, y);
		return go.AddComponent<T>();
	}

	static T Fig<T>(float x, float y = 0) where T : InteractiveObject
	{
		// The controller and renderer exist from construction and the renderer gets its two child
		// SpriteRenderers, all before T is added.
		var go = new GameObject(typeof(T).Name, typeof(SpriteAnimationControllerQueued), typeof(SpriteAnimationRenderer));
		go.transform.position = new Vector3(x, y);
		var r = go.GetComponent<SpriteAnimationRenderer>();
		r.mainRenderer = Under<SpriteRenderer>(go.transform); r.pinRenderer = Under<SpriteRenderer>(go.transform);
		return go.AddComponent<T>();
	}

	static InteractiveObject Io(float x, float y = 0) => Fig<InteractiveObject>(x, y);
	static Character Ch(float x, float y = 0) => Fig<Character>(x, y);

	static T State<T>(ObjectFSM fsm) where T : ObjectFSMState
	{
		// The first state made for an FSM becomes its start state, so the order of State calls in
		// a build decides where the FSM begins.
		var s = Under<T>(fsm);
		if (!fsm.startState) fsm.startState = s;
		return s;
	}

	/// <summary>Its camera shows about 14 x 11 units; the first one made is entered first.</summary>
	static SubSceneState Sub(GameScene g, string name, bool loadable = true)
	{
		var s = AddSubScene(g, name, loadable);
		s.sceneScale = 3;
		if (!g.subScenes.startState) g.subScenes.startState = s;
		return s;
	}

	/// <summary>
	/// Returns to, so calls nest: Ending(sub, Sub(g, "next")) both makes the target and links it
	/// from sub.
	/// </summary>
	static SubSceneState Ending(SubSceneState from, SubSceneState to, string name = "default")
	{
		from.endings.Add(new SubSceneState.SceneEnd { name = name, toState = to });
		return to;
	}

	static SoundDefinition Sound()
	{
		// The one clip lasts one second: 44100 samples, mono, at 44100 Hz.
		var s = ScriptableObject.CreateInstance<SoundDefinition>();
		s.clips = new List<AudioClip> { AudioClip.Create("s", 44100, 1, 44100, false) };
		return s;
	}

	static GameObject Puppet<T>(System.Action<GameObject> body) where T : Component => Host.Prefab(() =>
	{
		// The root carries SpriteAnimationPrefab and T, and its single Rigidbody2D child is handed
		// to body to fill, for example with colliders or a plug.
		var root = new GameObject("puppet", typeof(SpriteAnimationPrefab), typeof(T));
		body(Under<Rigidbody2D>(root.transform).gameObject);
		return root;
	});

	static void Tick(int n = 1)
	{
		// The end lies half a tick short of n ticks, so float drift cannot add an extra one. From
		// time 0 with n = 4, three ticks reach 3 deltaTime, still below 3.5, and the fourth stops
		// the loop at 4.
		float end = FrameTickManager.time + (n - 0.5f) * FrameTickManager.deltaTime;
		while (FrameTickManager.time < end) Frames();
	}

	/// <summary>
	/// One unit above the pivot, which A puts at the sprite's bottom edge, so the point lands on
	/// the figure's body.
	/// </summary>
	static Vector2 At(Component o) => ScreenOf(o.transform.position + Vector3.up);

	[Fact]
	public void ChainEndsOnTheSecondImpactAndRestartsOnceAfterTheFirst()
	{
		SubSceneState next = null;
		Chain chain = null;
		var done = new List<string>();
		var s = LoadGameScene(g =>
		{
			var sub = Sub(g, "chain");
			next = Ending(sub, Sub(g, "next"));
			chain = Under<Chain>(sub);
			// The FSM sits on the Chain's own object, so ChainState is its child and its start
			// state.
			State<ChainState>(chain.gameObject.AddComponent<ObjectFSM>());
			chain.singlePlayer = Io(-2); chain.loop = Io(2);
		}, Anims("chainwait chainimpact empty chainidle chainidle-puppet-chainidle2 chainidle2-chaindisconnected chaindisconnected",
			A("chaindisconnected-slide-chainwait", 2, "impact"), A("chainpassive", 3, "chainrestart")));
		// One list collects finishes from both figures, so the counts below are totals over the
		// pair.
		foreach (var o in new[] { chain.singlePlayer, chain.loop }) o.GetComponent<SpriteAnimationControllerQueued>().OnAnimationFinished += done.Add;
		Tick(4);
		Assert.Equal("anim-chainidle", chain.singlePlayer.currentAction);
		Tick(8);
		Assert.Same(next, s.subScenes.currentState);
		// Two finished slides, each firing "impact" on its last frame, against a single finished
		// idle.
		Assert.Equal(2, done.Count(n => n == "anim-chaindisconnected-slide-chainwait"));
		Assert.Single(done, "anim-chainidle");
		Assert.Contains("anim-chainimpact", done);
		NoExceptions();
	}

	[Theory, InlineData(true), InlineData(false)]
	public void CoupleWalksByDraggedLegsThenMeetsDipsPartsAndIsPluggedOrEndsByNight(bool day)
	{
		SubSceneState next = null;
		CouplePlugSceneState st = null;
		int plugs = 0;
		// Each pulled side gets its own legs prefab: a physical puppet body with a 0.4 radius
		// circle collider and PuppetLegs.
		GameObject Legs() => Puppet<PhysicalPuppet>(b => { b.AddComponent<CircleCollider2D>().radius = 0.4f; b.AddComponent<PuppetLegs>(); });
		var s = LoadGameScene(g =>
		{
			Under<PhysicsTouchInput>(g.camera);
			var back = Under<BoxCollider2D>(null); // what touches meet where no body is
			// At z 1 it lies behind the figures. At 40 by 40 it reaches well past the view, and as
			// a trigger it pushes no bodies.
			back.size = new Vector2(40, 40); back.isTrigger = true; back.transform.position = Vector3.forward;
			var sub = Sub(g, "couple");
			next = Ending(sub, Sub(g, "next"));
			st = State<CouplePlugSceneState>(Under<ObjectFSM>(sub));
			st.day = day;
			// The drags start on the left and right figures at y -4. The couple stands above them
			// at y 2.
			st.left = Io(-3, -4); st.right = Io(3, -4); st.couple = Io(0, 2);
			st.leftGuy = Under<CoupleCable>(sub); st.rightGuy = Under<CoupleCable>(sub);
			st.leftGuy.events.Add(new CoupleCable.NamedEvent { name = "plug" });
			st.leftGuy.events[0].onEvent.AddListener(() => plugs++);
		}, Anims("empty cc-disconnected-idle cc-pulledguyL-meet cc-pulledguyR-meet cc-meet1-L cc-meet1-R cc-meet2-L-idle cc-meet2-R-idle cc-meet3-L cc-meet3-R cc-disconnect cc-seperate cc-seperated-idle couple-plugged",
			A("cc-pulledguyL-puppet", prefab: Legs()), A("cc-pulledguyR-puppet", prefab: Legs()), A("cc-seperated-plug", 1, "plug")));
		Frames();
		Assert.Equal(!day, s.camera.isInverted);
		// By day the drag rises 1.5 units, from -4 to -2.5. By night it rises 7.5 units, to 3.5.
		float to = day ? -2.5f : 3.5f;
		Drag(new Vector2(-3, -4), new Vector2(-3, to), 20, 5);
		Assert.True(st.left.GetComponentInChildren<PuppetLegs>().maxReached);
		// Forty frames on, the left figure still plays its puppet animation and the sub-scene has
		// not ended, so one pulled side alone does not finish it.
		Frames(40);
		Assert.Equal("anim-cc-pulledguyL-puppet", st.left.currentAction);
		Assert.NotSame(next, s.subScenes.currentState);
		Drag(new Vector2(3, -4), new Vector2(3, to), 20, 5);
		Frames(2);
		// At night the second drag ends the sub-scene at once, and the left figure is never moved
		// on to the meeting animations.
		if (!day)
		{
			Assert.Same(next, s.subScenes.currentState);
			Assert.Equal("anim-cc-pulledguyL-puppet", st.left.currentAction);
			return;
		}
		Assert.True(s.atmo.inside.isPlaying);
		Host.StepSeconds(0.6f);
		Tick(3);
		Assert.Equal("anim-cc-meet2-L-idle", st.left.currentAction);
		// Each click lands one unit above the figure's position: first the couple, then the right
		// figure.
		Click(At(st.couple));
		Click(At(st.right));
		Tick(7);
		Assert.Equal("anim-cc-seperated-idle", st.couple.currentAction);
		Assert.Equal("anim-empty", st.left.currentAction);
		// After seven ticks the couple is separated and idle, but the "plug" event has not fired
		// yet.
		Assert.Equal(0, plugs);
		Click(At(st.couple));
		// The next click on the couple plays "cc-seperated-plug", whose only frame fires "plug"
		// once, and the sub-scene then ends.
		Tick(3);
		Assert.Equal(1, plugs);
		Assert.Same(next, s.subScenes.currentState);
		NoExceptions();
	}

	[Fact]
	public void HandSwitchPlugsTheLightFollowsTheButtonAndTheSecondPuppetPressEnds()
	{
		SubSceneState next = null;
		HandSchalterState st = null;
		var s = LoadGameScene(g =>
		{
			Under<PhysicsTouchInput>(g.camera);
			var sub = Sub(g, "hand");
			sub.cameraInverted = false;
			// The "endtitle" target is not loadable, so it stays out of the scene's
			// loadableScenes.
			next = Ending(sub, Sub(g, "title", false), "endtitle");
			st = State<HandSchalterState>(Under<ObjectFSM>(sub));
			st.hand = Io(-3); st.finger = Io(3);
			// A female socket on a kinematic body. Both OnPlug listeners are attached by hand.
			st.socket = MakePlug(Under<Rigidbody2D>(sub), true);
			st.socket.OnPlug.AddListener(st.OnPlug); st.socket.OnPlug.AddListener(st.UpdatePlugState);
			var area = Under<CircleCollider2D>(sub, 3, 3);
			var b = area.gameObject.AddComponent<Clickable>();
			b.interactionArea = area; b.downSound = b.upSound = Sound();
			// All three events are created before the press listener is added.
			b.onPress = new UnityEvent(); b.onDown = new UnityEvent(); b.onRelease = new UnityEvent();
			b.onPress.AddListener(st.OnPressButton);
		}, Anims("empty handR_grab-handR_open handR_open-move-handR_open",
			A("handR-plug-puppet", prefab: Puppet<PhysicalPuppet>(b => { b.transform.localPosition = new Vector3(1, 2); MakePlug(b.GetComponent<Rigidbody2D>(), false); })),
			A("finger-puppet", prefab: Puppet<FingerPuppet>(b => { }))));
		Frames();
		// Taken after the first frame, once the main camera exists, from the button's world
		// position (3, 3).
		Vector2 button = ScreenOf(new Vector2(3, 3));
		// The test enters the hand step directly before the first button press.
		st.EnterHand();
		Click(button);
		Assert.True(s.camera.isInverted);
		Tick(2);
		// The start (-2, 2) is the hand's x of -3 plus the plug body's local offset (1, 2).
		Drag(new Vector2(-2, 2), Vector2.zero, 20, 5);
		Assert.True(st.socket.plugged);
		Assert.True(s.camera.isInverted);
		// 0.6 seconds after plugging, the finger puppet plays and the camera is upright again.
		Host.StepSeconds(0.6f);
		Assert.Equal("anim-finger-puppet", st.finger.currentAction);
		Assert.False(s.camera.isInverted);
		var tip = st.finger.GetComponentInChildren<Rigidbody2D>();
		Assert.False(tip.isKinematic);
		// Each press flips the camera. The first also makes the finger tip kinematic and leaves
		// progress at 0; the second raises it to 1.
		Click(button);
		Assert.True(s.camera.isInverted);
		Assert.True(tip.isKinematic);
		Assert.Equal(0, Progress.levelProgress);
		Click(button);
		Assert.False(s.camera.isInverted);
		Assert.True(tip.isKinematic);
		Assert.Equal(1, Progress.levelProgress);
		// One more frame takes the "endtitle" ending to the title sub-scene.
		Frames();
		Assert.Same(next, s.subScenes.currentState);
		NoExceptions();
	}

	static List<LocalizedTextItem> L(string text, Language lang = Language.En) => new List<LocalizedTextItem> { new LocalizedTextItem { text = text, language = lang } };

	/// <summary>The dialog UI (texts following their speakers, a reply button) and a talk: "Hi" (reply "Bye" to "Ciao",
	/// which ends it with both leaving, resuming at "later": French only, reply "Ok" to "Adieu", which ends it with the
	/// default type, the player left sad).</summary>
	static Dialog Talk()
	{
		var d = new GameObject("dialog", typeof(RectTransform)).AddComponent<Dialog>();
		// Each text carries GUIFollow and is parented under the dialog.
		Text T(string n) { var t = new GameObject(n, typeof(RectTransform), typeof(GUIFollow)).AddComponent<Text>(); t.transform.SetParent(d.transform); return t; }
		d.npcPlayerText = T("npc"); d.controlledPlayerText = T("player");
		d.buttonTexts = new List<Text> { T("b0") };
		// The single button selects option 0, the only option any item here has.
		d.buttonTexts[0].gameObject.AddComponent<Button>().onClick.AddListener(() => d.SelectOption(0));
		d.leftContainer = Under<RectTransform>(d); d.rightContainer = Under<RectTransform>(d);
		// Flat at 1 over the curve's whole 0 to 1 range.
		d.jumpAnim = AnimationCurve.Linear(0, 1, 1, 1);
		// Without a reply, options stays null. A reply gives one option pointing at target, which
		// is "bye" unless given.
		DialogItem I(string name, List<LocalizedTextItem> text, string reply = null, string target = "bye") => new DialogItem { name = name, text = text,
			options = reply == null ? null : new List<DialogOption> { new DialogOption { target = target, text = L(reply) } } };
		d.dialog = ScriptableObject.CreateInstance<DialogData>();
		d.dialog.items = new List<DialogItem> { I("start", L("Hi"), "Bye"), I("bye", L("Ciao")), I("later", L("Salut", Language.Fr), "Ok", "adieu"), I("adieu", L("Adieu")) };
		d.dialog.endings = new List<DialogEnding> { new DialogEnding { endItem = "bye", nextStart = "later", type = DialogEndingType.BothLeave }, new DialogEnding { endItem = "adieu" } };
		return d;
	}

	[Theory, InlineData(false), InlineData(true)]
	public void SexChangeHeldTouchPushesOutThePinsThenWalksOnAndLeavesAsMaleOrFemale(bool female)
	{
		ObjectFSM fsm = null;
		Character c = null;
		SexChangeStateShit shit = null;
		SexChangeStateLeave leave = null;
		var s = LoadGameScene(g =>
		{
			var d = Talk();
			var sub = Sub(g, "sexchange");
			sub.cameraInverted = false;
			// This ending has neither a name nor a target scene.
			sub.endings.Add(new SubSceneState.SceneEnd());
			fsm = Under<ObjectFSM>(sub);
			c = Ch(0, -1);
			State<SexChangeStateStart>(fsm).character = c;
			shit = State<SexChangeStateShit>(fsm);
			shit.character = c; shit.sound = Sound();
			// Each pin's body starts kinematic under the sub-scene; the test later expects it to
			// turn dynamic once pushed out.
			Pin P() { var p = Under<Pin>(sub); p.physicObj = Under<Rigidbody2D>(p); p.physicObj.isKinematic = true; p.physicObj.gameObject.AddComponent<SpriteRenderer>(); return p; }
			shit.pin1 = P(); shit.pin2 = P();
			// The end point sits at (1, -1); the later x > 0.95 check on pin1 is read against that
			// x.
			shit.startTransform = sub.transform; shit.endTransform = Under<SpriteRenderer>(sub, 1, -1).transform;
			State<WalkSceneState>(fsm).character = c;
			(leave = State<SexChangeStateLeave>(fsm)).player = c;
			var talk = State<TalkApproachState>(fsm);
			talk.player = c; talk.npc = Ch(3); talk.dialog = d;
		}, Anims("walk-loop-walk walk-stop-turn-sexchange-idle sexchange-idlewait-beforesuck sexchange-suck sexchange-idlewait-aftersuck sexchange-turn sexchange-crouch sexchange-press-idle sexchange-press sexchange-press-wait sexchange-leave",
			A("sexchange-plugpins", 1, "male")));
		// Twelve ticks of one-frame walk and idle animations bring the character up to the press.
		Tick(12);
		// Touch 0 is held on the character's body from here on; nothing in this test releases it.
		Host.SetTouch(0, At(c));
		Frames(2);
		Assert.Equal("anim-sexchange-press", c.queueEndAction);
		// After 3.2 seconds pin1 is dynamic and past x 0.95. After 3.4 seconds more pin2 follows.
		Host.StepSeconds(3.2f);
		AudioSource held = c.GetComponentInChildren<AudioSource>();
		Assert.True(held.isPlaying); // set to loop after it started, it plays on past its 1 s clip
		Assert.False(shit.pin1.physicObj.isKinematic);
		Assert.True(shit.pin1.physicObj.transform.position.x > 0.95f);
		Host.StepSeconds(3.4f);
		Assert.False(shit.pin2.physicObj.isKinematic);
		Tick(2);
		Assert.IsType<WalkSceneState>(fsm.currentState);
		Assert.False(held); // stopped as the state ended, and gone
		Assert.Equal("anim-walk-loop-walk", c.currentAction);
		Assert.Same(c.transform, s.camera.followTarget);
		Assert.True(c.isFemale);
		// Leaving is forced directly, and SetGender alone then sets both the camera inversion and
		// the final isFemale.
		fsm.SetState(leave);
		leave.SetGender(female);
		Assert.Equal(female, s.camera.isInverted);
		Tick(3);
		Assert.IsType<TalkApproachState>(fsm.currentState);
		Assert.Equal(female, c.isFemale);
		Assert.Equal("Hi", Object.FindObjectOfType<Dialog>().npcPlayerText.text);
		NoExceptions();
	}

	[Fact]
	public void TalkTakesAReplyEndsWithItsTypeAndResumesAtNextStartSkippingALine()
	{
		SubSceneState next = null, sad = null;
		Dialog d = null;
		ObjectFSM fsm = null;
		var ended = new List<DialogEndingType>();
		var s = LoadGameScene(g =>
		{
			d = Talk();
			var sub = Sub(g, "talk");
			// next leads back to sub through an ending with the default name, which next.End()
			// below is expected to take.
			Ending(next = Ending(sub, Sub(g, "next"), "BothLeave"), sub);
			sad = Ending(sub, Sub(g, "sad"), "NPCLeavePlayerSad");
			var talk = State<TalkApproachState>(fsm = Under<ObjectFSM>(sub));
			talk.player = Ch(-2); talk.npc = Ch(2); talk.dialog = d;
		}, A("x"));
		d.OnDialogEnded += ended.Add;
		Frames(3);
		Assert.Equal("Hi", d.npcPlayerText.text);
		Assert.Equal("Bye", d.buttonTexts[0].text);
		// Invoking onClick calls SelectOption(0), just as a real press would.
		d.buttonTexts[0].GetComponent<Button>().onClick.Invoke();
		Frames(2);
		Assert.Equal("Bye", d.controlledPlayerText.text);
		Host.StepSeconds(0.6f);
		// The ending type is reported 0.6 seconds after the reply, and the sub-scene switches one
		// frame later.
		Assert.Equal(new[] { DialogEndingType.BothLeave }, ended);
		Frames();
		Assert.Same(next, s.subScenes.currentState);
		next.End();
		Frames();
		// Back in the sub-scene, the next talk starts as the scene enters the state again.
		fsm.SetState(fsm.startState);
		Frames();
		// The resumed item "later" has text only in French. The npc text is expected empty while
		// its reply "Ok" shows on the button.
		Assert.Equal("", d.npcPlayerText.text);
		Assert.Equal("Ok", d.buttonTexts[0].text);
		// After 300 frames the button is expected to be turned about z.
		Frames(300);
		Assert.NotEqual(0, d.buttonTexts[0].transform.localEulerAngles.z);
		d.buttonTexts[0].GetComponent<Button>().onClick.Invoke();
		Host.StepSeconds(0.6f);
		Frames();
		Assert.Equal(new[] { DialogEndingType.BothLeave, DialogEndingType.NPCLeavePlayerSad }, ended);
		Assert.Same(sad, s.subScenes.currentState);
		NoExceptions();
	}

	[Fact]
	public void StupsSwipeTurnsFirstLeavesAndReturnsATapPokesAlongThenTheHitEnds()
	{
		StupsController row = null;
		SubSceneState hit = null;
		// n = 0, 1, 2 numbers the passive, poke and hit animation variants.
		var n = Enumerable.Range(0, 3);
		var s = LoadGameScene(g =>
		{
			var sub = Sub(g, "stups");
			hit = Ending(sub, Sub(g, "hit"), "hit");
			var fsm = Under<ObjectFSM>(sub);
			row = fsm.gameObject.AddComponent<StupsController>();
			row.dir = Direction.Right;
			// Characters stand at x -3, -1, 1 and 3, and the last one is the one that gets hit.
			for (int i = 0; i < 4; i++) row.characters.Add(Ch(2 * i - 3));
			row.hitCutCharacter = row.characters[3];
			State<StupsApproachState>(fsm).controller = row;
			State<StupsWaitState>(fsm).controller = row;
		}, Anims("stupsrelaxed stupstense stupsrelaxed-active-stupstense stupsrelaxed-fall-lieslope lieslope direct-hit-stupstense direct-poke-stupstense " +
			string.Join(" ", n.Select(i => $"stupsrelaxed-passive-{i}-stupstense stupstense-{i}-stupsrelaxed")),
			n.Select(i => A($"stupstense-poke-{i}-stupstense", 1, "action-stups")).Concat(n.Select(i => A($"stupstense-hit-{i}-stupstense", 1, "action-hit")))
			.Concat(new[] { A("stupsrelaxed-turn-stupsrelaxed", flip: true), A("stupsrelaxed-leave-walk", flip: true), A("walk-loop-walk", dx: -1) }).ToArray()));
		var c = row.characters;
		var events = new List<string>();
		// Logged as the character's index followed by the event name, for example "0action-stups".
		row.OnAnimationEvent += (ch, e) => events.Add(c.IndexOf(ch) + e);
		Tick(4);
		// The swipe starts on character 1 at x -1 and moves 1.3 units left.
		Drag(new Vector2(-1, 1), new Vector2(-2.3f, 1), 3, 5);
		Tick(3);
		Assert.Equal(Direction.Left, c[1].lookDir);
		// After the first click at this screen point, character 0 is expected to settle relaxed.
		// After the second it walks off past x -4 and returns to x -3.
		Click(new Vector2(20, 300));
		Tick(3);
		Assert.Equal("anim-stupsrelaxed", c[0].queueEndAction);
		Click(new Vector2(20, 300));
		Tick(4);
		Assert.True(c[0].transform.position.x < -4);
		Tick(2);
		Assert.Equal(Direction.Left, Scene.lastSceneDirection);
		Assert.Equal(-3, c[0].transform.position.x, 3);
		Assert.Equal(Direction.Right, c[1].lookDir);
		Frames();
		Assert.IsType<StupsWaitState>(row.GetComponent<ObjectFSM>().currentState);

		Tick(4);
		// Tapping character 3 makes characters 0 and 1 poke in turn; character 2 then becomes
		// active and lastTouched is cleared.
		Click(At(c[3]));
		Tick(12);
		Assert.Equal(new[] { "0action-stups", "1action-stups" }, events);
		Assert.Same(c[2], row.activeCharacter);
		Assert.Null(row.lastTouched);
		// The hit comes from character 2, which lays character 3 on the slope and makes character
		// 1 active; the "hit" ending follows.
		Click(At(c[2]));
		Tick(6);
		Assert.Equal("2action-hit", events.Last());
		Assert.Equal("anim-lieslope", c[3].queueEndAction);
		Assert.Same(c[1], row.activeCharacter);
		Frames();
		Assert.Same(hit, s.subScenes.currentState);

		// On a later entry the WebGL keep-alive jumps past the hit, which keeps the camera unzoomed.
		Game.fixWebgl = true;
		(row.cutFromButtonToHitCharacter, row.cutFromNightCharacter) = (c[1], c[1]);
		// Starting from 0.65 shows that entering the wait state puts maxScale back to exactly 1.
		s.camera.maxScale = 0.65f;
		row.GetComponent<ObjectFSM>().SetStateByType<StupsWaitState>();
		Assert.Equal(1, s.camera.maxScale);
		NoExceptions();
	}
}
