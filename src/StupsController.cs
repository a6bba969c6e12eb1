using System;
using System.Collections.Generic;
using UnityEngine;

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
}
