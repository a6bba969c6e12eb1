using UnityEngine;

public class WalkerThirdArriveState : ObjectFSMState
{
}
