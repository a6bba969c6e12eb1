using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// One sub-scene of the parent ObjectFSM. On entry it pushes its camera and ambience settings to
/// the scene, and on exit it copies the live values back, so returning restores them.
/// </summary>
public class SubSceneState: ObjectFSMState
{
	/// <summary>
	/// True when the end of the scene is being processed, and a new State is being loaded
	/// This property is required because the onInitialize event is called by 
	/// ObjectFSMState.OnEnterState the first time, and the new ObjectFSMState
	/// is being loaded in SceneStart.onEnterState
	/// </summary>
	private bool isEnding = false;

	// FIELDS

	public float cameraMaxScale = 1;
	public float cameraScaleMultiplier = 1;
	public float sceneScale = 1;
	public bool cameraInverted = true;
	public AtmoType atmoType = AtmoType.Outside;
	public float atmoVolume = 1;
	internal Vector2 cameraPosition;
	public Transform followTarget;
	public float physicsRelaxTime; 
	[TextArea(1,5)] public string preloadAnimationsStart;
	[TextArea(1,5)] public string preloadAnimations;
	
	/// <summary> Shows the pauze menu </summary>
	public bool showPauseButton
	{
		get
		{
			return Input.GetKey(KeyCode.LeftShift) || this._showPauseButton;
		}
		set
		{
			this._showPauseButton = value;
		}
	}
	[SerializeField] private bool _showPauseButton = true;


	// SceneStart and SceneEnd are in one class because the way you use them is the same.
	// You 'mirror' names of activities and scenes.

	public List<SceneStart> starts = new List<SceneStart>();
	[System.Serializable]
	public class SceneStart
	{
		public SubSceneState fromState;
		public UnityEvent onEnterState;
		public string name = "default";
	}


	/// <summary>
	/// The list starts with one slot so the parameterless End() has an entry at index 0.
	/// </summary>
	public List<SceneEnd> endings = new List<SceneEnd>(new SceneEnd[1]);
	[System.Serializable]
	public class SceneEnd
	{
		public SubSceneState toState;
		public string name = "default";
		public bool enabled = true;
		public float delay;
		/// <summary>
		/// 0 means unlimited; otherwise the ending runs at most maxCount times, e.g. with 2 the
		/// third call is ignored.
		/// </summary>
		public int maxCount = 0;
		internal int currentCount;
	}



	// FUNCTIONS

	public override void OnEnterState()
	{
		// Reset the camera to defaults.
		Scene.mainCamera.ResetPosition ();
		Scene.mainCamera.ResetCamera ();
		
		// Register ourselves.
		// Do this before OnEnterState, which might get overwritten (e.g. getseedscene)
		Scene.SceneEntered (this);
		
		// Apply settings from the inspector no matter what
		ApplySettings ();
		
		// Make events happen
		base.OnEnterState ();
		
		// Set our camera target to our value in the scene, if exists.
		// Since this sets the 'current' transform, don't do this after the transition.
		Scene.mainCamera.JumpToTarget ();
	}


	public override void OnExitState()
	{
		// Copy settings
		SaveSettings ();
		this.isEnding = false;
		
		// Base
		base.OnExitState ();
	}


	public override void Update()
	{
		// Base
		base.Update ();
	}


	/// <summary> Applies the settings in this scene. </summary>
	private void ApplySettings()
	{
		// Do only those settings that we can set in the Unity editor.
		Scene.mainCamera.maxScale = this.cameraMaxScale;
		Scene.mainCamera.scaleMultiplier = this.cameraScaleMultiplier;
		Scene.mainCamera.sceneScale = this.sceneScale;
		Scene.mainCamera.isInverted = this.cameraInverted;
		// Only x and y are restored; the camera keeps its own z.
		Scene.mainCamera.transform.position = new Vector3(cameraPosition.x, cameraPosition.y, Scene.mainCamera.transform.position.z);
		Scene.mainCamera.SetFollowTarget(followTarget);
		Scene.atmoManager.activeAtmo = atmoType;
		Scene.atmoManager.volume = atmoVolume;
	}


