/*
 * Checks the local notifications kept by the Android notification manager. A first launch
 * schedules the daily reward. Switching the option toggle off cancels everything, and the off
 * setting survives a relaunch, even when the hearts run out. Switching it back on schedules the
 * daily reward and the hearts-full reminder.
 */
using System;
using System.Linq;
using Xunit;

public class NotificationTests : GameTest
{
    [Fact]
    public void InitialSchedulesTheListAndSwitchingOffCancelsIt()
    {
        Base game = Launch(option: OptionPanel);
        LocalNotificationTemplate daily = Assert.Single(AndroidNotificationManager.instance.ScheduledNotifications);
        Assert.Equal("Your daily reward is waiting", daily.Title);
        Assert.Equal("Come back and pick a card!", daily.Message);
        // Day 1, Time 43200: noon tomorrow.
        double due = (DateTime.Today.AddDays(1).AddSeconds(43200) - DateTime.Now).TotalSeconds;
        Assert.InRange(daily.Seconds, due - 5, due);

        Assert.True(NotifyToggle.isOn);
        NotifyToggle.isOn = false;
        // Switching the toggle off cancels the schedule at once; no frame or relaunch is needed.
        Assert.Empty(AndroidNotificationManager.instance.ScheduledNotifications);

        // Off is kept: a later launch schedules nothing, not even the reminder at zero hearts, until it is on again.
        game = Relaunch(option: OptionPanel);
        Assert.False(NotifyToggle.isOn);
        for (int i = 0; i < 5; i++)
            game.HeartMgr.UseHeart();
        Assert.Empty(AndroidNotificationManager.instance.ScheduledNotifications);

        NotifyToggle.isOn = true;
        Assert.Equal(new[] { "Your daily reward is waiting", "Hearts are full" },
            AndroidNotificationManager.instance.ScheduledNotifications.Select(n => n.Title));
        // The hearts-full reminder is due about 9000 seconds after the hearts ran out; the range
        // allows for a second passing.
        Assert.InRange(AndroidNotificationManager.instance.ScheduledNotifications[1].Seconds, 8999, 9000);
    }
}
