/*
 * Caches friends' stage records and progress and builds per-stage leaderboards. Set takes remote
 * player results, stores each progress string, decompresses each stage record into a saved
 * StageData, persists the progress map as JSON and rebuilds every leaderboard. ScoreData is one
 * leaderboard entry. Leaderboards are built only while PlayerData's "Connected" flag is true.
 * Profile textures are kept in memory after their first successful load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

public class ScoreData
{
  public ScoreData(string id, string name, StageScore stageScore)
  {
    FBID = id;
    Name = name;
    Score = stageScore.Score;
  }
  public string FBID { get; set; }
  public string Name { get; set; }
  public int Score { get; set; }

  public override string ToString()
  {
    return
      "FBID: " + FBID +
      ", Name: " + Name +
      ", Score: " + Score;
  }
}

public class FriendsData : MonoBehaviour
{
  string progressFilePath;

  Dictionary<string, string> friendStageProgress = new Dictionary<string, string>();
  Dictionary<string, StageData> friendStage = new Dictionary<string, StageData>();
  Dictionary<string, List<ScoreData>> scoreData = new Dictionary<string, List<ScoreData>>();
  Dictionary<string, Texture2D> profileTextures = new Dictionary<string, Texture2D>();

  void Start()
  {
    // Save and Load keep the progress map in this file as JSON.
    progressFilePath = Path.Combine(Application.persistentDataPath, "stageProgress");
    Load();
  }

  public string GetProgress(string id)
  {
    if (friendStageProgress.ContainsKey(id))
    {
      return friendStageProgress[id];
    }
    return String.Empty;
  }

  /// <summary>
  /// The first request creates and loads a StageData; later requests return the cached one,
  /// including entries replaced by Set.
  /// </summary>
  public StageData Get(string id)
  {
    if (!friendStage.ContainsKey(id))
    {
      friendStage[id] = new StageData(id);
      friendStage[id].Load();
    }
    return friendStage[id];
  }

  /// <summary>
  /// Only non-null textures are cached, so a missing picture is looked up again on the next call.
  /// </summary>
  public Texture2D GetProfileTexture(string id)
  {
    if (profileTextures.ContainsKey(id))
    {
      return profileTextures[id];
    }

    Texture2D texture = Base.Instance.RemoteDB.GetProfileTexture(id);
    if (texture != null)
    {
      profileTextures[id] = texture;
    }
    return texture;
  }

  /// <summary>
  /// Creates an empty list when none exists, so callers never get null, but it does not fill the
  /// list.
  /// </summary>
  public List<ScoreData> GetScoreData(string stage)
  {
    if (!scoreData.ContainsKey(stage))
    {
      scoreData[stage] = new List<ScoreData>();
    }
    return scoreData[stage];
  }

  /// <summary>
  /// Each FBID overwrites its earlier entries. A null progress is stored as an empty string.
  /// </summary>
  public void Set(IEnumerable<RemotePlayer> result)
  {
    foreach (var item in result)
    {
      string id = item.FBID;

      friendStageProgress[id] = item.StageProgress ?? String.Empty;

      friendStage[id] = new StageData(id);
      friendStage[id].Sync(StaticMethods.Decompress(item.StageRecord));
      friendStage[id].Save();
    }
    Save();
    BuildScoreData();
  }

  /// <summary>
  /// Expects scoreData[stage] to exist. Only scores above zero are added. Sorting is by descending
  /// score, and on a tie the player comes first. Example: player 50, friend A 80, friend B 50 gives
  /// A, player, B. A tie between two friends compares as 0, and List.Sort is unstable, so their
  /// order is not fixed.
  /// </summary>
  void AddScoreToSort(string stage)
  {
    PlayerData playerData = Base.Instance.PlayerData;
    string myFbid = playerData.GetString("FBID");

    StageScore myStageRecord = playerData.Stage.Get(stage);
    if (myStageRecord != null && myStageRecord.Score > 0)
    {
      scoreData[stage].Add(new ScoreData(myFbid,
        playerData.GetString("FBName"),
        myStageRecord));
    }

    foreach (var friend in playerData.GetFriendList())
    {
      string id = friend.Key;
      StageData data = Get(id);

      StageScore friendStageRecord = data.Get(stage);
      if (friendStageRecord != null && friendStageRecord.Score > 0)
      {
        scoreData[stage].Add(new ScoreData(id, friend.Value, friendStageRecord));
      }
    }

    scoreData[stage].Sort(
      delegate(ScoreData i1, ScoreData i2)
      {
        int cmp = i2.Score.CompareTo(i1.Score);
        if (cmp == 0)
        {
          if (i1.FBID == myFbid)
          {
            cmp = -1;
          }
          else if (i2.FBID == myFbid)
          {
            cmp = 1;
          }
        }
        return cmp;
      }
    );
  }

  /// <summary>
  /// An existing list is cleared and refilled, not replaced, so lists already returned by
  /// GetScoreData stay current.
  /// </summary>
  public void BuildScoreData(string stage)
  {
    if (Base.Instance.PlayerData.GetBool("Connected"))
    {
      if (!scoreData.ContainsKey(stage))
      {
        scoreData[stage] = new List<ScoreData>();
      }
      else
      {
        scoreData[stage].Clear();
      }
      AddScoreToSort(stage);
    }
  }

  /// <summary>
  /// New lists replace the old ones here, so lists returned earlier no longer update.
  /// </summary>
  public void BuildScoreData()
  {
    if (Base.Instance.PlayerData.GetBool("Connected"))
    {
      Debug.Log("BuildScoreData");
      scoreData.Clear();
      foreach (string stage in Base.Instance.PlayerData.Stage)
      {
        scoreData[stage] = new List<ScoreData>();
        AddScoreToSort(stage);
      }
    }
  }

  /// <summary>
  /// Deletes stored stage data both for cached entries and for ids known only from the progress
  /// map, then saves an empty map.
  /// </summary>
  public void DeleteAll()
  {
    foreach (var item in friendStage)
    {
      item.Value.Delete();
    }
    foreach (var id in friendStageProgress.Keys)
    {
      new StageData(id).Delete();
    }
    friendStageProgress.Clear();
    friendStage.Clear();
    scoreData.Clear();
    profileTextures.Clear();
    Save();
  }

  void Save()
  {
    File.WriteAllText(progressFilePath, Json.Serialize(friendStageProgress));
  }

  /// <summary>
  /// A missing file leaves the map empty. Values are stored through ToString.
  /// </summary>
  void Load()
  {
    if (File.Exists(progressFilePath))
    {
      var dict = Json.Deserialize(File.ReadAllText(progressFilePath)) as Dictionary<string, object>;
      foreach (var kvp in dict)
      {
        friendStageProgress[kvp.Key] = kvp.Value.ToString();
      }
    }
  }

  public void PrintStage()
  {
    foreach (var item in scoreData)
    {
      Debug.Log("Stage: " + item.Key);
      foreach (var data in item.Value)
      {
        Debug.Log(data.ToString());
      }
    }
  }
}