	/// <summary> Saves the settings back to this object, so they can 
	/// be set again the next time we return from a sub-scene. </summary>
	private void SaveSettings()
	{
		// Without a scene instance the stored values are left as they were.
		if (Scene.instance == null)
		{
			return;
		}
		this.cameraMaxScale = Scene.mainCamera.maxScale;
		this.sceneScale = Scene.mainCamera.sceneScale;
		this.cameraScaleMultiplier = Scene.mainCamera.scaleMultiplier;
		this.cameraInverted = Scene.mainCamera.isInverted;
		this.atmoType = Scene.atmoManager.activeAtmo;
		this.followTarget = Scene.mainCamera.followTarget;
		this.cameraPosition = new Vector2(Scene.mainCamera.transform.position.x, Scene.mainCamera.transform.position.y);
		this.atmoVolume = Scene.atmoManager.volume;
	}


	/// <summary> Tries to find a SceneStart that matches the name, AND the
	/// fromState. </summary>
	public SubSceneState.SceneStart GetStartEvent(SubSceneState fromState, string eventName) 
	{
		for (int i = 0; i < this.starts.Count; i++) 
		{
			// An empty name matches any event name, but fromState must still match exactly. The
			// first match in list order wins.
			if (this.starts[i].name == eventName || this.starts[i].name == string.Empty)
			{
				if (this.starts[i].fromState == fromState) 
				{
					return this.starts[i];
				}
			}
		}
		// Null means the switch still happens, just without a start event.
		return null;
	}


	public void End()
	{
		if (endings.Count == 0)
		{
			// Always the first ending in the list.
			throw new UnityException (string.Format ("No Ending found"));
		}
		End (endings [0]);
	}


	public void End(string endName)
	{
		SceneEnd endDef = null;
		for (int i=0; i<endings.Count; i++) 
		{
			if (endName == endings[i].name)
			{
				endDef = endings[i];
				break;
			}
		}
		if (endDef == null) 
		{
			// Names are compared exactly and the first match wins.
			throw new UnityException (string.Format ("Ending '{0}' not found", endName));
		}
		
		End (endDef);
	}


	public void End(SubSceneState.SceneEnd endDef)
	{
		if (! endDef.enabled) 
		{
			return; 
		}

		// Has the ending reached its max count?
		if (endDef.maxCount > 0 && endDef.currentCount + 1 > endDef.maxCount) 
		{
			return; 
		}

		// Do not enter the end twice.
		if (this.isEnding)
		{
			return;
		}
		this.isEnding = true;

		// Counted as soon as the ending is accepted, before the delay, so the limit holds even
		// while the switch is pending.
		endDef.currentCount++;

		// We're going to leave the scene, so shut off all input.
		Game.input.inputEnabled = false;

		// Input stays off for endDef.delay seconds and is only turned back on inside this action.
		// With no toState nothing switches, but input is still re-enabled.
		this.DelayedAction (endDef.delay, delegate 
		{
			SceneStart startEvent = null;

			// Search for the changelist eventName to 'execute' when we arrive at the next scene.
			if (endDef.toState) 
			{
				// Looked up before switching, with this state as fromState and the ending's name
				// as the event name, so start and end names mirror each other.
				startEvent = endDef.toState.GetStartEvent(this, endDef.name);
			}

			// Execute the actual scene switch.
			if (endDef.toState)
			{
				// The parent ObjectFSM calls OnExitState here and OnEnterState on the target.
				this.GetComponentInParent<ObjectFSM>().SetState (endDef.toState);
			}

			// Done with the next scene, turn input back on.
			Game.input.inputEnabled = true;

			// Execute the onEnterState after the state has been switched,
			// so activities and this really happen in the new scene.
			if (startEvent != null)
			{
				// Runs after the target's OnEnterState, so handlers see the new scene's camera and
				// settings.
				startEvent.onEnterState.Invoke();	
			}

		}); // </this.DelayedAction
	}
}
