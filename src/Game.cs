/*
 * Holds global game state as a singleton. Awake keeps the first instance, caches the scene's
 * SceneLoader and InputManager in statics, caps the frame rate at 60 and lowers background loading
 * priority. Update measures unscaled frame time. The platform and input queries let the editor act
 * as another platform or as a touch device.
 */
using UnityEngine;

public class Game : MonoBehaviour {
	
	public static Game instance;
	public static SceneLoader sceneLoader;
	public static InputManager input;
	public static bool isQuitting { get; private set; }
	
	/// <summary>
	/// Uses realtimeSinceStartup, so Time.timeScale has no effect. On the first Update the previous
	/// value is 0, so this value equals the whole time since startup.
	/// </summary>
	public static float realDeltaTime { get; private set; }
	private float lastRealTimeSinceStartup;
	
	public static bool fixWebgl;
	
	private Language _language;
	
	public static bool useMouseInput {
		get {
			// In the editor with testTouchInput ticked, the mouse is reported absent so that
			// callers take their touch paths.
			if(Application.isEditor && instance && instance.testTouchInput) {
				return false;
			}
			return Input.mousePresent;
		}
	}
	
	public static RuntimePlatform platform {
		get {
			// In the editor this returns the platform chosen in the inspector. Without an instance
			// it falls back to the real platform.
			if(instance && Application.isEditor) {
				return instance.editorTestPlatform;
			}
			return Application.platform;
		}
	}
	
	public static bool platformIsWebplayer {
		get {
			return Application.isWebPlayer;
		}
	}
	
	/// <summary>
	/// Goes through the platform property, so an editor test platform of a standalone player counts
	/// as standalone.
	/// </summary>
	public static bool platformIsStandalone {
		get {
			return platform == RuntimePlatform.LinuxPlayer || platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.OSXPlayer;
		}
	}
	
	public RuntimePlatform editorTestPlatform = Application.platform;

	internal bool fixBool;
	
	public Language language { 
		get {
			return _language;
		} 
		set {
			_language = value;
		}
	}
	
	/// <summary>
	/// Casts straight to and from the enum with no range check, so any int is stored as a Language
	/// value.
	/// </summary>
	public int languageInt {
		set {
			language = (Language)value;
		}
		get {
			return (int)language;
		}
	}

	void Awake () {
		// A later copy destroys its whole GameObject and returns before it can overwrite the
		// statics.
		if(instance) {
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		Application.targetFrameRate = 60;

		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		sceneLoader = FindObjectOfType<SceneLoader>();
		input = FindObjectOfType<InputManager>();

		FixWebGL();

		// Quits when Unity can check integrity and reports that the build was altered.
		if(Application.genuineCheckAvailable && !Application.genuine) {
			Application.Quit();
		}
	}
	
	void Update() {
		realDeltaTime = Time.realtimeSinceStartup - lastRealTimeSinceStartup;
		lastRealTimeSinceStartup = Time.realtimeSinceStartup;
	}
	
	void OnApplicationQuit () {
		isQuitting = true;
	}

	public bool testTouchInput;

	void FixWebGL(){

		//	NOTE: THIS IS A HACK FIX TO HIDE AN ERROR I don't UNDERSTAND!
		//	THIS DOESN'T SHOW OUT IN EDITOR but in new WEbGL it is 
		//	'colliders' is not a field of 'MonoBehaviour'
		//	I can't for the life of me work out WTF causes it.

		EventRelay fixEventRelay = null;
		if( fixEventRelay != null ) fixEventRelay.Invoke();

		CableScene1 cableScene1 = null;
		if( cableScene1 != null ){
			cableScene1.OnReleasePlugged();
			cableScene1.OnPlug();
		}

		CableScene3 cableScene3 = null;
		if( cableScene3 != null ){
			cableScene3.Plug(0);
			cableScene3.Unplug(0);
			cableScene3.OnButtonToggle();
			cableScene3.UnplugRightCable();
			cableScene3.UnplugLeftCable();
		}
		
		CableScene5 cableScene5 = null;
		if( cableScene5 != null ){
			cableScene5.UpdateConnected();
		}
		
		CableScene6 cableScene6 = null;
		if( cableScene6 != null ){
			cableScene6.ZoomOut();
		}
		
		SliderMotorTarget sliderMotorTarget = null;
		if( sliderMotorTarget != null ){
			sliderMotorTarget.AnimateTo(0);
		}
		
		CableScene2 cableScene2 = null;
		if( cableScene2 != null ){
			cableScene2.OnCablePlug();
			cableScene2.OnPressButton();
		}

		Cable cable = null;
		if( cable ){
			cable.SetKinematic(false);
		}

	}


}
