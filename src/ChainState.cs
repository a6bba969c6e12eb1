/*
 * Runs a two-round exchange between the single player and the loop. Each "impact" event from the
 * player makes the loop play its impact and return to passive. The first impact arms a restart,
 * which the loop's next "chainrestart" event uses to replay the player's idle-to-wait chain. The
 * second impact ends the enclosing sub-scene.
 */
using UnityEngine;

public class ChainState : ObjectFSMState<Chain>
{
    Character singlePlayer;

    int counter;
    /// <summary>
    /// Set by the first impact and cleared when used, so one impact can trigger at most one replay.
    /// </summary>
    bool readyForRestart;

    public override void OnEnterState()
    {
        base.OnEnterState();

        target.singlePlayer.animationController.OnAnimationEvent += OnSinglePlayerAnimationEvent;
        target.loop.animationController.OnAnimationEvent += OnLoopAnimationEvent;

        counter = 0;
        readyForRestart = false;

        target.loop.StartActionImmediately("anim-chainpassive");

        Scene.mainCamera.isInverted = true;

        target.singlePlayer.StartActionImmediately("anim-chaindisconnected-slide-chainwait");
        target.singlePlayer.QueueAction("anim-chainwait");
    }

    public override void OnExitState()
    {
        target.singlePlayer.animationController.OnAnimationEvent -= OnSinglePlayerAnimationEvent;
        target.loop.animationController.OnAnimationEvent -= OnLoopAnimationEvent;

        target.loop.StartActionImmediately("anim-empty");
        target.singlePlayer.StartActionImmediately("anim-empty");

        base.OnExitState();
    }

    void OnLoopAnimationEvent(string evt)
    {
        if (evt == "chainrestart" && readyForRestart)
        {
            readyForRestart = false;

            target.singlePlayer.StartActionImmediately("anim-chainidle");
            target.singlePlayer.QueueAction("anim-chainidle-puppet-chainidle2");
            target.singlePlayer.QueueAction("anim-chainidle2-chaindisconnected");
            target.singlePlayer.QueueAction("anim-chaindisconnected");
            target.singlePlayer.QueueAction("anim-chaindisconnected-slide-chainwait");
            target.singlePlayer.QueueAction("anim-chainwait");
        }
    }

    void OnSinglePlayerAnimationEvent(string evt)
    {
        if (evt == "impact")
        {
            target.loop.QueueAction("anim-chainimpact");
            target.loop.QueueAction("anim-chainpassive");

            counter++;
            // counter starts at 0 on entry: the first impact makes it 1 and arms the restart, the
            // second makes it 2 and ends the sub-scene.
            if (counter >= 2)
            {
                GetComponentInParent<SubSceneState>().End();
            }
            else
            {
                readyForRestart = true;
            }
        }
    }
}
