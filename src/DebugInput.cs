/*
 * Editor-only debug keys: T enables manual frame advance and Escape disables it, Space ends the
 * first SubSceneState found, and holding F fast-forwards frame ticks at time scale 5.
 */
using UnityEngine;

public class DebugInput : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		if (!Application.isEditor)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.T) && !FrameTickManager.manualFrameAdvance)
		{
			FrameTickManager.manualFrameAdvance = true;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			FrameTickManager.manualFrameAdvance = false;
		}
		if (Input.GetKeyDown(KeyCode.Space))
		{
			UnityEngine.Object.FindObjectOfType<SubSceneState>().End();
		}
		FrameTickManager.fastForward = Input.GetKey(KeyCode.F);
		if (Input.GetKeyDown(KeyCode.F))
		{
			Time.timeScale = 5f;
		}
		if (Input.GetKeyUp(KeyCode.F))
		{
			Time.timeScale = 1f;
		}
	}
}
