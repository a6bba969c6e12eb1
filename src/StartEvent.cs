/*
 * Invokes onStart once, during this component's Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class StartEvent: MonoBehaviour
{
	public UnityEvent onStart;

	void Start()
	{
		onStart.Invoke ();
	}
}
