using UnityEngine;

/// <summary>
/// Entered once the couple is plugged: ends the couple's sub-scene.
/// </summary>
public class WalkerThirdArriveState : ObjectFSMState
{
    public override void OnEnterState()
    {
        base.OnEnterState();

        GetComponentInParent<SubSceneState>().End();
    }
}
