using UnityEngine;

public class PuppetLegs : MonoBehaviour
{
    public static float minStepOffset;
    public static float maxStepOffset;
    public static float startStepOffset;

    public bool maxReached { get; private set; }
}
