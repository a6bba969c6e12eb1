/*
 * Hooks that log at error level; SwitchLight also inverts the main camera.
 */
using UnityEngine;

public class SceneState : MonoBehaviour {

	public void SwitchLight () {
		Debug.LogError("invert");
		Scene.mainCamera.Invert();
	}

	public void End () {
		Debug.LogError("end");
	}
}
