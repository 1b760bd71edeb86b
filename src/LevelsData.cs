using UnityEngine;

/// <summary>
/// Loads the stage, board, map, language, IAP and notification tables from Settings once.
/// </summary>
public class LevelsData {
  public static bool IsLoaded {get; private set;}
  public static void Load() {
    // After a full load, later calls return at once.
    if (IsLoaded) {
      return;
    }

    SerializableStageList serializableStageListJson = null;
    SerializableBoardList serializableBoardListJson = null;
    SerializableMapList serializableMapListJson = null;
    SerializableLangList serializableLangListJson = null;
    SerializableIapList serializableIapListJson = null;
    SerializableNotificationList serializableNotificationListJson = null;

    serializableStageListJson = Base.Instance.Settings.StageList;
    serializableBoardListJson = Base.Instance.Settings.BoardList;
    serializableMapListJson = Base.Instance.Settings.MapList;
    serializableLangListJson = Base.Instance.Settings.LangList;
    serializableIapListJson = Base.Instance.Settings.IAPList;
    serializableNotificationListJson = Base.Instance.Settings.NotificationList;

    // All six lists must be present; if any is null nothing is read and IsLoaded stays false, so a
    // later call tries again.
    if (serializableStageListJson != null && serializableBoardListJson != null && serializableMapListJson != null && serializableLangListJson != null && serializableIapListJson != null && serializableNotificationListJson != null) {
      Stages.Read(serializableStageListJson, Base.Instance.Settings.MaxStage);
      Boards.Read(serializableBoardListJson);
      Maps.Read(serializableMapListJson, Base.Instance.Settings.MaxMapTile, Base.Instance.Settings.MaxStation);
      Langs.Read (serializableLangListJson);
      Iaps.Read (serializableIapListJson);
      Notification.Read (serializableNotificationListJson);
      IsLoaded = true;
    }
  }
}
