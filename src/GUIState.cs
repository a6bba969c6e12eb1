/*
 * Base for GUI states; entering any of them releases all held input.
 */
using UnityEngine;

public class GUIState : ObjectFSMState
{
    public override void OnEnterState()
    {
        Game.input.ReleaseAllInput();
        base.OnEnterState();
    }

    public override void OnExitState()
    {
        base.OnExitState();
    }
}
