/*
 * Level-select GUI state. The resume button appears only once a scene has been loaded. A debug
 * menu toggles on a six-finger touch, RightShift+D, or Escape while it is open.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GUILevels : GUIState 
{
	bool touchesReleased;

	public GameObject debugMenu;
	public GameObject resumeButton;

	public ConfirmDialog confirmDialog;

	public override void OnEnterState()
	{		
		resumeButton.SetActive(Scene.lastLoadedSceneId >= 0);
		debugMenu.SetActive(false);
		
		base.OnEnterState();
	}

	public override void OnExitState ()
	{
		base.OnExitState();
	}

	public override void Update ()
	{	
		// Lifting all fingers re-arms the touch toggle.
		if (Input.touchCount == 0)
		{
			touchesReleased = false;
		}
		// touchesReleased latches, so a held six-finger touch toggles the menu once instead of
		// every frame.
		if ((Input.touchCount >= 6 && !touchesReleased)
			|| (Input.GetKeyDown(KeyCode.D) && Input.GetKey(KeyCode.RightShift))
			|| (debugMenu.activeSelf && Input.GetKeyDown(KeyCode.Escape)))
		{
			touchesReleased = true;
			debugMenu.SetActive(!debugMenu.activeSelf);
		}
		// Escape resumes play only if a scene was loaded and the confirm dialog is closed.
		if (Input.GetKeyDown(KeyCode.Escape) && Scene.lastLoadedSceneId != -1 && !confirmDialog.isDialogActive)
		{
			fsm.SetStateByType<GUIPlay>();
		}

		base.Update();
	}
}
