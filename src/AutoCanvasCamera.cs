using UnityEngine;

public class AutoCanvasCamera : MonoBehaviour {
    Canvas c;
	// Update is called once per frame
	void Update () {
        if (!c) {
            c = this.GetComponent<Canvas>();
        }

        // Only set when empty. Checked every frame, so a canvas that exists before the main camera
        // picks it up later.
        if (!c.worldCamera) {
            c.worldCamera = Camera.main;
        }
	}
}
