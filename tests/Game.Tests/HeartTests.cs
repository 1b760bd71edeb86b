using System.Globalization;
using System.Linq;
using Xunit;

public class HeartTests : GameTest
{
    static bool ReminderScheduled()
    {
        string title = Langs.GetLangKeyValue("English", "heartfull_title");
        return AndroidNotificationManager.instance.ScheduledNotifications.Any(n => n.Title == title);
    }

    static float SecondsToNextHeart(Base game)
    {
        return HeartManager.LeftSecFromTimestamp(game.PlayerData.GetString(HeartManager.HeartNextTimeKey));
    }

    [Fact]
    public void UseHeartSpendsOneAndAtZeroTheHeartsFullReminderIsScheduled()
    {
        Base game = Launch();
        Assert.Equal(5, HeartManager.HeartCount);
        Assert.True(game.HeartMgr.UseHeart());
        Assert.Equal(4, HeartManager.HeartCount);
        Assert.InRange(SecondsToNextHeart(game), PublisherValues.RecoveryTime - 5, PublisherValues.RecoveryTime);
        Assert.False(ReminderScheduled());

        for (int i = 0; i < 4; i++)
            Assert.True(game.HeartMgr.UseHeart());
        Assert.False(game.HeartMgr.UseHeart());

        Assert.Equal(0, HeartManager.HeartCount);
        Assert.True(ReminderScheduled());

        // Notifications are reset at the next launch: the reminder is made again while hearts stay at zero.
        game = Relaunch();
        Assert.True(ReminderScheduled());

        game.HeartMgr.AddHeart(1);
        Assert.False(ReminderScheduled());
    }

    [Fact]
    public void TimeAwayRefillsOneHeartPerRecoveryTimeUpToFive()
    {
        Base game = Launch();
        game.PlayerData.SetInt(HeartManager.HeartKey, 1);
        // The next heart fell due two intervals and 100 s ago: three hearts came back, the next is 100 s under way.
        // It was saved under a language with a decimal comma; the device's language changed since.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        game.PlayerData.SetString(HeartManager.HeartNextTimeKey, HeartManager.LeftSecTimestamp(-2 * PublisherValues.RecoveryTime - 100));
        CultureInfo.CurrentCulture = culture;
        game.PlayerData.Save();

        game = Relaunch();
        Assert.Equal(4, HeartManager.HeartCount);
        Assert.InRange(SecondsToNextHeart(game), PublisherValues.RecoveryTime - 105, PublisherValues.RecoveryTime - 100);

        game.PlayerData.SetString(HeartManager.HeartNextTimeKey, HeartManager.LeftSecTimestamp(-10 * PublisherValues.RecoveryTime));
        game.PlayerData.Save();
        game = Relaunch();
        Assert.Equal(5, HeartManager.HeartCount);
        Assert.Equal("", game.PlayerData.GetString(HeartManager.HeartNextTimeKey));
    }
}
