/*
 * Makes the camera follow the player and plays a leave animation by gender. A non-female player
 * plugs pins first; a female player inverts the camera and leaves directly. When
 * "anim-sexchange-leave" finishes, the machine moves to TalkApproachState.
 */
using UnityEngine;

public class SexChangeStateLeave : ObjectFSMState
{
    public Character player;

    public override void OnEnterState()
    {
        Scene.mainCamera.SetFollowTarget(player.transform);

        player.animationController.OnAnimationFinished += OnAnimationFinished;

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        player.animationController.OnAnimationFinished -= OnAnimationFinished;

        base.OnExitState();
    }

    /// <summary>
    /// Call this while the state is active, since the finish handler is only subscribed between
    /// entry and exit.
    /// </summary>
    public void SetGender(bool isFemale)
    {
        if (!isFemale)
        {
            player.StartActionImmediately("anim-sexchange-plugpins");
            player.QueueAction("anim-sexchange-leave");
        }
        else
        {
            Scene.mainCamera.isInverted = true;
            player.StartActionImmediately("anim-sexchange-leave");
        }
    }

    void OnAnimationFinished(string obj)
    {
        if (obj == "anim-sexchange-leave")
        {
            fsm.SetStateByType<TalkApproachState>();
        }
    }
}
