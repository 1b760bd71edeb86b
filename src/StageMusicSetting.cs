using System;

/// <summary>
/// The music of the stages with one background: the two tracks MusicPlayer alternates.
/// </summary>
[Serializable]
public class StageMusicSetting
{
    public string Background;
    public string Primary;
    public string Secondary;
}
