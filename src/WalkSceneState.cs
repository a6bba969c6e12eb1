using UnityEngine;

/// <summary>
/// The character walks on, the walk repeating, with the camera following it.
/// </summary>
public class WalkSceneState : ObjectFSMState
{
    public Character character;

    public override void OnEnterState()
    {
        base.OnEnterState();

        Scene.mainCamera.SetFollowTarget(character.transform);
        character.StartActionImmediately("anim-walk-loop-walk");
    }
}
