using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage music asset: a setting a stage background; the first one also plays for a background none names.
/// </summary>
public class StageMusicSettings : ScriptableObject
{
    public List<StageMusicSetting> Settings = new List<StageMusicSetting>();
}
