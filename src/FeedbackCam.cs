/*
 * Keeps its camera's orthographic size tied to the screen's physical height, and gives a particle
 * scale relative to the main camera's view size without the scene scale.
 */
using UnityEngine;

public class FeedbackCam : MonoBehaviour {
	
	public Camera cam;
	public float speedInfluence = 0.5f;
	public float scale = 6f;
	public float particleToScreenScale = 0.1f;
	
	public float particleScale {
		get {
			return (cam.orthographicSize / (Scene.mainCamera.cam.orthographicSize / Scene.mainCamera.sceneScale)) * particleToScreenScale;
		}
	}
	
	void Update() {
		if (!cam) {
			cam = GetComponent<Camera>();
		}
		
		cam.orthographicSize = Screen.height / ScreenManager.physicalDpi / scale;
	}
}
