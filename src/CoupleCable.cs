using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises the event paired with an animation event's name; the scene sets the pairs.
/// </summary>
public class CoupleCable : MonoBehaviour
{
    [Serializable]
    public class NamedEvent
    {
        public string name;
        public UnityEvent onEvent = new UnityEvent();
    }

    public List<NamedEvent> events = new List<NamedEvent>();

    public void OnAnimationEvent(string eventName)
    {
        for (int i = 0; i < events.Count; i++)
        {
            if (events[i].name == eventName)
            {
                events[i].onEvent.Invoke();
            }
        }
    }
}
