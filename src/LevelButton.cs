/*
 * Updates a level select button every frame from Progress.levelProgress. It shows a solved image,
 * unlocks the image, button and frame, and pulses the frame of the last loaded level. Pressing it
 * either resumes that level or resets and loads this one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelButton : MonoBehaviour
{
    public int sceneId;
    public Image image;
    public Image frame;
    public Sprite playButton;
    public Sprite solvedImage;
    public Sprite unlockedFrame;
    public Sprite lockedFrame;
    Button button;

    void Start()
    {
        button = GetComponent<Button>();
    }

    void Update()
    {
        // Strictly greater means solved. For example, with progress 3, levels 0 to 2 show the
        // solved image and level 3 shows the default.
        if(Progress.levelProgress > sceneId)
        {
            image.overrideSprite = solvedImage;
        }
        else
        {
            image.overrideSprite = null;                
        }
        // Levels up to and including the progress value are playable; with progress 3, level 4 is
        // hidden and not interactable.
        image.enabled = Progress.levelProgress >= sceneId;
        button.interactable = Progress.levelProgress >= sceneId;

        if (Progress.levelProgress >= sceneId)
        {
            frame.sprite = unlockedFrame;
        }
        else
        {
            frame.sprite = lockedFrame;
        }

        if (Scene.lastLoadedSceneId == sceneId)
        {
            float pulsationSpeed = 10f;
            // The scale alternates every 0.1 s. At time 0.05, 0.05×10 % 2 = 0.5, so the scale is
            // 1; at time 0.15 it is 1.5, giving 0.965. Real time is used, so this keeps pulsing
            // while timeScale is 0.
            frame.transform.localScale = Vector3.one * (Time.realtimeSinceStartup * pulsationSpeed % 2f <= 1f ? 1f : 0.965f);
        }
        else
        {
            frame.transform.localScale = Vector3.one;
        }
    }

    public void OnButtonPress()
    {
        // Pressing the last loaded level resumes play; holding Left Shift forces a reset and
        // reload instead.
        if (Scene.lastLoadedSceneId == sceneId && !Input.GetKey(KeyCode.LeftShift))
        {
            GameGUI.instance.fsm.SetStateByType<GUIPlay>();
        }
        else
        {
            GameGUI.instance.fsm.SetStateByType<GUIReset>();
            Scene.ResetAndSetScene(sceneId);
        }
    }
}
