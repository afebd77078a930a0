/*
 * Checks mission texts, how the mission factory picks a run type, and how the shared EventTracker
 * accumulates, consumes and activates events, after MissionEvent.Setup() in each test's
 * constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MissionRulesTests : EngineTest
{
    public MissionRulesTests()
    {
        MissionEvent.Setup();
    }

    [Fact]
    public void MissionTextsCountTheTargetAndNameTheRunType()
    {
        // With no run type, the text reads "in a single run", and each complete text ends with a
        // trailing space.
        Assert.Equal("Break at least 3 wooden boxes in a single run. ", "BoxCrashed".GetMissionText(3));
        Assert.Equal("Collect one coin in multiple runs. ", "CoinsCollected".GetMissionText(1, MissionType.Cumulative));
        Assert.Equal("Use a head start in the beginning of a run. ", "HeadStartUsed".GetMissionText(1, MissionType.SingleEvent));
        // The incomplete form adds the remaining count after two spaces: target 10 with 4 left
        // gives "... single run.  4 coins left."
        Assert.Equal("Collect 10 coins in a single run.  4 coins left.", "CoinsCollected".GetMissionIncompleteText(10, 4));
        Assert.Equal("Open the store. ", "OpenGameStore".GetMissionIncompleteText(1, 0, MissionType.SingleEvent));
    }

    [Fact]
    public void TrackingTakesTheTableCategoryUnlessARunTypeFollows()
    {
        // With no run-type call, the mission takes its table category, SingleEvent for this event;
        // InMultipleRuns then overrides it to Cumulative.
        Assert.Equal(MissionType.SingleEvent, MissionFactory.Level(2).Tracking("PointsInASpin").CreateMission().missionType);
        MissionDescription m = MissionFactory.Level(2).Tracking("PointsInASpin").InMultipleRuns().Target(5).CreateMission();
        Assert.Equal(MissionType.Cumulative, m.missionType);
        Assert.Equal(5, m.missionTargetValue);
    }

    class Recorder : IEventObserver
    {
        public readonly List<float> Heard = new List<float>();
        public void ReceiveEvent(string eventName, float eventValue) { if (eventName == "Test.Accumulate") Heard.Add(eventValue); }
    }

    [Fact]
    public void EventsAccumulateUntilConsumedAndObserversHearEachIncrement()
    {
        var recorder = new Recorder();
        EventTracker.Instance.AddObserver(recorder);
        // Registered twice, the recorder still hears each value once, so Heard ends as {2, 3}.
        EventTracker.Instance.AddObserver(recorder);
        EventTracker.Instance.SetEvent("Test.Accumulate", 2);
        EventTracker.Instance.SetEvent("Test.Accumulate", 3);
        EventTracker.Instance.RemoveObserver(recorder);
        Assert.Equal(new List<float> { 2, 3 }, recorder.Heard);
        // VerifyEvent reads the sum 2 + 3 = 5 without clearing it; ConsumeEvent returns 5 and
        // resets it, so the next consume gives 0.
        Assert.Equal(5, EventTracker.Instance.VerifyEvent("Test.Accumulate"));
        Assert.Equal(5, EventTracker.Instance.ConsumeEvent("Test.Accumulate"));
        Assert.Equal(0, EventTracker.Instance.ConsumeEvent("Test.Accumulate"));
    }

    [Fact]
    public void AnActivatedEventCountsForThreeFramesAfter()
    {
        EventTracker.Instance.ActivateEvent("Test.Activated");
        // The event is still active after exactly three frame steps and the fourth step clears it;
        // a name never activated reads false.
        Run(3 * EngineLoop.FrameStep);
        Assert.True(EventTracker.Instance.IsEventActivated("Test.Activated"));
        EngineLoop.Step();
        Assert.False(EventTracker.Instance.IsEventActivated("Test.Activated"));
        Assert.False(EventTracker.Instance.IsEventActivated("Test.NeverActivated"));
    }
}
