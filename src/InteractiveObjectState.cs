/*
 * Base state that subscribes to the target's animation-finished and animation-event callbacks and
 * to the global frame tick on entry, and unsubscribes on exit. Subclasses override the empty
 * virtual hooks instead of subscribing themselves. The non-generic class fixes the target type to
 * InteractiveObject.
 */
using System.Xml.Serialization;

using UnityEngine;

public class InteractiveObjectState<T> : ObjectFSMState<T> where T : InteractiveObject
{
    public override void OnEnterState()
    {
        target.animationController.OnAnimationFinished += OnAnimationFinished;
        target.animationController.OnAnimationEvent += OnAnimationEvent;

        FrameTickManager.OnFrameTick += OnFrameTick;

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        target.animationController.OnAnimationFinished -= OnAnimationFinished;
        target.animationController.OnAnimationEvent -= OnAnimationEvent;

        FrameTickManager.OnFrameTick -= OnFrameTick;

        base.OnExitState();
    }

    public virtual void OnAnimationFinished(string anim) { }

    protected virtual void OnAnimationEvent(string eventName) { }

    protected virtual void OnFrameTick() { }
}

public class InteractiveObjectState : InteractiveObjectState<InteractiveObject>
{
}
