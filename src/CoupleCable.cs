using UnityEngine;

public class CoupleCable : MonoBehaviour
{
    public void OnAnimationEvent(string eventName)
    {
    }
}
