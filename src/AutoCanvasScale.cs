/*
 * Every late update, in edit mode too, sets the canvas scale from its camera's pixel height:
 * height/768 on small screens, height/640 otherwise, times ScreenManager's factor. It skips the
 * update while no camera is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoCanvasScale : MonoBehaviour {
    Canvas canvas;

	// Update is called once per frame
	void LateUpdate () {
        if (!canvas) {
            canvas = GetComponent<Canvas>();
        }

        if (!canvas.worldCamera)
        {
            return;
        }

        if (ScreenManager.IsSmallScreen)
        {
            canvas.scaleFactor = canvas.worldCamera.pixelHeight / 768f * ScreenManager.smallScreenScale;
        }
        else
        {
            canvas.scaleFactor = canvas.worldCamera.pixelHeight / 640f * ScreenManager.bigScreenScale;
        }
	}
}
