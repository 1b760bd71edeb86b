/*
 * Loads purchase data from a serialized list into static lookup tables, once. Read copies the
 * version, indexes base items by Baseid and store items by Storeid, and gathers the ids of store
 * items whose LimitType is 2; IsLoaded reports whether this has happened. Each IapItem lists
 * contents, and each content pairs a Baseid with an amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Iaps
{
	public static string Version;
	public static string ComboPack = "combopack";
    
    static List<IapBaseItem> iapBaseItemList;
	public static Dictionary<string, IapBaseItem> IapBaseItems;
	static List<IapItem> iapItemList;
	public static Dictionary<string, IapItem> IapItems;

    /// <summary>
    /// valueList每個Iap的事件商品id
    /// </summary>
    public static List<string> EventIapItems;

	static bool isLoaded = false;
	public static bool IsLoaded { get { return isLoaded; } }
	
	public static void Read(SerializableIapList serializableList)
	{
		// Later calls are ignored, so the first list read stays in effect.
		if(isLoaded)
			return;
		
		Version = serializableList.Version;
        iapBaseItemList = new List<IapBaseItem>(serializableList.IapBaseItems);
		IapBaseItems = new Dictionary<string, IapBaseItem>();
		iapItemList = new List<IapItem>(serializableList.IapItems);
		IapItems = new Dictionary<string, IapItem>();
        EventIapItems = new List<string>();

		foreach(IapBaseItem item in iapBaseItemList)
		{
			// The indexer lets a repeated id overwrite the earlier entry instead of throwing, so
			// the last item with a given id wins.
			IapBaseItems[item.Baseid] = item;
		}

		foreach(IapItem item in iapItemList)
		{
			IapItems[item.Storeid] = item;
            if (item.LimitType == 2)
            {
                EventIapItems.Add(item.Storeid);
            }
		}
		
		isLoaded = true;
	}
}

[Serializable]
public class IapBaseItem
{
    public string Baseid;
    public string Name;
    public string Description;
}

[Serializable]
public class IapItem
{
    public string Storeid;
    public string Name;
    public string Description;
    public int LimitType;
    public List<IapItemContent> Contents;

    public IapItem()
    {
        Contents = new List<IapItemContent>();
    }
}

[Serializable]
public class IapItemContent
{
    public string Baseid;
    public int Amount;
}
