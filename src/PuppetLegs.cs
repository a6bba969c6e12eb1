using UnityEngine;

/// <summary>
/// The legs of a dragged puppet. The static offsets are set by the scene for every puppet; each
/// step moves stepOffset from startStepOffset toward maxStepOffset, kept within minStepOffset on
/// the other side, and maxReached holds once it gets there.
/// </summary>
public class PuppetLegs : MonoBehaviour
{
    public static float minStepOffset;
    public static float maxStepOffset;
    public static float startStepOffset;

    // The puppet's body that the player drags; the nearest body above the legs when unset.
    public Rigidbody2D body;
    public float stepLength = 0.5f;

    public float stepOffset { get; private set; }
    public bool maxReached { get; private set; }

    Vector2 lastStepPosition;

    void Start()
    {
        if (!body)
        {
            body = GetComponentInParent<Rigidbody2D>();
        }
        lastStepPosition = body.position;
        stepOffset = Mathf.Clamp(startStepOffset, Mathf.Min(minStepOffset, maxStepOffset), Mathf.Max(minStepOffset, maxStepOffset));
        maxReached = stepOffset == maxStepOffset;
    }

    void Update()
    {
        // A step is the body having moved stepLength away from where the last step ended.
        if (maxReached || Vector2.Distance(body.position, lastStepPosition) < stepLength)
        {
            return;
        }
        lastStepPosition += (body.position - lastStepPosition).normalized * stepLength;
        stepOffset = Mathf.MoveTowards(stepOffset, maxStepOffset, 1);
        maxReached = stepOffset == maxStepOffset;
    }
}
