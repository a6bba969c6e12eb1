using UnityEngine;

/// <summary>
/// Starts the talk between the player and the one it meets, and ends the sub-scene when the
/// dialog ends, with the ending named after the dialog's ending type.
/// </summary>
public class TalkApproachState : ObjectFSMState
{
    public Character player;
    public Character npc;
    public Dialog dialog;

    public override void OnEnterState()
    {
        base.OnEnterState();

        dialog.OnDialogEnded += OnDialogEnded;
        dialog.StartTalking(player, npc);
    }

    public override void OnExitState()
    {
        dialog.OnDialogEnded -= OnDialogEnded;

        base.OnExitState();
    }

    void OnDialogEnded(DialogData.DialogEndingType type)
    {
        GetComponentInParent<SubSceneState>().End(type.ToString());
    }
}
