/*
 * A Unity ScriptableObject asset that stores two integer fields, LevelFormat and LevelRevision.
 */
using UnityEngine;

public class AssetVersion : ScriptableObject
{
    public int LevelFormat;
    public int LevelRevision;
}
