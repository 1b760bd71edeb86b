using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The maps: Keys[i] names Maps[i].
/// </summary>
public class SerializableMapList : ScriptableObject
{
	public List<string> Keys = new List<string>();
	public List<Map> Maps = new List<Map>();
}
