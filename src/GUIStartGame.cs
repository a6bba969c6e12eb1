/*
 * Shows the loading indicator and picks where play starts. A pending scene id is loaded first.
 * Otherwise, in the editor, a configured test scene is used. Otherwise the saved progress level is
 * loaded if progress is not finished. If none of these apply, the level screen opens. The loading
 * indicator is hidden again when this state exits.
 */
using System.Collections;
using UnityEngine;

public class GUIStartGame : GUIState
{
    public override void OnEnterState()
    {
        GameGUI.ShowLoading(true);
        if (Scene.atmoManager)
        {
            Scene.atmoManager.overrideAtmo = AtmoType.Inside;
        }

        Time.timeScale = 1;

        StartCoroutine(StartGame());

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        GameGUI.ShowLoading(false);
        base.OnExitState();
    }

    IEnumerator StartGame()
    {
        // -1 marks "no pending scene"; the callback sets it back to -1 after loading, so a later
        // start does not reload it.
        if (Scene.sceneIdToLoad != -1)
        {
            Scene.SetScene(Scene.sceneIdToLoad,
                callback: delegate
                {
                    Scene.sceneIdToLoad = -1;
                    fsm.SetStateByType<GUIPlay>();
                }
            );
            yield break;
        }


        // The editor-only test scene is set directly on the sub-scene FSM, with no scene load, and
        // play starts immediately.
        if (Application.isEditor && Scene.instance && Scene.instance.testScene)
        {
            Scene.instance.subSceneFsm.SetState(Scene.instance.testScene);
            Scene.testSceneLoaded = true;
            fsm.SetStateByType<GUIPlay>();
            yield break;
        }

        if (!Progress.finished)
        {
            Scene.SetScene(Progress.levelProgress, delegate
            {
                fsm.SetStateByType<GUIPlay>();
            });
            yield break;
        }

        // Reached only once progress is finished, so a completed game opens the level list instead
        // of a level.
        fsm.SetStateByType<GUILevels>();
    }
}
