using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on a puppet animation's prefab. FinishPhysics stops the puppet's bodies after a delay and
/// ends the prefab, so its animation moves on.
/// </summary>
public class PhysicalPuppet : MonoBehaviour
{
    public void FinishPhysics(float time, Action onFinished)
    {
        StartCoroutine(Finish(time, onFinished));
    }

    IEnumerator Finish(float time, Action onFinished)
    {
        yield return new WaitForSeconds(time);

        Rigidbody2D[] bodies = GetComponentsInChildren<Rigidbody2D>();
        for (int i = 0; i < bodies.Length; i++)
        {
            bodies[i].isKinematic = true;
        }

        if (onFinished != null)
        {
            onFinished();
        }

        // The instance goes with its animation; a later call on it finds nothing to end.
        SpriteAnimationPrefab prefab = GetComponentInParent<SpriteAnimationPrefab>();
        if (prefab)
        {
            prefab.End();
        }
    }
}
