using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings the row back to standing where it stood, facing controller.dir and relaxed, then hands
/// over to StupsWaitState on the next frame.
/// </summary>
public class StupsApproachState : ObjectFSMState
{
    public StupsController controller;

    List<Vector3> places = new List<Vector3>();

    void Awake()
    {
        // Taken when the FSM wakes its states, before any figure has moved.
        for (int i = 0; i < controller.characters.Count; i++)
        {
            places.Add(controller.characters[i].transform.position);
        }
    }

    public override void OnEnterState()
    {
        base.OnEnterState();

        for (int i = 0; i < controller.characters.Count; i++)
        {
            Character character = controller.characters[i];
            character.transform.position = places[i];
            character.lookDir = controller.dir;
            character.StartActionImmediately("anim-stupsrelaxed");
        }
        controller.lastTouched = null;

        this.DelayedActionOneFrame(() => fsm.SetStateByType<StupsWaitState>());
    }
}
