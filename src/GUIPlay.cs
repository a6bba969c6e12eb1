/*
 * GUI state for active gameplay. Entering it enables the frame loop, restores input, runs time at
 * normal speed, clears the atmosphere override and unmutes music. Exiting reverses all of this,
 * freezing the game for whichever GUI state follows. Escape or OnPause switches to the level
 * screen.
 */
using UnityEngine;

public class GUIPlay : GUIState
{
    public GameObject pauseButton;
    bool ingameInput = true;

    public override void OnEnterState()
    {
        FrameTickManager.frameLoopEnabled = true;
        Game.input.inputEnabled = ingameInput;
        Time.timeScale = 1;
        Scene.atmoManager.overrideAtmo = AtmoType.None;
        MusicPlayer.instance.Mute(false);

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        FrameTickManager.frameLoopEnabled = false;
        // Remembers whether input was enabled at exit, so re-entering restores that value instead
        // of always enabling input.
        ingameInput = Game.input.inputEnabled;
        Game.input.inputEnabled = false;
        Time.timeScale = 0;
        // While paused, the atmosphere is forced to match the camera: Inside when inverted,
        // Outside otherwise.
        Scene.atmoManager.overrideAtmo = Scene.mainCamera.isInverted ? AtmoType.Inside : AtmoType.Outside;
        // Checked for existence here but not on enter, so exiting also works when no music player
        // exists.
        if (MusicPlayer.instance) MusicPlayer.instance.Mute(true);

        base.OnExitState();
    }

    public void OnPause()
    {
        fsm.SetStateByType<GUILevels>();
    }

    public override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnPause();
        }

        base.Update();
    }

    void LateUpdate()
    {
        if (pauseButton)
        {
            // The pause button's visibility follows the current sub-scene's showPauseButton flag
            // every frame.
            pauseButton.SetActiveWithCheck((Scene.instance.subSceneFsm.currentState as SubSceneState).showPauseButton);
        }
    }
}
