/*
 * Drives a scene in which two puppet figures are pulled together, meet, and then a couple object
 * is separated and plugged back by touch. On entry each figure gets queued puppet-then-meet
 * animations and is shifted by animation offsets. Update polls the current actions each frame, and
 * one-shot flags let each touch stage fire only once. By day the leg phase ends by finishing both
 * puppets' physics, and their two callbacks together restart the meet sequence. At night it ends
 * the sub-scene instead. Once "anim-couple-plugged" is current, the state machine switches to
 * WalkerThirdArriveState.
 */
using UnityEngine;

public class CouplePlugSceneState : ObjectFSMState<InteractiveObject>
{
    public InteractiveObject couple;

    public InteractiveObject left;
    public InteractiveObject right;
    public CoupleCable leftGuy;
    public CoupleCable rightGuy;

    /// <summary>
    /// These three flags are cleared on entry and set when their stage fires, so held or repeated
    /// touches cannot requeue the same animations.
    /// </summary>
    bool pluggedOut;
    bool pluggedIn;
    bool finished;

    public bool day;

    PuppetLegs leftLegs;
    PuppetLegs rightLegs;

    /// <summary>
    /// Counts FinishPhysics callbacks; the meet sequence starts only when it equals exactly 2.
    /// </summary>
    int finishedCount;

    public override void OnEnterState()
    {
        if (left)
        {
            // These are static fields, so the step offsets apply to every PuppetLegs instance.
            PuppetLegs.minStepOffset = 15;

            if (day)
            {
                PuppetLegs.maxStepOffset = 0;
                PuppetLegs.startStepOffset = 2;
            }
            else
            {
                PuppetLegs.maxStepOffset = 0;
                PuppetLegs.startStepOffset = 10;
            }

            left.StartActionImmediately("anim-cc-pulledguyL-puppet");
            left.QueueAction("anim-cc-pulledguyL-meet");

            // Correct y position for #puppet animation.
            left.transform.position -= left.GetQueuedAnimWorldOffset();
            // Also removes the world offset of "anim-cc-disconnected-idle", the same correction
            // applied to the right figure and the couple.
            left.transform.position -= left.GetAnimWorldOffset("anim-cc-disconnected-idle");

            // Only the left figure's finish events are observed; OnLeftAnimFinished then drives
            // the right figure and the couple too.
            left.animationController.OnAnimationFinished += OnLeftAnimFinished;
        }
        if (right)
        {
            right.StartActionImmediately("anim-cc-pulledguyR-puppet");
            right.QueueAction("anim-cc-pulledguyR-meet");

            // Correct y position for #puppet animation.
            right.transform.position -= right.GetQueuedAnimWorldOffset();
            right.transform.position -= right.GetAnimWorldOffset("anim-cc-disconnected-idle");
        }
        if (couple)
        {
            couple.StartActionImmediately("anim-empty");
            couple.animationController.OnAnimationEvent += OnCoupleAnimationEvent;

            // Correct y position for #puppet animation.
            couple.transform.position -= couple.GetAnimWorldOffset("anim-cc-disconnected-idle");
        }

        if (day)
        {
            Scene.mainCamera.Invert();
            Scene.atmoManager.activeAtmo = AtmoType.Inside;
        }

        pluggedOut = false;
        pluggedIn = false;
        finished = false;

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        left.animationController.OnAnimationFinished -= OnLeftAnimFinished;
        couple.animationController.OnAnimationEvent -= OnCoupleAnimationEvent;

        base.OnExitState();
    }

    public override void Update()
    {
        base.Update();

        // Handle hand dip.
        if (left && left.currentAction == "anim-cc-meet2-L-idle" && !pluggedOut)
        {
            // A touch on either figure's rect makes both queue their meet3 animation together.
            if (Game.input.ContainsTouchDown(left.screenRect, true) || Game.input.ContainsTouchDown(right.screenRect, true))
            {
                pluggedOut = true;
                left.QueueAction("anim-cc-meet3-L");
                right.QueueAction("anim-cc-meet3-R");
            }
        }

        // Handle plug.
        if (couple.currentAction == "anim-cc-seperated-idle" && !pluggedIn)
        {
            if (Game.input.ContainsTouchDown(couple.screenRect, true))
            {
                pluggedIn = true;
                // The plug animation plays first, so the finish check below fires only once
                // "anim-couple-plugged" becomes current.
                couple.QueueAction("anim-cc-seperated-plug");
                couple.QueueAction("anim-couple-plugged");
            }
        }

        // Finish.
        if (couple.currentAction == "anim-couple-plugged" && !finished)
        {
                finished = true;
                fsm.SetStateByType<WalkerThirdArriveState>();
        }

        // Handle day cant shitt.
        if (left && left.currentAction == "anim-cc-pulledguyL-puppet" && right.currentAction == "anim-cc-pulledguyR-puppet")
        {
            // Looked up the first time both figures are in their puppet animations, then cached.
            if (!leftLegs)
            {
                leftLegs = left.GetComponentInChildren<PuppetLegs>();
            }

            if (!rightLegs)
            {
                rightLegs = right.GetComponentInChildren<PuppetLegs>();
            }

            // Both legs must have reached their maximum: at night the sub-scene ends, by day both
            // puppets finish physics with 0.5 and FinishPhysics as the callback.
            if (leftLegs.maxReached && rightLegs.maxReached)
            {
                if (!day)
                {
                    GetComponentInParent<SubSceneState>().End();
                }
                else
                {
                    left.animationRenderer.activePrefabInstance.GetComponent<PhysicalPuppet>().FinishPhysics(0.5f, FinishPhysics);
                    right.animationRenderer.activePrefabInstance.GetComponent<PhysicalPuppet>().FinishPhysics(0.5f, FinishPhysics);
                }
            }
        }
    }

    void FinishPhysics()
    {
        finishedCount++;

        // The second callback restarts both figures at their meet animation and queues meet1 and
        // the meet2 idle that the hand-dip check in Update waits for.
        if (finishedCount == 2)
        {
            left.StartActionImmediately("anim-cc-pulledguyL-meet");
            left.QueueAction("anim-cc-meet1-L");
            left.QueueAction("anim-cc-meet2-L-idle");

            right.StartActionImmediately("anim-cc-pulledguyR-meet");
            right.QueueAction("anim-cc-meet1-R");
            right.QueueAction("anim-cc-meet2-R-idle");
        }
    }

    void OnLeftAnimFinished(string anim)
    {
        // Finishes of "anim-empty" are ignored, including the empties this method starts itself.
        if (anim == "anim-empty")
        {
            return;
        }

        if (anim == "anim-cc-meet3-L")
        {
            left.StartActionImmediately("anim-empty");
            right.StartActionImmediately("anim-empty");

            // The couple then plays disconnect, idle, separate and the separated idle that the
            // plug check in Update waits for.
            couple.StartActionImmediately("anim-cc-disconnect");
            couple.QueueAction("anim-cc-disconnected-idle");
            couple.QueueAction("anim-cc-seperate");
            couple.QueueAction("anim-cc-seperated-idle");
        }
    }

    void OnCoupleAnimationEvent(string obj)
    {
        // Forwards every couple animation event to both CoupleCable objects.
        leftGuy.OnAnimationEvent(obj);
        rightGuy.OnAnimationEvent(obj);
    }
}
