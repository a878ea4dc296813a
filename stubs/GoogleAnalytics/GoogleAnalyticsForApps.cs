// Stand-in for GoogleAnalyticsForApps: not the package; nothing leaves the machine, the events are kept in memory (trackedEvents) for tests to read.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsForApps
{
    public struct TrackedEvent
    {
        public string category;
        public string action;
        public string label;
    }

    public readonly MonoBehaviour owner;
    public readonly List<TrackedEvent> trackedEvents = new List<TrackedEvent>();

    public GoogleAnalyticsForApps(MonoBehaviour owner)
    {
        this.owner = owner;
    }

    public void TrackEvent(string category, string action, string label)
    {
        trackedEvents.Add(new TrackedEvent { category = category, action = action, label = label });
    }
}
