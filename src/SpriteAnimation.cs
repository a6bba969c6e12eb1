using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite animation asset, found by its name through AnimationManager. Each frame shows a
/// CompoundSprite, moves its object by a world offset and may raise an event. A puppet animation
/// (named with "-puppet") has a prefab instead of frames, shown until that prefab ends.
/// </summary>
public class SpriteAnimation : ScriptableObject {

	[Serializable]
	public class Frame {
		public CompoundSprite sprite;
		// Facing left (unflipped); x is mirrored when the object is flipped.
		public Vector2 worldOffset;
		// Empty when the frame raises no event.
		public string eventName;
	}

	public List<Frame> frames = new List<Frame>();

	public bool flipDirectionAtEnd;

	// Set for puppet animations: the controller then waits for the prefab instead of stepping frames.
	public GameObject prefab;
}
