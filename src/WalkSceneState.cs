using UnityEngine;

public class WalkSceneState : ObjectFSMState
{
}
