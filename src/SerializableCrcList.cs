using UnityEngine;

/// <summary>
/// A platform's asset bundle CRC list, held by Settings.CRCLists.
/// </summary>
public class SerializableCrcList : ScriptableObject
{
}
