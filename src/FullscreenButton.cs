/*
 * Each frame, shows the enter-fullscreen button while windowed on web player or standalone, and
 * the exit button while fullscreen on WebGL or web player. SetFullscreen switches to the desktop
 * resolution or to an 800x500 window.
 */
using UnityEngine;

public class FullscreenButton : MonoBehaviour 
{
	public GameObject enterFullscreenButton;
	public GameObject exitFullscreenButton;

	public bool useFullscreenEnterButton
	{
		get
		{
			if (Game.platformIsWebplayer || Game.platformIsStandalone)
				return true;

			return false;
		}
	}

	public bool useFullscreenExitButton
	{
		get
		{
			// Standalone gets no exit button.
			if (Game.platform == RuntimePlatform.WebGLPlayer || Game.platformIsWebplayer)
				return true;

			return false;
		}
	}

	public void SetFullscreen(bool fullscreen)
	{
		if (fullscreen)
		{
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		}
		else
		{
			Screen.SetResolution(800, 500, false);
		}
	}

	void Update()
	{
		exitFullscreenButton.SetActiveWithCheck(Screen.fullScreen && useFullscreenExitButton);
		enterFullscreenButton.SetActiveWithCheck(!Screen.fullScreen && useFullscreenEnterButton);
	}
}
