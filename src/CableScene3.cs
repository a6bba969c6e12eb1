/*
 * Steps a cable sub-scene through a fixed sequence tracked by State. First two plugs are
 * connected, then both cables are unplugged, then both buttons are toggled on, and finally the end
 * cable is plugged while a button is on. Each step ends the parent sub-scene with "sexchange" and
 * fires an unlock relay for the next element. The last step ends it with "nextcable". Plug and
 * unplug handlers feed the plugged array and the per-side flags. OnButtonToggle also keeps the
 * camera inverted whenever either button is on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CableScene3 : MonoBehaviour
{
    /// <summary>
    /// Current step of the sequence. The release and toggle handlers act only on the states they
    /// list, and ignore events in any other state.
    /// </summary>
    public State state;

    public EventRelay unlockKnob1;
    public EventRelay unlockKnob2;
    public EventRelay unlockCable1;
    public EventRelay unlockCable2;
    public EventRelay unlockCableEnd;

    public Plug endCablePlug;
    /// <summary>
    /// One-shot flags: each side's unplug event fires at most once. ReleaseUnplugged reads them to
    /// decide when both cables are out.
    /// </summary>
    public bool leftCableUnpluggedInvoked;
    public bool rightCableUnpluggedInvoked;
    public UnityEvent leftCableUnplugged;
    public UnityEvent rightCableUnplugged;

    public bool shitFinished
    {
        get;
        set;
    }

	/// <summary>
	/// Only the first cable is unlocked at start; the others are unlocked as the sequence advances.
	/// </summary>
	void Start ()
    {
        unlockCable1.Invoke();

        Start_Button();
    }
	
	void OnDestroy ()
    {
        OnDestroy_Button();
    }

    public Clickable button1;
    public Clickable button2;

    /// <summary>
    /// Indexed by the id given to Plug and Unplug, so with the default size only ids 0 and 1 are
    /// valid; any other id throws.
    /// </summary>
    public bool[] plugged = new bool[2];

    /// <summary>
    /// Counts true entries, for example {true, false} gives 1. The second plug step needs 2.
    /// </summary>
    int plugCount
    {
        get
        {
            int value = 0;

            for (int i = 0; i < plugged.Length; i++)
            {
                if (plugged[i])
                    value++;
            }

            return value;
        }
    }

    public void Unplug(int id)
    {
        plugged[id] = false;
    }

    public void Plug(int id)
    {
        plugged[id] = true;
    }


    public void ReleaseUnplugged()
    {
        switch (state)
        {
            case State.WaitForUnplug1:
                state = State.WaitForUnplug2;
                break;

            // The check runs in a delegate handed to DelayedActionOneFrame rather than
            // immediately. Only when both unplug flags are set does the state move on and unlock
            // the second knob.
            case State.WaitForUnplug2:
                this.DelayedActionOneFrame(delegate
                {
                    if (rightCableUnpluggedInvoked && leftCableUnpluggedInvoked)
                    {
                        state = State.WaitForButtonPress;
                        unlockKnob2.Invoke();
                    }
                });
                break;
        }
    }

    public void ReleasePlugged()
    {
        switch (state)
        {
            // The first release after plugging advances immediately and unlocks the second cable,
            // without consulting plugged.
            case State.WaitForPlug1:
                state = State.WaitForPlug2;
                GetComponentInParent<SubSceneState>().End("sexchange");
                unlockCable2.Invoke();
                break;

            case State.WaitForPlug2:
                // The second step advances only while both slots are plugged; otherwise the state
                // stays WaitForPlug2 until a later release.
                if (plugCount == 2)
                {
                    state = State.WaitForUnplug1;
                    GetComponentInParent<SubSceneState>().End("sexchange");
                    unlockKnob1.Invoke();
                }
                break;
        }
    }

    public void UnplugLeftCable()
    {
        // Unplug events are ignored until shitFinished is set from outside.
        if (!shitFinished)
            return;

        if (!leftCableUnpluggedInvoked)
        {
            leftCableUnpluggedInvoked = true;
            leftCableUnplugged.Invoke();
        }
    }

    public void UnplugRightCable()
    {
        if (!shitFinished)
            return;

        if (!rightCableUnpluggedInvoked)
        {
            rightCableUnpluggedInvoked = true;
            rightCableUnplugged.Invoke();
        }
    }

    public enum State
    {
        WaitForPlug1 = 0,
        WaitForPlug2 = 1,
        WaitForUnplug1 = 2,
        WaitForUnplug2 = 3,
        WaitForButtonPress = 4,
        WaitForTalkEnd = 5
    }

    /// <summary>
    /// Subscribes both buttons to the same handler; OnDestroy_Button removes exactly these
    /// listeners.
    /// </summary>
    void Start_Button()
    {
        button1.onToggle.AddListener(OnButtonToggle);
        button2.onToggle.AddListener(OnButtonToggle);
    }

    void OnDestroy_Button()
    {
        button1.onToggle.RemoveListener(OnButtonToggle);
        button2.onToggle.RemoveListener(OnButtonToggle);
    }

    public void OnButtonToggle()
    {
        // Toggles arriving while this object is inactive in the hierarchy change neither the
        // camera nor the state.
        if (!gameObject.activeInHierarchy)
            return;

        Scene.mainCamera.isInverted = button1.toggleOn || button2.toggleOn;

        switch (state)
        {
            case State.WaitForButtonPress:

                // Both buttons must be on at the same time; turning them on one after the other,
                // with the first left on, also satisfies this.
                if (button1.toggleOn && button2.toggleOn)
                {
                    state = State.WaitForTalkEnd;
                    GetComponentInParent<SubSceneState>().End("sexchange");
                    unlockCableEnd.Invoke();
                }
                break;

            case State.WaitForTalkEnd:
                // In the final step, any button on together with the end cable plug being plugged
                // or fixed inverts the camera and ends with "nextcable".
                if (button1.toggleOn || button2.toggleOn)
                {
                    if (endCablePlug.isPluggedOrFixed)
                    {
                        Scene.mainCamera.Invert();
                        GetComponentInParent<SubSceneState>().End("nextcable");
                    }
                }
                break;
        }
    }
}
