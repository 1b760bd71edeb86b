/*
 * Checks the map after a stage is cleared: with "a001" stored as cleared and current, loading the
 * main scene builds a new Hero whose states are recorded frame by frame until it is idle. The test
 * then checks the next station is open and current, the hero stands above it, and input stays off
 * until the unlock animation's end callback runs.
 */
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class HeroTests : EngineTest
{
    [Fact]
    public void AfterAStageIsClearedTheHeroWalksToTheNextStationAndUnlocksIt()
    {
        MainScene.Boot();
        MainScene.Stage("a001", StageState.Clear, 3, 300);
        StationManager.CurrentStation = "a001";
        // The old hero is kept so that only states of the hero built by the new load are recorded.
        Hero before = Hero.Instance;

        Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
        List<Hero.State> states = new List<Hero.State>();
        PlayerLoop.RunUntil(() =>
        {
            Hero hero = Hero.Instance;
            // A state is added only when it differs from the last one, so the list holds each
            // change once; the wait ends at Idle or after 300 frames.
            if (hero != null && !ReferenceEquals(hero, before) && hero.GetState() is Hero.State s && (states.Count == 0 || states[states.Count - 1] != s))
                states.Add(s);
            return states.Count > 0 && states[states.Count - 1] == Hero.State.Idle;
        }, 300);

        Assert.Equal(new[] { Hero.State.Init, Hero.State.Wait, Hero.State.Move, Hero.State.Idle }, states);
        Assert.Equal(StageState.Open, Base.Instance.PlayerData.Stage.GetState("a002"));
        Assert.Equal("a002", StationManager.CurrentStation);
        Station next = MainScene.Marker("a002");
        // The hero stands 0.8 units above the new station.
        Assert.Equal(next.transform.position + new Vector3(0, 0.8f, 0), Hero.Instance.transform.position);
        Assert.True(next.transform.Find("Opened").gameObject.activeSelf);
        Assert.True(next.transform.Find("Unlock").GetComponent<Animator>().enabled);
        // No event system and no camera gesture while the unlock plays.
        Assert.Null(EventSystem.current);
        Assert.False(Camera.main.GetComponent<TransformGesture>().enabled);

        // The unlock animation's end gives input back and opens the new station.
        next.OnStationUnlockFinish();
        Assert.NotNull(EventSystem.current);
        Assert.True(Camera.main.GetComponent<TransformGesture>().enabled);
        Assert.True(MainScene.Panel.gameObject.activeSelf);
        // The captured log must hold no exception.
        Assert.DoesNotContain("Exception", MainScene.Log.ToString());
    }
}
