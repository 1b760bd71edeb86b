/*
 * Serializable settings holders for a map name with stage number and a per-platform CRC list.
 */
using System;

[Serializable]
public class StageSetting
{
    public string MapName = "teach";
    public int StageNumber = 1;
}

[Serializable]
public class CrcListSetting
{
    public string Platform;
    public SerializableCrcList CRCList;
}
