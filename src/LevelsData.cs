/*
 * Reads the stage, board, map, language, purchase and notification tables from settings into their
 * static stores, at most once.
 */
using UnityEngine;

public class LevelsData {
  public static bool IsLoaded {get; private set;}
  public static void Load() {
    if (IsLoaded) {
      return;
    }

    SerializableStageList stageList = null;
    SerializableBoardList boardList = null;
    SerializableMapList mapList = null;
    SerializableLangList langList = null;
    SerializableIapList iapList = null;
    SerializableNotificationList notificationList = null;

    stageList = Base.Instance.Settings.StageList;
    boardList = Base.Instance.Settings.BoardList;
    mapList = Base.Instance.Settings.MapList;
    langList = Base.Instance.Settings.LangList;
    iapList = Base.Instance.Settings.IAPList;
    notificationList = Base.Instance.Settings.NotificationList;

    // The tables are read only when all six lists exist. Otherwise IsLoaded stays false and a
    // later Load tries again.
    if (stageList != null && boardList != null && mapList != null && langList != null && iapList != null && notificationList != null) {
      Stages.Read(stageList, Base.Instance.Settings.MaxStage);
      Boards.Read(boardList);
      Maps.Read(mapList, Base.Instance.Settings.MaxMapTile, Base.Instance.Settings.MaxStation);
      Langs.Read (langList);
      Iaps.Read (iapList);
      Notification.Read (notificationList);
      IsLoaded = true;
    }
  }
}
