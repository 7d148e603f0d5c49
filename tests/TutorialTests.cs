/*
 * Plays the first-run tutorial end to end from a fresh boot: the English pick, the opening
 * dialogs, one step per attack and the closing dialog. It then checks that the tutorial stays
 * finished after a reboot. WaitUntil steps the engine frame by frame, so each wait ends as soon as
 * its condition holds.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The scripted in-game tutorial of a first run.</summary>
public class TutorialTests : World
{
    /// <summary>
    /// Steps frames until done holds, failing once the given seconds of game time have passed, and
    /// returns the time it took.
    /// </summary>
    static float WaitUntil(Func<bool> done, float seconds = 10f)
    {
        float start = Time.time;
        while (!done())
        {
            Assert.True(Time.time - start < seconds, "timed out");
            Engine.Step(Host.FrameTime);
        }
        return Time.time - start;
    }

    [Fact]
    public void TheTutorialTeachesTheThreeAttacksAndEndsInTheMenu()
    {
        Host.Boot();
        Engine.Run(3f, Host.FrameTime);
        Tap("EN");
        WaitUntil(() => Text("Dialog/Text") == "Here they come!");
        Engine.Run(0.5f);
        Host.Touch("540 1800");
        WaitUntil(() => Text("Dialog/Text") == "Let me show you how to fight.");
        Engine.Run(0.5f);
        Host.Touch("540 1800");
        // Each step pairs a tutorial screen with the touch height that answers it, the Felis
        // portrait shown and the tap hint's local height.
        var steps = new[] { new { Tutorial = "HeadTutorial", Y = 1500, Felis = 0, TapY = 300 },
            new { Tutorial = "PunchTutorial", Y = 840, Felis = 1, TapY = 0 }, new { Tutorial = "KickTutorial", Y = 300, Felis = 2, TapY = -300 } };
        foreach (var step in steps)
        {
            WaitUntil(() => Host.Find(step.Tutorial) != null);
            Engine.Run(0.5f);
            Assert.NotNull(Host.Find("Dialog/Felis/Felis_" + step.Felis));
            Assert.NotNull(Host.Find("Dialog/Bubble/Bubble_1"));
            Assert.Equal(step.TapY, Host.Find("FXManager(Clone)/Tap").transform.localPosition.y);
            // A touch at the wrong height (300 for the top step, 1500 for the others) must leave
            // the tutorial up. The right height must close it within 2 seconds.
            Host.Touch("540 " + (step.Y == 1500 ? 300 : 1500));
            Engine.Run(0.3f);
            Assert.NotNull(Host.Find(step.Tutorial));
            Host.Touch("540 " + step.Y);
            WaitUntil(() => Host.Find(step.Tutorial) == null, 2f);
        }
        WaitUntil(() => Host.Find("StrikeDemo") != null);
        // The closing line must appear 2 to 2.5 seconds after the strike demo shows.
        float shown = WaitUntil(() => Text("Dialog/Text") == "Well done! Off you go!");
        Assert.InRange(shown, 2f, 2.5f);
        Engine.Run(0.5f);
        Host.Touch("540 1800");
        WaitUntil(() => FlowManager.Instance.m_curFlow == FlowManager.Flow.Menu);
        Assert.True(PlayerData.Instance.FinishInGameTutorial);
        Assert.Equal(0, Engine.ExceptionCount);
        Engine.Run(3f);
        Assert.Equal("Princess Socks", Text("m_suitNameText"));

        // After a reset, a reboot goes straight to the menu because the tutorial is saved as done.
        Engine.Reset();
        Host.Boot();
        Engine.Run(5f, Host.FrameTime);
        Assert.Equal(FlowManager.Flow.Menu, FlowManager.Instance.m_curFlow);
    }
}
