/*
 * Escape returns the GUI state machine to the GUILevels state.
 */
using UnityEngine;

public class GUICredits : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameGUI.instance.fsm.SetStateByType<GUILevels>();
		}	
	}
}
