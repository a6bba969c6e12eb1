using UnityEngine;

public class TalkApproachState : ObjectFSMState
{
}
