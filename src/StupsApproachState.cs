using UnityEngine;

public class StupsApproachState : ObjectFSMState
{
}
