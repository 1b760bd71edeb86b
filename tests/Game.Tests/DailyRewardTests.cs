/*
 * Checks that the daily reward is due once a day and that a picked card grants its item.
 * HasDailyReward returns a positive day value while the reward is due and 0 once
 * SaveDailyRewardTime has stored that day. The DailyReward component is found by type name and
 * built inactive, and its fields are filled through Set before activation, so they are in place
 * when it starts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DailyRewardTests : GameTest
{
    [Fact]
    public void DueOnceADayAndThePickedCardGrantsItsItem()
    {
        Base game = Launch();
        // As Main.Start: when the reward is due, the day is saved and the dialog shown.
        double today = StaticMethods.HasDailyReward();
        Assert.True(today > 0);
        StaticMethods.SaveDailyRewardTime(today);
        Assert.Equal(0, StaticMethods.HasDailyReward());

        // The dialog as Main's scene holds it: cards with a symbol, panel, count and question mark, in that order.
        GameObject dialog = new GameObject("DailyReward");
        dialog.SetActive(false);
        dialog.AddComponent<CanvasGroup>();
        // Type.GetType with the assembly name finds DailyReward by name only.
        Component reward = dialog.AddComponent(Type.GetType("DailyReward, Game"));
        Button[] icons = new Button[3];
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i] = Child(dialog, "Icon" + i).AddComponent<Button>();
            Child(icons[i].gameObject, "Symbol").AddComponent<Image>();
            Child(icons[i].gameObject, "Panel").AddComponent<Image>();
            Child(icons[i].gameObject, "Count").AddComponent<Text>();
            Child(icons[i].gameObject, "Question").AddComponent<Image>();
        }
        Set(reward, "Icons", icons);
        Set(reward, "TurnEffectPrefab", new GameObject("TurnEffect"));
        foreach (string name in new[] { "Title", "RewardName", "Description" })
            Set(reward, name, Child(dialog, name).AddComponent<LangTextCtrl>());
        GameObject ok = Child(dialog, "Ok");
        ok.AddComponent<Image>();
        Set(reward, "OkButton", ok.AddComponent<Button>());
        // Ok starts hidden; its showing is the sign that the reward has been granted.
        ok.SetActive(false);
        dialog.SetActive(true);

        Func<int[]> counts = () => new[] { HeartManager.HeartCount, game.PlayerData.GetInt("Shuffle", 0),
            game.PlayerData.GetInt("Hammer", 0), game.PlayerData.GetInt("Boost", 0) };
        int[] before = counts();
        // The amount is read from card 1's Count text, so card 1 is the card whose item is
        // expected to be granted.
        PlayerLoop.SendMessage(reward, "OnClickIcon", icons[1]);
        PlayerLoop.SendMessage(reward, "OnClickIcon", icons[2]);
        Assert.True(PlayerLoop.RunUntil(() => ok.activeSelf, 600));

        int[] after = counts();
        // Single finds the one counter among hearts, Shuffle, Hammer and Boost that changed, and
        // throws if none or more than one did.
        int won = Enumerable.Range(0, 4).Single(i => after[i] != before[i]);
        string count = icons[1].transform.GetChild(2).GetComponent<Text>().text;
        Assert.Equal(before[won] + int.Parse(count), after[won]);
        string[] names = { "Heart", "Shuffle", "Hammer", "Boost" };
        Assert.Equal(names[won] + " + " + count, dialog.transform.Find("RewardName").GetComponent<Text>().text);
        Assert.Equal("Come back tomorrow for another card!", dialog.transform.Find("Description").GetComponent<Text>().text);

        // A day later the reward is due again.
        game.PlayerData.SetString("DAILYREWARD" + StaticMethods.DateKeyPostfix, (today - 86400).ToString());
        Assert.Equal(today, StaticMethods.HasDailyReward());
    }
}
