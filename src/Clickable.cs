/*
 * Turns touches and mouse hovers over a 2D collider into press, down, release and toggle events,
 * each with a sound. A press counts only when a touch starts and ends over the area. Update
 * separately tracks whether the mouse or any touch is over it, reports that to PointerManager, and
 * makes isDown true only while hovering with a press pending. Most events are queued with
 * DoActionAtEndOfFrame.
 */
using UnityEngine;
using UnityEngine.Events;

public class Clickable : MonoBehaviour, PointerManager.IMouseOverSource 
{

	public Collider2D interactionArea;

	Plug plug;
	
	public UnityEvent onPress;

	public UnityEvent onDown;
	public UnityEvent onRelease;

	bool _toggleOn;
	public bool isToggleSwitch;

	public bool toggleOn {
		get { 
			return _toggleOn;
		}
		set {
			// Setting the same value does nothing, so no sound or onToggle fires twice.
			if(value == _toggleOn) {
				return;
			}
			_toggleOn = value;
			UpdateSound();
			if(gameObject.activeInHierarchy) {
				this.DoActionAtEndOfFrame(() => {
					onToggle.Invoke();
				});
			} else {
				onToggle.Invoke();
			}
		}
	}

	public UnityEvent onToggle;

	public SoundDefinition downSound;
	public SoundDefinition upSound;

	public int lastState = 0;

	public bool isDown {
		get;
		private set;
	}

	public bool wasPressStarted {
		get;
		private set;
	}

	public bool isHit {
		get;
		private set;
	}

    public bool IsMouseOver()
    {
        return isHit;
    }

    public bool IsGrabPointer()
    {
        return false;
    }

	void Start () 
	{
		plug = GetComponent<Plug> ();
		PointerManager.RegisterMouseOverSource (this);
		Game.input.OnStartTouch += this.OnStartTouch;
		Game.input.OnEndTouch += this.OnEndTouch;
		UpdateSound ();
	}

	void OnDestroy()
	{
		PointerManager.UnregisterMouseOverSource (this);
		Game.input.OnStartTouch -= this.OnStartTouch;
		Game.input.OnEndTouch -= this.OnEndTouch;
	}

	void OnDisable()
	{
		this.isHit = false;
		this.wasPressStarted = false;

		// If switch toggle off
		if (toggleOn == true) {
			toggleOn = false;
		}

		SetIsDown (false);
	}

	void OnEndTouch(TouchReference obj)
	{
		if (Game.input.inputEnabled == false)
		{
			return;
		}

		bool hit = CheckHit(obj.position);
		// A release counts as a press only if the touch started over the area. A toggle switch
		// flips before onPress is queued.
		if (wasPressStarted)
		{
			wasPressStarted = false;
			if (hit)
			{
				if(isToggleSwitch) {
					toggleOn = !toggleOn;
				}
				this.DoActionAtEndOfFrame(() => {
					onPress.Invoke ();
				});
			}
		}
	}

	void OnStartTouch(TouchReference obj)
	{
		if (Game.input.inputEnabled == false)
		{
			return;
		}

		bool hit = CheckHit(obj.position);
		if (hit)
		{
			wasPressStarted = true;
		}
	}
	
	void Update () 
	{
		// An unplugged Plug makes this behave as disabled: hover, the pending press and the toggle
		// are cleared every frame.
		if (plug && plug.isPluggedOrFixed == false) 
		{
			this.OnDisable ();
			return;
		}

		this.isHit = CheckHit (Input.mousePosition);
		if (this.isHit == false)
		{
			for (int i = 0; i < Game.input.touchCount; ++i)
			{
					var touch = Game.input.GetTouchReference(Game.input.fingerIds[i]);
					this.isHit = CheckHit(touch.position);
					if (this.isHit)
					{
						break;
					}
			}
		}
        SetIsDown(this.isHit && this.wasPressStarted);
	}
	
	bool CheckHit(Vector3 pos)
	{
		var ray = Camera.main.ScreenPointToRay (pos);
		var hit = Physics2D.GetRayIntersection (ray);
		// The ray must hit some 2D collider, and that hit point must lie inside interactionArea.
		return hit.collider && interactionArea.OverlapPoint(hit.point);
	}

	private void SetIsDown(bool newIsDown)
	{
		if (this.isDown == newIsDown)
		{
			return;
		}
		isDown = newIsDown;
		UpdateSound ();
		if (isDown) {
			this.DoActionAtEndOfFrame (() => {
					onDown.Invoke ();
				});
		} else {
			this.DoActionAtEndOfFrame (() => {
					onRelease.Invoke ();
				});
		}
	}

	private void UpdateSound()
	{
		// Ranks are 0 for idle, 1 for toggled on and 2 for down. A rise plays downSound and a fall
		// plays upSound, so releasing a toggled-on switch goes from 2 to 1 and plays upSound.
		int state = 0;
		if (isDown) {
			state = 2;
		} else if (toggleOn) {
			state = 1;
		}
		if (state > lastState) 
		{
			downSound.Play(gameObject);
		} 
		else if (state < lastState) 
		{
			upSound.Play(gameObject);
		}
		lastState = state;
	}
}
