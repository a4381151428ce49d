/*
 * Event data for a visibility change: the new visible state and the canvas whose sortingOrder the
 * listeners compare against.
 */
using System;
using UnityEngine;

// Class that stores the new visibility of the object that activated the event
public class VisibilityArgs : EventArgs
{
    public bool isVisible;
    public Canvas canvas;
}
