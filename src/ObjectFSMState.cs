using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base state. ObjectFSM activates the GameObject before OnEnterState and deactivates it right
/// after OnExitState.
/// </summary>
public class ObjectFSMState : MonoBehaviour 
{
	// Events for GUI/Inspector hooks if someone wants extra events
	public UnityEvent onInit = new UnityEvent();
	public UnityEvent onEnter = new UnityEvent();
	public UnityEvent onExit = new UnityEvent();
	
	internal ObjectFSM fsm;

	private bool initialized = false;

	/// <summary>
	/// Executed when the state has been enabled, after awake and start, 
	/// just before other Unity events
	/// </summary>
	public virtual void OnEnterState()
	{
		// onInit only on the first entry of this instance; onEnter on every entry, after onInit.
		if (initialized == false)
		{
			initialized = true;
			onInit.Invoke();
		}
		onEnter.Invoke();
	}
	
	/// <summary>
	/// Executed in the last frame of the state.
	/// </summary>
	public virtual void OnExitState()
	{
		// Reset input and drags
		onExit.Invoke();
		// Runs after the onExit handlers, so drags and touches don't carry into the next state.
		Game.input.ReleaseAllInput();
	}

	/// <summary>
	/// Updates the state. This function should not be used to process events that
	/// could be done by MonoBehaviour functions like OnMouseDown, Update etc
	/// States should be isolated as much as possible for easy testing, and if 
	/// Unity is "off" the state shouldn't execute MonoBehaviour events
	/// </summary>
	public virtual void Update() 
	{
	}
}
/// <summary>
/// target is looked up on the FSM's object on each access. fsm is assigned when the state is
/// entered.
/// </summary>
public class ObjectFSMState<T> : ObjectFSMState where T: MonoBehaviour
{
	public T target
	{
		get 
		{
			return this.fsm.gameObject.GetComponent<T>();
		}
	}
}
