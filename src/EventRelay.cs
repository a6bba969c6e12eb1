/*
 * Invoke starts a timer that Update uses to fire evt once after delay seconds; a zero delay fires
 * at once while active. singleActivation blocks later calls, and otherwise each call restarts the
 * timer.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventRelay : MonoBehaviour 
{
	public UnityEvent evt;

	public bool singleActivation = false;

	public float delay
	{
		get
		{
			return this._delay;
		}
		set
		{
			this._delay = value;
		}
	}
	[SerializeField]
	private float _delay;

	private bool wasActivated;
	private bool eventSent;
	private float timeSinceActivation;

	[ContextMenu("Invoke")]
	public void Invoke()
	{
		if (this.singleActivation == true && wasActivated) 
		{
			return;
		}
		wasActivated = true;
		timeSinceActivation = 0;
		eventSent = false;
		if (delay == 0)
		{
			// When disabled or inactive, a zero-delay event instead waits for the first Update
			// with a positive deltaTime.
			if (this.enabled && this.gameObject.activeInHierarchy)
			{
				eventSent = true;
				evt.Invoke();
			}
		}
	}

	void Update()
	{
		if (wasActivated && eventSent == false)
		{
			timeSinceActivation += Time.deltaTime;
			if (timeSinceActivation > delay)
			{
				eventSent = true;
				evt.Invoke ();
			}
		}
	}
}
