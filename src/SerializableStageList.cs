using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage table: Keys are the stage names in play order, Fields the column names ("board", "background",
/// "reward" ...), and ValueList[i].Values[j] the value of field j for stage i.
/// </summary>
public class SerializableStageList : ScriptableObject
{
	public List<string> Keys = new List<string>();
	public List<string> Fields = new List<string>();
	public List<SerializableStringList> ValueList = new List<SerializableStringList>();
}
