using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// For attachment to child Event Trigger OnPointerDown and OnPointerUp 
/// because otherwise the event is send to both the event trigger of the
/// parent and this script. There is no stopPropagation variable.
/// </summary>
public class AudioEvents : MonoBehaviour {

	public SoundDefinition downSound;
	public SoundDefinition upSound;

	public void OnButtonDown(BaseEventData evt)
	{
		// An unset sound is skipped. Sounds play on the main camera's object.
		if (downSound)
		{
			downSound.Play(Scene.mainCamera.gameObject);
		}
	}

	public void OnButtonUp(BaseEventData evt)
	{
		if (upSound)
		{
			upSound.Play(Scene.mainCamera.gameObject);
		}
	}
}
