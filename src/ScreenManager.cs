/*
 * Estimates the physical screen size in inches from pixel size and dpi to classify small screens.
 * It also broadcasts resolution changes to static listeners, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenManager : MonoBehaviour {

	private const float iPhone6PlusSize = 2.7032669f;

	public float _defaultDpi = 92;
	public float _bigScreenSize = iPhone6PlusSize;

	public static event System.Action OnResolutionChanged;
	public static event System.Action OnResolutionChangedLate;

	public static float screenRatio { get { return (float)Screen.width/Screen.height; } }

	public static float physicalDpi {
		get {
			if (!instance) instance = FindObjectOfType<ScreenManager>();
			// Screen.dpi is 0 when unknown; then the scene's default dpi is used, and 72 only when
			// no ScreenManager exists.
			if (Screen.dpi != 0) return Screen.dpi;
			if (instance) return instance._defaultDpi;
			
			return Mathf.Max(Screen.dpi, 72f);
		}
	}
	public static float smallScreenScale { get { return 1; } }
	public static float bigScreenScale { get { return 0.5555f; } }

	public static float physicalBigScreenSize {
		get {
			if (instance) return instance._bigScreenSize;
			return iPhone6PlusSize;
		}
	}
	public static bool IsSmallScreen {
		get {
			if (!instance) instance = FindObjectOfType<ScreenManager>();
			// Example: 1080 pixels at 400 dpi is 2.7 inches, below 2.7032669, so the screen counts
			// as small.
			return physicalHeight < physicalBigScreenSize;
		}
	}

	public static float physicalHeight { get { return Camera.main.pixelHeight / physicalDpi; } }
	public static float physicalWidth { get { return Camera.main.pixelWidth / physicalDpi; } }

	private static ScreenManager instance;

	float lastWidth, lastHeight;
	void Awake () {
		instance = this;
		SendEvent();
	}

	void Start () {
		SendEvent();
	}

	/// <summary>
	/// The stored sizes start at 0, so the first Update fires the events again after Awake and
	/// Start.
	/// </summary>
	void Update () {
		if (Screen.width != lastWidth || Screen.height != lastHeight) {
			lastWidth = Screen.width;
			lastHeight = Screen.height;
			SendEvent();
		}
	}

	void SendEvent () {
		if (OnResolutionChanged != null) OnResolutionChanged();
		// Late listeners run after every regular listener for the same change.
		if (OnResolutionChangedLate != null) OnResolutionChangedLate();
	}
}
