using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectFSM : MonoBehaviour
{
	public ObjectFSMState startState;
	public ObjectFSMState currentState {get; private set; }
	public float enterTime {get; private set; }

	public object owner;
	
	public event Action<ObjectFSMState> OnStateChanged;
	private List<ObjectFSMState> allStates = new List<ObjectFSMState>();
	public List<Type> stateHistory = new List<Type>();
	private int maxStateHistoryCount = 10;

	// Grab all states
	void Awake()
	{
		ObjectFSMState[] states = GetComponentsInChildren<ObjectFSMState>(true);
		for(int i=0; i < states.Length; i++) {
			allStates.Add(states[i]);
		}

		// Mono behaviours are executed the first time the object is created, so the Start function is called
		// even if disabled. We turn them on and off to prevent this from happening
		foreach(ObjectFSMState state in allStates) 
		{
			state.gameObject.SetActive(true);
			state.gameObject.SetActive(false);
		}
	}
	
	// Set the initial state, after all Awake()s have been called
	void Start()
	{
		if (startState != null && currentState == null)
		{
			SetState (startState);
		}
	}

	void OnDestroy()
	{
		if (Game.isQuitting == false)
		{
			ClearState ();
		}
	}

	public float stateTime {
		get {
			return Time.realtimeSinceStartup - enterTime;
		}
	}

	public void SetStateByName(string stateObjectName, Action<ObjectFSMState> onEnterCallback)
	{
		ObjectFSMState[] states = GetComponentsInChildren<ObjectFSMState>(true);
		for(int i=0; i < states.Length; i++) {
			if (states[i].name == stateObjectName)
			{
				this.SetState (states[i], onEnterCallback);
				return;
			}
		}
		throw new UnityException (string.Format("State '{0}' not found", stateObjectName));
	}


	/// <summary>
	/// Sets a new state by type. The state is found in child gameobjects.
	/// </summary>
	public void SetStateByType<T>(Action<ObjectFSMState> onEnterCallback = null) where T: ObjectFSMState
	{
		if (this.currentState is T && onEnterCallback != null)
		{
			onEnterCallback(this.currentState);
			return;
		}
		this.SetStateByType(typeof(T), onEnterCallback);
	}

	/// <summary>
	/// Sets a new state by type. The type is defined as full namespace name, e.g. "Namespace.Typename".
	/// </summary>
	public void SetStateByType(string typeName)
	{
		SetStateByType (Type.GetType (typeName));
	}


	/// <summary>
	/// Sets a new state by type. The state is found in child gameobjects.
	/// </summary>
	public void SetStateByType(Type type)
	{
		SetStateByType (type, null);
	}

	public T FindState<T>() where T: ObjectFSMState
	{
		return (T)FindState (typeof(T));
	}

	/// <summary>
	/// Finds a state by type. Returns null if it doesn't exist.
	/// </summary>
	public ObjectFSMState FindState(Type type)
	{
		for (int i=0; i<allStates.Count; i++) 
		{
			if (allStates[i].GetType() == type)
			{
				return allStates[i];
			}
		}
		return null;
	}

	public void SetStateByType(Type type, Action<ObjectFSMState> onEnterCallback)
	{
		

		// Search for existing
		ObjectFSMState stateScript = this.FindState (type);
		if (stateScript)
		{
			this.SetState(stateScript, onEnterCallback);
			return;
		}
		
		// Try again, create it if we can't find it
		stateScript = new GameObject ("State: " + type).AddComponent (type) as ObjectFSMState;
		stateScript.transform.parent = this.transform;

		// Deactivate the new state until it is entered
		stateScript.gameObject.SetActive(false);

		allStates.Add (stateScript);
		
		// Activate
		this.SetState(stateScript, onEnterCallback);
	}

	public void SetState(ObjectFSMState newState)
	{
		this.SetState (newState, (Action<ObjectFSMState>)null);
	}

	public void SetState(ObjectFSMState newState, Action<ObjectFSMState> onEnterCallback)
	{
		if (currentState != null)
		{
			currentState.OnExitState();
			currentState.gameObject.SetActive(false);
		}
		
		// Keep track of the type of states
		currentState = newState;
		if(currentState != null)
		{
			// To debug history, store the type
			stateHistory.Add (currentState.GetType());
			// But keep the history bounded
			if (stateHistory.Count > maxStateHistoryCount) {
#if UNITY_EDITOR
				// List log unitl now
				string history = "States enter history:\n";
				foreach(Type t in stateHistory) {
					history += t + "\n";
				}
				Debug.LogError(history);
#endif
                stateHistory.RemoveAt(0);
			}

			enterTime = Time.realtimeSinceStartup;
			currentState.fsm = this;

			// Reenable as last thing
			currentState.gameObject.SetActive(true);

			// Base FSM will call the states enter method
			currentState.OnEnterState();

			// Optional call
			if(onEnterCallback != null) {
				onEnterCallback(currentState);
			}
		}
		
		if (OnStateChanged != null)
		{
			OnStateChanged(currentState);
		}
	}
	
	public T GetState<T>() where T : ObjectFSMState
	{
		return (T)currentState;
	}

	/// <summary>
	/// Exits the current state, deactivates it and clears it.
	/// </summary>
	public void ClearState() 
	{
		if(currentState)
		{
			currentState.OnExitState();
			currentState.gameObject.SetActive(false);
			currentState = null;
		}
	}
}
