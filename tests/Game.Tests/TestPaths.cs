/*
 * Gives each test its own empty data directory under the temp folder and a reset PlayerLoop. It
 * resets the loop and deletes the directory again when the test is disposed.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Gives each test a fresh persistentDataPath and a fresh engine.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(DataPath, "cache"));
        PlayerLoop.Reset();
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try
        {
            // If an IOException occurs, the directory is left in place and disposal still
            // completes.
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
