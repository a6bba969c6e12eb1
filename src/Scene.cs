/*
 * Acts as the scene-wide hub. Awake sets the static instance and caches the manager objects found
 * in the loaded scene. Sub-scenes are switched through subSceneFsm; entering one from
 * loadableScenes records its index and raises saved progress to it. SetSceneCoroutine first runs
 * every sub-scene that has a physics relax time at ten-times speed, then enters the requested one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene : MonoBehaviour {
	
	public static Scene instance;
	public static AtmoManager atmoManager;
	public static CharacterManager characterManager;
	public static AnimationManager animationManager;
	public static MainCamera mainCamera;

	public static int sceneIdToLoad = -1;
	public static int lastLoadedSceneId = -1;
	private static bool isRelaxingPhysics;
	public ObjectFSM subSceneFsm;
	public SubSceneState testScene;
	public static bool testSceneLoaded;

	public List<SubSceneState> loadableScenes;
	public static Direction lastSceneDirection;
	
	void Awake () {
		instance = this;

		characterManager = FindObjectOfType<CharacterManager>();
		animationManager = FindObjectOfType<AnimationManager>();
		atmoManager = FindObjectOfType<AtmoManager>();
		mainCamera = FindObjectOfType<MainCamera>();

		if (Game.fixWebgl) ExitGame();
	}

	public static void SceneEntered (SubSceneState scene) {
		// Sub-scenes passed through during relaxation are not counted as visited, so they don't
		// raise progress.
		if (isRelaxingPhysics) return;
		if (instance.loadableScenes.Contains(scene)) {
			lastLoadedSceneId = instance.loadableScenes.IndexOf(scene);
			if (Progress.levelProgress < lastLoadedSceneId) Progress.levelProgress = lastLoadedSceneId;
		}
	}

	public void ExitGame () {
		lastLoadedSceneId = -1;
		Game.sceneLoader.LoadScene(0);
	}

	public static void ResetAndSetScene (int sceneId) {
		sceneIdToLoad = sceneId;
		Game.sceneLoader.LoadScene(0);
	}

	public static void SetScene (int id, System.Action callback) {
		instance.StartCoroutine(SetSceneCoroutine(id, callback));
	}

	public static IEnumerator SetSceneCoroutine (int id, System.Action callback) {
		lastSceneDirection = Direction.None;

		// WaitForSeconds counts scaled time, so at scale 10 a relax time of 2 takes 0.2 real
		// seconds.
		Time.timeScale = 10;
		isRelaxingPhysics = true;
		for (int i = 0; i < instance.loadableScenes.Count; i++) {
			if (instance.loadableScenes[i].physicsRelaxTime > 0) {
				instance.subSceneFsm.SetState(instance.loadableScenes[i]);
				
				yield return new WaitForSeconds(instance.loadableScenes[i].physicsRelaxTime);
			}
		}
		isRelaxingPhysics = false;
		Time.timeScale = 1;
		
		// id indexes loadableScenes in the same order that SceneEntered uses for
		// lastLoadedSceneId.
		SubSceneState scene = instance.loadableScenes[id];
		instance.subSceneFsm.SetState(scene);

		if (callback != null) callback();
	}
}
