using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The IAP catalogue: the base items that packs are made of, and the store items.
/// </summary>
public class SerializableIapList : ScriptableObject
{
	public string Version;
	public List<IapBaseItem> IapBaseItems = new List<IapBaseItem>();
	public List<IapItem> IapItems = new List<IapItem>();
}
