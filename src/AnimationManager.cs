/*
 * Indexes the assigned sprite animations by asset name in Start and looks them up by that name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    public SpriteAnimation[] allAnimations;
    private Dictionary<string, SpriteAnimation> allAnimationsByName = new Dictionary<string, SpriteAnimation>();

    private void Start()
    {
        for (int i = 0; i < allAnimations.Length; i++)
        {
            // Add throws if two animations share a name.
            allAnimationsByName.Add(allAnimations[i].name, allAnimations[i]);
        }
    }

    public SpriteAnimation GetAnimationByName(string animationName)
    {
        // Throws KeyNotFoundException for an unknown name, and for every name before Start has
        // run.
        return allAnimationsByName[animationName];
    }
}
