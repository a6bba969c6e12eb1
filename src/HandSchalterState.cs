/*
 * Coordinates a hand, a finger and a socket. The hand enters once through queued animations, and
 * plugging finishes its puppet physics. When the hand's prefab ends, the finger puppet starts.
 * Camera inversion acts as the light, recomputed from the socket, the finger's action and a button
 * flag, and the second counted press ends the sub-scene with "endtitle".
 */
using UnityEngine;

public class HandSchalterState : ObjectFSMState<InteractiveObject>
{
    public InteractiveObject hand;
    public InteractiveObject finger;
    public Plug socket;
    bool handEntered;
    int count;
    /// <summary>
    /// Toggled by OnPressButton and reset to true when the hand puppet clears.
    /// </summary>
    bool buttonOn = true;

    public Canvas canvas;

    public bool end { get; set; }

    public override void OnEnterState()
    {
        hand.StartActionImmediately("anim-empty");
        hand.animationController.OnPrefabEnd += OnPuppetClear;

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        hand.animationController.OnPrefabEnd -= OnPuppetClear;
        base.OnExitState();
    }

    public void OnPlug()
    {
        // Returns without action when the hand has no PhysicalPuppet child.
        var physicalPuppet = hand.GetComponentInChildren<PhysicalPuppet>();
        if (!physicalPuppet)
        {
            return;
        }

        physicalPuppet.FinishPhysics(0.5f, null);
    }

    void OnPuppetClear()
    {
        finger.StartActionImmediately("anim-finger-puppet");
        buttonOn = true;
        UpdateLight();
    }

    public void EnterHand()
    {
        if (!handEntered)
        {
            handEntered = true;

            hand.QueueAction("anim-handR-plug-puppet");
            hand.QueueAction("anim-handR_grab-handR_open");
            hand.QueueAction("anim-handR_open-move-handR_open");
        }
    }

    public void UpdatePlugState()
    {
        UpdateLight();
    }

    void UpdateLight()
    {
        // Inverted when the socket is neither plugged nor fixed and the finger isn't in its puppet
        // animation, or whenever the button is off.
        Scene.mainCamera.isInverted = (!socket.isPluggedOrFixed && finger.currentAction != "anim-finger-puppet") || !buttonOn;
    }

    public void OnPressButton()
    {
        buttonOn = !buttonOn;
        UpdateLight();

        // When end is set, every press shows the canvas and hides the pause button, whatever the
        // finger is doing.
        if (end)
        {
            canvas.gameObject.SetActiveWithCheck(true);
            GetComponentInParent<SubSceneState>().showPauseButton = false;
        }

        if (finger.currentAction == "anim-finger-puppet")
        {
            count++;
            FindObjectOfType<MusicPlayer>().Pause();

            var fingerPuppet = finger.animationRenderer.activePrefabInstance.GetComponent<FingerPuppet>();
            fingerPuppet.ToggleStiff();

            // count is never reset here, so the ending fires exactly on the second press made
            // during the finger puppet.
            if (count == 2)
            {
                fingerPuppet.SetStiffImmediately();
                GetComponentInParent<SubSceneState>().End("endtitle");
                Progress.levelProgress++;
            }
        }
    }
}
