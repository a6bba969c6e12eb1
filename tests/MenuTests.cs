/*
 * Tests the menus, progress and dialogs by booting through scene 0 into a game scene that Boot
 * assembles: a GameGUI driven by an ObjectFSM with start, play, level-menu and reset states, plus
 * sub-scenes A, B and C. The fields hold that scene's parts and are assigned again on each load,
 * so after a reset they point at the new objects. Tests set PlayerPrefs before booting, then step
 * frames, press keys or invoke button clicks, and assert the GUI state, the current sub-scene and
 * the saved progress. The dialog, share and fullscreen tests build their components alone, without
 * booting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using End = SubSceneState.SceneEnd;

/// <summary>Jobs 2–12: the game scene with its GameGUI, as the scene holds it; scene 0 is the boot scene, so a reset
/// loads the game scene again and makes a new Game, as nothing keeps the old one.</summary>
public class MenuTests : TestBase
{
	GameScene s;
	List<SubSceneState> subs;
	GameGUI gui;
	GUILevels levels;
	ConfirmDialog dialog;
	DebugMenu debug;
	Text loading;
	Button pause, resume, quit, resetProgress;
	/// <summary>
	/// Four distinct sprites, so the asserts can tell which look a level button takes.
	/// </summary>
	readonly Sprite play = new Sprite(), solved = new Sprite(), unlocked = new Sprite(), locked = new Sprite();

	static T Make<T>(string name, Component parent) where T : Component
	{
		var go = new GameObject(name);
		// A null parent leaves the new object at the scene root.
		go.transform.SetParent(parent ? parent.transform : null);
		return go.AddComponent<T>();
	}

	static Button Btn(Component parent, UnityAction action)
	{
		var b = Make<Button>("Button", parent);
		b.onClick.AddListener(action);
		return b;
	}

	static ToggleGroup Group(DebugMenu menu, System.Action<Toggle> handler, params string[] names)
	{
		var group = Make<ToggleGroup>("Group", menu);
		foreach (string n in names)
		{
			var t = Make<Toggle>(n, group);
			t.group = group;
			// Each toggle passes itself to the handler whenever its value changes, whether it
			// turns on or off.
			t.onValueChanged.AddListener(_ => handler(t));
		}
		return group;
	}

	/// <summary>Boots into the game scene with sub-scenes A, B, C; extra adds to each load.</summary>
	void Boot(System.Action<GameScene> extra = null)
	{
		Host.RegisterScene(0, "boot", () => new GameObject("Startup", typeof(Startup)));
		s = LoadGameScene(x =>
		{
			// The index in subs matches the scene id used by levelProgress and ResetAndSetScene,
			// as the tests below check.
			subs = new[] { "A", "B", "C" }.Select(n => AddSubScene(x, n)).ToList();
			var fsm = new GameObject("GameGUI").AddComponent<ObjectFSM>();
			gui = fsm.gameObject.AddComponent<GameGUI>();
			loading = Make<Text>("Loading", gui);
			loading.gameObject.AddComponent<LoadingText>();
			gui.loading = loading.gameObject;
			fsm.startState = Make<GUIStartGame>("Start", gui);
			var playing = Make<GUIPlay>("Play", gui);
			pause = Btn(playing, playing.OnPause);
			playing.pauseButton = pause.gameObject;
			levels = Make<GUILevels>("Levels", gui);
			Make<GUIReset>("Reset", gui);
			// Resume switches the FSM by the state's type name.
			resume = Btn(levels, () => fsm.SetStateByType("GUIPlay"));
			levels.resumeButton = resume.gameObject;
			Make<CreateButtonForLevels>("LevelList", levels).buttonPrefab = Host.Prefab(() =>
			{
				var lb = new GameObject("LevelButton", typeof(Image), typeof(Button)).AddComponent<LevelButton>();
				lb.image = lb.GetComponent<Image>();
				// Each level button starts showing the play sprite; the solved, unlocked and
				// locked sprites are set for its other looks.
				lb.image.sprite = lb.playButton = play;
				lb.solvedImage = solved; lb.unlockedFrame = unlocked; lb.lockedFrame = locked;
				lb.frame = Make<Image>("frame", lb);
				Make<Text>("Text", lb);
				lb.GetComponent<Button>().onClick.AddListener(lb.OnButtonPress);
				return lb.gameObject;
			});
			debug = Make<DebugMenu>("Debug", levels);
			levels.debugMenu = debug.gameObject;
			// There are seven progress toggles, for values 0 to 6.
			debug.progressGroup = Group(debug, debug.OnProgressToggle, "0", "1", "2", "3", "4", "5", "6");
			debug.languageGroup = Group(debug, debug.OnLanguageToggle, "En", "Fr");
			debug.exhibitionModeGroup = Group(debug, debug.OnExhibitionModeToggle, "True", "False");
			resetProgress = Btn(debug, debug.gameObject.AddComponent<Progress>().ResetProgress);
			levels.confirmDialog = dialog = Make<ConfirmDialog>("Confirm", levels);
			dialog.mainText = Make<Text>("Main", dialog);
			dialog.smallText = Make<Text>("Small", dialog);
			// The dialog stays hidden until something opens it.
			dialog.gameObject.SetActive(false);
			var qb = Make<QuitButton>("Quit", levels);
			qb.confirmDialog = dialog;
			quit = Btn(qb, qb.Quit);
			// The social and analytics integrations start with the scene, which
			// SignInAndAnalyticsStartWithTheGame checks.
			new GameObject("Services", typeof(SocialIntegration), typeof(UnityAnalyticsIntegration));
			extra?.Invoke(x);
		});
	}

	ObjectFSMState GuiState => gui.fsm.currentState;
	ObjectFSMState SubScene => s.subScenes.currentState;
	LevelButton[] Buttons => levels.GetComponentsInChildren<LevelButton>().OrderBy(b => b.sceneId).ToArray();

	[Fact]
	public void BeginPlayLoadsThePendingSceneElseTheProgressSceneAfterTheRelaxPassElseOpensTheLevelMenu()
	{
		PlayerPrefs.SetInt("levelProgress", 1);
		// Only A and C get a physics relax time of 2.
		Boot(x => subs[0].physicsRelaxTime = subs[2].physicsRelaxTime = 2);
		Frames();
		Assert.IsType<GUIStartGame>(GuiState);
		Assert.Same(subs[0], SubScene);
		// While relaxing, the game runs at time scale 10, and the loading text shows one more
		// visible dot per stage, the rest in a fully transparent colour tag.
		Assert.Equal(10, Time.timeScale);
		Assert.Equal("loading<color=#ffffff00>....</color>", loading.text);
		Frames(20);
		Assert.Same(subs[2], SubScene);
		Assert.Equal("loading.<color=#ffffff00>...</color>", loading.text);
		Frames(10);
		Assert.IsType<GUIPlay>(GuiState);
		// After relaxing A and then C, play opens saved level 1 (B), time scale returns to 1 and
		// the loading text is hidden.
		Assert.Same(subs[1], SubScene);
		Assert.Equal(1, Time.timeScale);
		Assert.False(loading.gameObject.activeSelf);
		Assert.Equal(1, Progress.levelProgress);

		Scene.ResetAndSetScene(2);
		Frames(40);
		Assert.IsType<GUIPlay>(GuiState);
		Assert.Same(subs[2], SubScene);
		// ResetAndSetScene plays the requested sub-scene and clears the pending id to -1
		// afterwards.
		Assert.Equal(-1, Scene.sceneIdToLoad);

		Progress.levelProgress = 6;
		s.scene.ExitGame();
		Frames(5);
		Assert.IsType<GUILevels>(GuiState);
		// With progress at 6, exiting the game opens the level menu with the resume button hidden.
		Assert.False(resume.gameObject.activeSelf);
	}

	[Fact]
	public void TheLevelMenuShowsProgressResetsIntoAPickedLevelAndResumesTheLastLoaded()
	{
		PlayerPrefs.SetInt("levelProgress", 1);
		Boot();
		Frames(2);
		pause.onClick.Invoke();
		Frames(2);
		LevelButton[] b = Buttons;
		Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, b.Select(x => x.GetComponentInChildren<Text>().text));
		// With progress 1, level 0 is shown as solved, level 1 as playable and level 2 as locked,
		// neither shown nor clickable.
		Assert.Equal(new Sprite[] { solved, play, play }, b.Take(3).Select(x => x.image.overrideSprite));
		Assert.Equal(new[] { unlocked, unlocked, locked }, b.Take(3).Select(x => x.frame.sprite));
		Assert.Equal(new[] { true, true, false }, b.Take(3).Select(x => x.image.enabled && x.GetComponent<Button>().interactable));

		Game game = Game.instance;
		b[0].GetComponent<Button>().onClick.Invoke();
		Assert.IsType<GUIReset>(GuiState);
		Frames(5);
		// Picking a level goes through GUIReset, which reloads the scene with a new Game, then
		// plays A.
		Assert.NotSame(game, Game.instance);
		Assert.IsType<GUIPlay>(GuiState);
		Assert.Same(subs[0], SubScene);

		game = Game.instance;
		pause.onClick.Invoke();
		Frames(2);
		Buttons[0].GetComponent<Button>().onClick.Invoke();
		Frames(5);
		// Picking the level that is already loaded resumes it without a reset.
		Assert.Same(game, Game.instance);
		Assert.IsType<GUIPlay>(GuiState);
	}

	[Fact]
	public void EscapeAndThePauseButtonPauseAndResumeWithInputAsItWas()
	{
		Boot();
		Frames(2);
		s.music.Play();
		// Input is disabled before the pause, to check that resuming restores it as it was.
		Game.input.inputEnabled = false;
		float ticks = FrameTickManager.time;
		PressKey(KeyCode.Escape);
		Assert.IsType<GUILevels>(GuiState);
		Frames(30);
		// While paused, frame ticks stop, time scale is 0, music stops and the atmosphere switches
		// to inside.
		Assert.Equal(ticks, FrameTickManager.time);
		Assert.Equal(0, Time.timeScale);
		Assert.False(s.music.isPlaying);
		Assert.True(s.atmo.inside.isPlaying && !s.atmo.outside.isPlaying);
		PressKey(KeyCode.Escape);
		Assert.IsType<GUIPlay>(GuiState);
		Frames(30);
		Assert.True(FrameTickManager.time > ticks);
		Assert.True(s.music.isPlaying && s.atmo.outside.isPlaying && !s.atmo.inside.isPlaying);
		Assert.False(Game.input.inputEnabled);

		pause.onClick.Invoke();
		Assert.IsType<GUILevels>(GuiState);
		resume.onClick.Invoke();
		Assert.IsType<GUIPlay>(GuiState);
	}

	[Fact]
	public void ProgressRisesWithLaterSubScenesOnlyAndResets()
	{
		// A ends into C, and C ends into B.
		Boot(x => { subs[0].endings.Add(new End { toState = subs[2] }); subs[2].endings.Add(new End { toState = subs[1] }); });
		Frames(2);
		subs[0].End();
		Frames(2);
		Assert.Same(subs[2], SubScene);
		Assert.Equal(2, PlayerPrefs.GetInt("levelProgress"));
		var e = Assert.Single(UnityAnalytics.events);
		Assert.Equal("game.levelProgress", e.name);
		// Reaching C saves progress 2 and sends one analytics event with levelId 2.
		Assert.Equal(2, e.data["levelId"]);
		subs[2].End();
		Frames(2);
		Assert.Same(subs[1], SubScene);
		Assert.Equal(2, Progress.levelProgress);
		// Moving back to B leaves progress at 2 and sends no new event.
		Assert.Single(UnityAnalytics.events);
		resetProgress.onClick.Invoke();
		Assert.Equal(0, Progress.levelProgress);
		// Resetting progress deletes the key, so the default -1 is returned.
		Assert.Equal(-1, PlayerPrefs.GetInt("levelProgress", -1));
	}

	[Fact]
	public void TheDebugMenuOpensByKeysOrSixTouchesAndItsTogglesSetTheirValues()
	{
		Boot();
		Frames(2);
		PressKey(KeyCode.Escape);
		Host.SetKey(KeyCode.RightShift, true);
		// In the level menu, D with right shift held opens the debug menu, and pressing it again
		// closes it.
		PressKey(KeyCode.D);
		Assert.True(debug.gameObject.activeSelf);
		Toggle[] t = debug.GetComponentsInChildren<Toggle>();
		// The toggles start at progress 0, English and exhibition mode off.
		Assert.Equal(new[] { "0", "En", "False" }, t.Where(x => x.isOn).Select(x => x.name));
		PressKey(KeyCode.D);
		Host.SetKey(KeyCode.RightShift, false);
		Assert.False(debug.gameObject.activeSelf);
		// Six touches held at once also open the debug menu.
		for (int i = 0; i < 6; i++) Host.SetTouch(i, new Vector2(100 + i * 50, 100));
		Frames(5);
		Assert.True(debug.gameObject.activeSelf);
		// Setting isOn fires onValueChanged, which passes the toggle to the debug menu's handler.
		foreach (string n in new[] { "3", "Fr", "True" }) t.First(x => x.name == n).isOn = true;
		Assert.Equal(3, Progress.levelProgress);
		Assert.Equal(Language.Fr, Game.instance.language);
		Assert.True(ExhibitionMode.modeEnabled);
	}

	[Fact]
	public void ExhibitionModeResetsToTheFirstSceneAfterResetTimeWithoutInput()
	{
		PlayerPrefs.SetInt("levelProgress", 1);
		PlayerPrefs.SetInt("exhibitionModeEnabled", 1);
		Boot(x => new GameObject("Exhibition").AddComponent<ExhibitionMode>().resetTime = 2);
		Frames(2);
		Game game = Game.instance;
		Host.SetMouse(new Vector2(10, 10));
		Frames(100);
		// 100 frames after the mouse moves are not enough for resetTime 2, but 30 more reset into
		// a new Game at A.
		Assert.Same(game, Game.instance);
		Frames(30);
		Assert.NotSame(game, Game.instance);
		Assert.IsType<GUIPlay>(GuiState);
		Assert.Same(subs[0], SubScene);
	}

	[Fact]
	public void DialogsAskFirstConfirmByButtonOrReturnCancelByEscapeAndDropASecondRequest()
	{
		// The WebGL keep-alive answers at wake, before any handler is set.
		Game.fixWebgl = true;
		var d = Make<ConfirmDialog>("Confirm", null);
		Game.fixWebgl = false;
		d.mainText = Make<Text>("Main", d);
		d.smallText = Make<Text>("Small", d);
		Button yes = Btn(d, d.Yes);
		d.gameObject.SetActive(false);
		var q = Make<QuitButton>("Quit", null);
		q.confirmDialog = d;
		var o = Make<OpenUrlButtonHandler>("Link", null);
		o.url = "http://example.org"; o.mainText = "Open the site?"; o.smallText = "in a browser"; o.target = d;
		Button quitButton = Btn(q, q.Quit), link = Btn(o, o.Open);

		link.onClick.Invoke();
		quitButton.onClick.Invoke();
		// The quit request made while the link dialog is open is dropped, so the link's texts
		// remain.
		Assert.Equal("Open the site?", d.mainText.text);
		Assert.Equal("in a browser", d.smallText.text);
		PressKey(KeyCode.Escape);
		Assert.False(d.gameObject.activeSelf);
		Assert.Empty(Host.openedUrls);
		// Escape closes the dialog without opening the link or quitting.
		Assert.False(Host.quitRequested);

		quitButton.onClick.Invoke();
		Assert.Equal("Do you want to quit?", d.mainText.text);
		// Return confirms the open dialog.
		PressKey(KeyCode.Return);
		Assert.True(Host.quitRequested);

		link.onClick.Invoke();
		yes.onClick.Invoke();
		Assert.False(d.gameObject.activeSelf);
		// The yes button confirms, closes the dialog and opens the link once.
		Assert.Equal(new[] { "http://example.org" }, Host.openedUrls);

		// A confirm that opens the next dialog leaves that dialog its own handler.
		int confirmed = 0;
		d.OpenDialog("first", "", () => d.OpenDialog("second", "", () => confirmed++, null), null);
		yes.onClick.Invoke();
		Assert.Equal("second", d.mainText.text);
		yes.onClick.Invoke();
		Assert.Equal(1, confirmed);
		NoExceptions();
	}

	[Fact]
	public void ShareButtonsOpenTheirLinksAndNativeSharePassesTheText()
	{
		var sh = Make<Sharing>("Share", null);
		// The buttons are invoked in this order, so the first opened link is the Facebook one and
		// the second the Twitter one.
		foreach (UnityAction a in new UnityAction[] { sh.ShareFacebook, sh.ShareTwitter, sh.ShareNative }) Btn(sh, a).onClick.Invoke();
		Assert.StartsWith("https://www.facebook.com/sharer/", Host.openedUrls[0]);
		Assert.StartsWith("https://twitter.com/home?status=", Host.openedUrls[1]);
		// Native share passes text that ends with the game's link.
		Assert.EndsWith("http://www.puzzlegame.example/", ShareBunch.lastSharedText);
	}

	[Fact]
	public void FullscreenButtonsFollowTheScreenAndSwitchIt()
	{
		var f = Make<FullscreenButton>("Fullscreen", null);
		f.enterFullscreenButton = Btn(f, () => f.SetFullscreen(true)).gameObject;
		f.exitFullscreenButton = Btn(f, () => f.SetFullscreen(false)).gameObject;
		Frames();
		Assert.True(f.enterFullscreenButton.activeSelf);
		// In a window, only the enter button shows.
		Assert.False(f.exitFullscreenButton.activeSelf);
		f.enterFullscreenButton.GetComponent<Button>().onClick.Invoke();
		Frames();
		Assert.True(Screen.fullScreen);
		Assert.Equal(1920, Screen.width);
		Assert.False(f.enterFullscreenButton.activeSelf);
		// In fullscreen at a width of 1920, both buttons are hidden.
		Assert.False(f.exitFullscreenButton.activeSelf);
		Screen.fullScreen = false;
		Frames();
		// Leaving fullscreen by other means brings the enter button back after one frame.
		Assert.True(f.enterFullscreenButton.activeSelf);
	}

	[Fact]
	public void CreditsStepThroughTheirEntriesAndEndPagesPageWithArrowsAndEscapeOpensTheLevels()
	{
		Credits credits = null;
		Pages pages = null;
		Button next = null;
		Boot(x =>
		{
			// An extra Credits sub-scene is added; A ends into it, and it ends into B.
			var sub = AddSubScene(x, "Credits", false);
			subs[0].endings.Add(new End { toState = sub });
			sub.endings.Add(new End { toState = subs[1] });
			credits = Make<Credits>("Credits", sub);
			credits.gameObject.AddComponent<GUICredits>();
			next = Btn(credits, credits.Next);
			credits.objs = new[] { "c0", "c1" }.Select(n => new GameObject(n)).ToList();
			pages = Make<Pages>("Pages", sub);
			pages.objs = new[] { "p0", "p1", "p2" }.Select(n => new GameObject(n)).ToList();
			pages.leftButton = Make<Button>("Left", pages);
			pages.rightButton = Make<Button>("Right", pages);
		});
		Frames(2);
		subs[0].End();
		Frames(2);
		bool[] Shown(IEnumerable<GameObject> l) => l.Select(g => g.activeSelf).ToArray();
		Assert.Equal(new[] { true, false }, Shown(credits.objs));
		// The first page shows with the right arrow visible and the left arrow hidden.
		Assert.Equal(new[] { true, false, false, true, false }, Shown(pages.objs.Append(pages.rightButton.gameObject).Append(pages.leftButton.gameObject)));
		pages.rightButton.onClick.Invoke();
		pages.rightButton.onClick.Invoke();
		// On the last page the right arrow hides and the left arrow shows.
		Assert.Equal(new[] { false, false, true, false, true }, Shown(pages.objs.Append(pages.rightButton.gameObject).Append(pages.leftButton.gameObject)));
		pages.leftButton.onClick.Invoke();
		Assert.True(pages.objs[1].activeSelf && pages.rightButton.gameObject.activeSelf);

		PressKey(KeyCode.Escape);
		// Escape opens the level menu from the credits, and resume returns to them.
		Assert.IsType<GUILevels>(GuiState);
		resume.onClick.Invoke();
		next.onClick.Invoke();
		Assert.Equal(new[] { false, true }, Shown(credits.objs));
		next.onClick.Invoke();
		Assert.Equal(new[] { false, false }, Shown(credits.objs));
		Frames(2);
		// Stepping past the last credit hides all entries and ends the sub-scene into B.
		Assert.Same(subs[1], SubScene);
	}

	[Fact]
	public void SignInAndAnalyticsStartWithTheGame()
	{
		Boot();
		Frames();
		Assert.Contains("Social: Failed to authenticate", Host.log);
		// The default placeholder app id is still in place.
		Assert.Equal("YOUR_UNITY_ANALYTICS_APP_ID", UnityAnalytics.appId);
	}

	[Fact]
	public void LevelButtonLooksEscapeBehindTheDialogAndExhibitionIdleTime()
	{
		PlayerPrefs.SetInt("levelProgress", 1);
		PlayerPrefs.SetInt("exhibitionModeEnabled", 1);
		Boot(x => new GameObject("Exhibition").AddComponent<ExhibitionMode>().resetTime = 1);
		Game game = Game.instance;
		Frames(200);
		// Without any input, 200 frames pass with no exhibition reset.
		Assert.Same(game, Game.instance);

		PressKey(KeyCode.Escape);
		LevelButton[] b = Buttons;
		var scales = new HashSet<float>();
		for (int i = 0; i < 12; i++) { Frames(); scales.Add(b[1].frame.transform.localScale.x); }
		// The playable level 1 frame pulses between scales 1 and 0.965, while the solved level 0
		// stays at scale 1.
		Assert.Equal(new[] { 1f, 0.965f }, scales.OrderByDescending(v => v));
		Assert.Equal(Vector3.one, b[0].frame.transform.localScale);

		quit.onClick.Invoke();
		PressKey(KeyCode.Escape);
		Assert.IsType<GUILevels>(GuiState);
		// Escape with the quit dialog open closes only the dialog and leaves the level menu open.
		Assert.False(dialog.gameObject.activeSelf);

		Host.SetKey(KeyCode.LeftShift, true);
		Frames();
		b[1].GetComponent<Button>().onClick.Invoke();
		Assert.IsType<GUIReset>(GuiState);
		// With left shift held, picking level 1 goes through GUIReset with scene 1 pending.
		Assert.Equal(1, Scene.sceneIdToLoad);
	}
}
