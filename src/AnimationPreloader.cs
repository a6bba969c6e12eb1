/*
 * Holds a list of sprite animations assigned in the inspector on this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationPreloader : MonoBehaviour
{
    public List<SpriteAnimation> animations;

    private void Reset()
    {
    }

    void Start()
    {
    }

    private void OnDestroy()
    {
    }
}
