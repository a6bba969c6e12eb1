/*
 * GUI state adding no behaviour beyond the base GUIState.
 */
using UnityEngine;

public class GUIReset : GUIState
{
    public override void OnEnterState()
    {
        base.OnEnterState();
    }

    public override void OnExitState()
    {
        base.OnExitState();
    }
}
