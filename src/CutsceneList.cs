/*
 * A Unity asset holding an array of serializable records, each made of five string fields.
 */
using System;
using UnityEngine;

public class CutsceneList : ScriptableObject
{
    public CutsceneInfo[] Infos;
}

[Serializable]
public class CutsceneInfo
{
    public string Name;
    public string DisplayKey;
    public string Stage;
    public string UnlockDisplayKey;
    public string UnlockDisplayParameter;
}
