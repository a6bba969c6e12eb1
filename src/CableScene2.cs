/*
 * Runs a cable sub-scene built around a knob plug and a button, split into two phases by
 * stupsFinished. Before that flag is set, each button press ends the sub-scene with "stups".
 * Afterwards, button presses count toward activating the cable, unplugging the knob fires a relay,
 * and plugging the cable ends the sub-scene with "nextcable". Every button press inverts the main
 * camera in both phases.
 */
using UnityEngine;

public class CableScene2 : MonoBehaviour
{
    [SerializeField]
    bool _stupsFinished;
    public bool stupsFinished
    {
        get
        {
            return _stupsFinished;
        }
        set
        {
            _stupsFinished = value;
        }
    }

    public EventRelay knobUnplug;
    public EventRelay buttonPushActivateCable;

    public Plug knob;

    ClickableSpriteRenderer knobRenderer;

    void Start()
    {
        knobRenderer = knob.GetComponentInChildren<ClickableSpriteRenderer>();
    }

    float timeSinceStupsFinished;
    public float buttonJumpInterval = 5;
    /// <summary>
    /// The timer only advances in the finished phase while the knob is plugged or fixed. It keeps
    /// its value, without resetting, when the knob is pulled out.
    /// </summary>
    void Update()
    {
        if (stupsFinished && knob.isPluggedOrFixed)
        {
            timeSinceStupsFinished += Time.deltaTime;
        }

        // With the default interval of 5, the knob shakes once just over five seconds have
        // accumulated. The timer then restarts from zero, so it shakes about every five seconds.
        if (timeSinceStupsFinished > buttonJumpInterval)
        {
            timeSinceStupsFinished = 0;
            knobRenderer.Shake();
        }
    }

    public void OnKnobUnplug()
    {
        if (stupsFinished)
        {
            knobUnplug.Invoke();
        }
    }

    public void OnCablePlug()
    {
        if (stupsFinished)
        {
            GetComponentInParent<SubSceneState>().End("nextcable");
        }
    }

    int buttonPressCount;

    public void OnPressButton()
    {
        Scene.mainCamera.Invert();

        if (!stupsFinished)
        {
            GetComponentInParent<SubSceneState>().End("stups");
        }
        else
        {
            buttonPressCount++;

            // The check is equality, so the cable relay fires only on the fifth press of the
            // finished phase and not on later ones.
            if (buttonPressCount == 5)
            {
                buttonPushActivateCable.Invoke();
            }
        }
    }
}
