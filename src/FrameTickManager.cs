/*
 * Runs a fixed-rate game tick separate from Unity's frame rate. A coroutine calls FrameTick, which
 * raises OnFrameTick and then OnLateFrameTick, and then waits until deltaTime of real time has
 * passed. Fast-forward ticks every rendered frame, and manual mode waits for the T key.
 */
using UnityEngine;
using System.Collections;
using System;

public class FrameTickManager : MonoBehaviour {

	//	When testing in editor this is really usefull!
	public static bool manualFrameAdvance = false;
	public static bool fastForward = false;

	public static bool frameLoopEnabled = true;
	public static float fps = 12;
	public static float deltaTime { get { return 1f / fps; } }
	
	public static float lastFrameTickTime { get; private set; }
	
	public static float time = 0;
	
	public static event Action OnFrameTick;
	public static event Action OnLateFrameTick;

	void Start () {
		StartCoroutine(FrameTickLoop());
	}

	void OnSceneWasLoaded(){
		FrameTick();
	}

	IEnumerator FrameTickLoop() {
		while (true) {
			FrameTick();
			if (manualFrameAdvance) {
				while (manualFrameAdvance && !Input.GetKeyDown(KeyCode.T)) {
					yield return 0;
				}
				yield return 0;				
			} else{
				if( fastForward ){
					yield return 0;
				}else{
					yield return 0;
					while( (Time.time - lastFrameTickTime) < deltaTime || !frameLoopEnabled )
						yield return 0;
				}
			}
		}
	}
	
	public static void FrameTick() {
		// Time advances by the nominal step rather than the measured one, so at 12 fps each tick
		// adds about 0.083 s even when frames run late.
		time += deltaTime;
		
		lastFrameTickTime = Time.time;
		if( OnFrameTick != null )
			OnFrameTick();
		if( OnLateFrameTick != null )
			OnLateFrameTick();
	}
}
