/*
 * Keeps an in-progress stage across app suspension. When the app pauses, a Record built from the
 * GameView and the source blocks is written to a file under the persistent data path, and when the
 * app comes back the file is deleted. If the file is there when OnBeforeGameViewStart runs, it is
 * read, deleted and handed to GameView.Resume before the board is built. Hold freezes a record so
 * later pauses save it in place of the live state, until Unhold. Loading goes through
 * BinaryFormatter with RecordBinder, and any failure yields no record.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class GameKeeper : MonoBehaviour
{
    /// <summary>
    /// File name, joined to Application.persistentDataPath on save and on load.
    /// </summary>
    public const string path = "game.snapshot";

    [Serializable]
    public class Record
    {
        public string StageName;
        public Game Game;
        public SourceSetup.Source[] Sources;
        public bool HasWon;
        public Boost Boost;
        public bool BoostHasApplied;
        public int BoostShuffleCount;
        public bool HadAdsVideo;
    }

    // Only lets the snapshot resolve the game's own types and plain core types.
    class RecordBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // With throwOnError false, unknown types come back as null, which the check below
            // rejects.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null
                || (type.Assembly != typeof(Record).Assembly && type.Assembly != typeof(object).Assembly)
                || typeName.StartsWith("System.DelegateSerializationHolder")
                || typeName.StartsWith("System.Reflection.")
                || typeName.StartsWith("System.Security."))
            {
                throw new SerializationException("Unexpected type in snapshot: " + typeName);
            }
            return type;
        }
    }

    public GameView View;
    public SourceBlockArray SourceBlocks;
    Record record;
    bool isViewStarted;

    void Start()
    {
        // Gives the loading controller OnLeaveGame, which deletes the snapshot.
        Base.Instance.LoadingCtrl.WaitForUnload = OnLeaveGame;
    }

    public void OnBeforeGameViewStart()
    {
        // Load must run before the view starts so Resume can stage the saved game; only after that
        // may pauses save.
        Load();
        isViewStarted = true;
    }

    public static Record NewRecord(GameView v, SourceBlockArray a)
    {
        // Free stages are not saved: a null record makes SaveInDataPath write nothing.
        if (v.IsFree) return null;
        return new Record()
        {
            StageName = v.GetStageName(),
            Game = new Game(v.GetGame()),
            Sources = a.GetSources(),
            HasWon = v.HasWon,
            Boost = v.GetBoost(),
            BoostHasApplied = v.BoostHasApplied,
            BoostShuffleCount = GameTool.GetToolNumber(GameToolType.ShuffleBoost),
            HadAdsVideo = v.HadAdsVideo
        };
    }

    public void Hold()
    {
        record = NewRecord(View, SourceBlocks);
    }

    public void Unhold()
    {
        record = null;
    }

    void Save()
    {
        // A held record takes priority over the live state.
        if (record != null)
        {      
            SaveInDataPath(path, record);
        }
        else
        {
            SaveInDataPath(path, NewRecord(View, SourceBlocks));
        }
    }

    public static bool HasRecord()
    {
        return StaticMethods.FileExistsInDataPath(path);
    }

    void DeleteRecord()
    {
        StaticMethods.DeleteFileInDataPath(path);
    }

    void Load()
    {
        Record formerRecord = null;
        if (HasRecord())
        {          
            formerRecord = LoadInDataPath(path);
            // The file is deleted right after reading, so a snapshot is used at most once, and an
            // unreadable one is dropped and not read again on the next start.
            DeleteRecord();
        }

        if (formerRecord != null)
        {
            View.Resume(formerRecord);
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        // Nothing is saved or deleted before the view has started.
        if (!isViewStarted)
            return;

        if (isPaused)
        {
            Save();
        }
        else if(HasRecord())
        {
            DeleteRecord();
        }
    }

    IEnumerator OnLeaveGame()
    {
        // Waits one frame before deleting.
        yield return null;
        if (HasRecord())
        {
            DeleteRecord();
        }
    }

    public static void SaveInDataPath(string path, Record record)
    {
        if(record == null)
        {
            return;
        }
        path = Path.Combine(Application.persistentDataPath, path);
        // FileMode.Create replaces any earlier snapshot.
        FileStream file = new FileStream(path, FileMode.Create);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(file, record);
        file.Close();
    }

    public static Record LoadInDataPath(string path)
    {
        path = Path.Combine(Application.persistentDataPath, path);
        Record formerRecord = null;
        FileStream file = null;
        try
        {
            file = new FileStream(path, FileMode.Open);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new RecordBinder();
            // The as cast gives null when the stream holds some other type, and the catch turns
            // any read or binder error into null as well.
            formerRecord = bf.Deserialize(file) as Record;
        }
        catch
        {
            formerRecord = null;
        }
        finally
        {
            if (file != null)
            {
                file.Close();
            }
        }
        return formerRecord;
    }
}
