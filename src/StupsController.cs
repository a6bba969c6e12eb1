using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row of stups figures, left to right. Raises OnAnimationEvent with the figure for every
/// animation event of every figure in the row while enabled.
/// </summary>
public class StupsController : MonoBehaviour
{
    public List<Character> characters = new List<Character>();
    public Character activeCharacter;
    public Character lastTouched;
    public Direction dir;
    public Character nightCharacter;
    public Character hitCutCharacter;
    public Character cutFromNightCharacter;
    public Character cutFromButtonToHitCharacter;

    public event Action<Character, string> OnAnimationEvent;

    List<SpriteAnimationControllerQueued> listened = new List<SpriteAnimationControllerQueued>();
    List<Action<string>> handlers = new List<Action<string>>();

    void OnEnable()
    {
        // The controllers are looked up here rather than taken from the figures' Awake, so the
        // order in which the row and its figures wake doesn't matter.
        for (int i = 0; i < characters.Count; i++)
        {
            Character character = characters[i];
            Action<string> handler = eventName =>
            {
                if (OnAnimationEvent != null)
                {
                    OnAnimationEvent(character, eventName);
                }
            };
            SpriteAnimationControllerQueued controller = character.GetComponentInChildren<SpriteAnimationControllerQueued>();
            controller.OnAnimationEvent += handler;
            listened.Add(controller);
            handlers.Add(handler);
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < listened.Count; i++)
        {
            if (listened[i])
            {
                listened[i].OnAnimationEvent -= handlers[i];
            }
        }
        listened.Clear();
        handlers.Clear();
    }
}
