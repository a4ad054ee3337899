/*
 * Keeps one CustomEvent per event name: scripts start and stop listening by name, and a trigger
 * hands its EventData to every listener of that name.
 */
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Event names are plain strings, so a listener and a trigger only meet when both use the exact
/// same spelling and case.
/// </summary>
public static class EventManager
{
    /// <summary>
    /// One table shared by the whole process. The first StartListening for a name creates its
    /// entry, and the entry is never removed, even after its last listener stops.
    /// </summary>
    private static readonly Dictionary<string, CustomEvent> eventDictionary = new Dictionary<string, CustomEvent>();

    public static void StartListening(string eventName, UnityAction<EventData> listener)
    {
        CustomEvent thisEvent;
        if (!eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent = new CustomEvent();
            eventDictionary.Add(eventName, thisEvent);
        }
        thisEvent.AddListener(listener);
    }

    public static void StopListening(string eventName, UnityAction<EventData> listener)
    {
        CustomEvent thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            // A name that was never started is ignored, so stopping first does nothing.
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName, EventData data)
    {
        CustomEvent thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            // Every listener receives the same EventData instance, so a change one listener makes
            // to it is seen by the next. A name with no entry does nothing.
            thisEvent.Invoke(data);
        }
    }
}

/// <summary>
/// An empty base class, so any payload subclass can travel through the same
/// UnityAction&lt;EventData&gt; signature.
/// </summary>
public class EventData
{
}

public class ChangeSizeEventData : EventData
{
    public float ratio;

    public ChangeSizeEventData(float ratio)
    {
        this.ratio = ratio;
    }
}
