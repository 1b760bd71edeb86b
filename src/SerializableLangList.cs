using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The translations: ValueList[j].Values[i] is key j in language i, and Fonts[i] is language i's font.
/// </summary>
public class SerializableLangList : ScriptableObject
{
	public List<string> Langs = new List<string>();
	public List<string> Keys = new List<string>();
	public List<SerializableStringList> ValueList = new List<SerializableStringList>();
	public List<Font> Fonts = new List<Font>();
}
