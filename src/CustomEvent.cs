/*
 * Declares a serializable Unity event that carries EventData, plus a colour-change payload for it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class CustomEvent : UnityEvent<EventData>
{
}

public class ChangeColorEventData : EventData
{
    public float duration;
    public int id;

    public Color lines;
}
