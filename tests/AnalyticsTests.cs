/*
 * Adds an AnalyticController to a new object and runs the engine for one second so that Start
 * runs. It then checks the events recorded on the controller's analytics member: exactly 37, all
 * in the "Game Info" category, with the game version first, memory size last, and the screen
 * resolution and processor count in between.
 */
using UnityEngine;
using Xunit;

/// <summary>AnalyticController: at Start it sends the game and machine facts through GoogleAnalyticsForApps.</summary>
public class AnalyticsTests : GameTest
{
    [Fact]
    public void StartSendsTheGameInfoEvents()
    {
        var controller = new GameObject("AnalyticController").AddComponent<AnalyticController>();
        Run(1f);

        var events = controller.analytics.trackedEvents;
        Assert.Equal(37, events.Count);
        Assert.All(events, e => Assert.Equal("Game Info", e.category));
        Assert.Equal(("Game version", Application.version), (events[0].action, events[0].label));
        Assert.Contains(events, e => e.action == "Screen resolution" && e.label == Screen.currentResolution.width + " * " + Screen.currentResolution.height);
        Assert.Contains(events, e => e.action == "Processor Count" && e.label == SystemInfo.processorCount.ToString());
        Assert.Equal("Memory Size", events[36].action);
        Assert.Empty(errors);
    }
}
