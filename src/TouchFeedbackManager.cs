using UnityEngine;

/// <summary>
/// Spawns one feedback prefab per new touch. The prefab must carry a TouchFeedbackInstance.
/// </summary>
public class TouchFeedbackManager : MonoBehaviour 
{
	public Camera targetCamera;

	public GameObject prefab;
	
	// Use this for initialization
	void Start () 
	{
		Game.input.OnStartTouch += HandleOnCreateTouch;
	}
	
	void OnDestroy()
	{
		// Unsubscribes so input never calls a destroyed manager.
		Game.input.OnStartTouch -= HandleOnCreateTouch;
	}

	void Update()
	{
		// We don't need the effects while a mouse is hanging about. Turn off the camera.
		targetCamera.enabled = !Game.useMouseInput;
	}
	
	void HandleOnCreateTouch(TouchReference touch) 
	{
		// No feedback under mouse input; Update also turns the camera off then.
		if (Game.useMouseInput)
		{
			return;
		}
		if (enabled == false)
		{
			return;
		}
		var go = Instantiate<GameObject> (prefab);
		go.GetComponent<TouchFeedbackInstance> ().touchRef = touch;
		go.GetComponent<TouchFeedbackInstance> ().targetCamera = targetCamera.GetComponent<FeedbackCam>();
	}
}
