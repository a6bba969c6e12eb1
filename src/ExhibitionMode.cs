/*
 * Acts as an idle reset. Once any mouse click or movement has been seen, it counts real time
 * without input and, after resetTime seconds, resets to scene 0. The mode flag is persisted in
 * PlayerPrefs.
 */
using UnityEngine;

public class ExhibitionMode : MonoBehaviour
{
	/// <summary>
	/// Null means not yet read, so PlayerPrefs is read only once, on first access.
	/// </summary>
	private static bool? _modeEnabled;

	public static bool modeEnabled
	{
		get
		{
			if (_modeEnabled == null)
			{
				_modeEnabled = PlayerPrefs.GetInt("exhibitionModeEnabled", 0) == 1;
			}

			return _modeEnabled.Value;
		}
		set
		{
			// Writes to PlayerPrefs only when the value actually changes.
			if (_modeEnabled == value)
				return;

			_modeEnabled = value;
			PlayerPrefs.SetInt("exhibitionModeEnabled", value ? 1 : 0);
		}
	}
	
	public float resetTime = 99;
	
	private float timeSinceLastInput;
	private Vector3 lastMousePosition;
	private bool sequenceStarted;

	private void Update()
	{
		if (!modeEnabled)
		{
			timeSinceLastInput = 0;
			sequenceStarted = false;
			return;
		}
		if (Input.GetMouseButton(0) || lastMousePosition != Input.mousePosition)
		{
			timeSinceLastInput = 0;
			if (!sequenceStarted)
			{
				sequenceStarted = true;
			}
		}
		else
		{
			// The timer runs only after input has been seen, so an untouched screen is not reset
			// again and again.
			if (sequenceStarted)
			timeSinceLastInput += Game.realDeltaTime;
		}
		if (timeSinceLastInput > resetTime)
		{
			timeSinceLastInput = 0;
			sequenceStarted = false;
			Scene.ResetAndSetScene(0);
		}
		// Stored after the checks so that next frame's comparison detects movement.
		lastMousePosition = Input.mousePosition;
	}
}
