/*
 * Walks the character in, stops it with a turn if it faces left, and plays idle, suck and wait
 * animations. The camera follows the character until an "unfollow" animation event. When the
 * after-suck wait finishes, the machine moves to SexChangeStateShit and the enclosing sub-scene
 * ends.
 */
using UnityEngine;

public class SexChangeStateStart : ObjectFSMState
{
    public Character character;

    public override void OnEnterState()
    {
        // Direction.None means no earlier scene set a direction, so the existing lookDir is kept.
        if (Scene.lastSceneDirection != Direction.None)
        {
            character.lookDir = Scene.lastSceneDirection;
        }

        // isFemale is reset to false on every entry.
        character.isFemale = false;

        character.StartActionImmediately("anim-walk-loop-walk");
        character.QueueAction("anim-walk-loop-walk");
        character.QueueAction("anim-walk-loop-walk");

        // Decided after any restored scene direction, so a left-facing character gets the stop
        // animation that includes a turn.
        if (character.lookDir == Direction.Left)
        {
            character.QueueAction("anim-walk-stop-turn-sexchange-idle");
        }
        else
        {
            character.QueueAction("anim-walk-stop-sexchange-idle");
        }

        character.QueueAction("anim-sexchange-idlewait-beforesuck");
        character.QueueAction("anim-sexchange-suck");
        character.QueueAction("anim-sexchange-idlewait-aftersuck");

        // Correct y position for #puppet animation.
        character.transform.position -= character.GetQueuedAnimWorldOffset();

        character.animationController.OnAnimationFinished += OnAnimationFinished;
        character.animationController.OnAnimationEvent += OnAnimationEvent;

        Scene.mainCamera.SetFollowTarget(character.transform);

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        character.animationController.OnAnimationFinished -= OnAnimationFinished;
        character.animationController.OnAnimationEvent -= OnAnimationEvent;

        base.OnExitState();
    }

    public override void Update()
    {
        base.Update();
    }

    void OnAnimationEvent(string evt)
    {
        if (evt == "unfollow")
        {
            Scene.mainCamera.SetFollowTarget(null);
        }
    }

    void OnAnimationFinished(string anim)
    {
        if (anim.Equals("anim-sexchange-idlewait-aftersuck"))
        {
            fsm.SetStateByType<SexChangeStateShit>();
            GetComponentInParent<SubSceneState>().End();
        }
    }
}
