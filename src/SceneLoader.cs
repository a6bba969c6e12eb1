/*
 * Loads a scene asynchronously by build index, raising OnStartLoadScene before the load and
 * OnSceneLoaded, then the callback, once it finishes.
 */
using UnityEngine;
using System.Collections;

public class SceneLoader : MonoBehaviour {

	public void LoadScene (int sceneId, System.Action callback = null) {
		// Stopping earlier coroutines means a superseded load never fires its completion event or
		// callback.
		StopAllCoroutines();

		StartCoroutine(LoadScene_Coroutine(sceneId, callback));
	}

	IEnumerator LoadScene_Coroutine (int sceneId, System.Action callback) {

		if (sceneId < 0 || sceneId > Application.levelCount-1) throw new UnityException("Can't load level " + sceneId);
		if (OnStartLoadScene != null) OnStartLoadScene();
		AsyncOperation asop = Application.LoadLevelAsync(sceneId);
		while (!asop.isDone) yield return 0;
		if (OnSceneLoaded != null) OnSceneLoaded();
		if (callback != null) callback();
	}

	public event System.Action OnStartLoadScene;
	public event System.Action OnSceneLoaded;
	public delegate IEnumerator AfterLoadOperation ();
}
