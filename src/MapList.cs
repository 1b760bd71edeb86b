/*
 * Indexes serialized maps by key and can cap each map's tile count and its station list. Read
 * pairs Keys[i] with Maps[i], so both lists must line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Map
{
	public List<string> StationNames;
	public List<Vector3> StationPositions;
	public int TileCount;
	public float UpperBound;
	
	public Map()
	{
		StationNames = new List<string>();
		StationPositions = new List<Vector3>();
	}
}

public class Maps
{
    public static Dictionary<string, Map> Dict = null;
    static bool isLoaded = false;

	public static void Read(SerializableMapList mapList, int maxTile, int maxStation)
	{
        if (isLoaded)
            return;

        Dict = new Dictionary<string, Map>();

		// When trimming is requested the list is cloned first, so the trims change the clone
		// rather than the asset passed in.
		if (maxTile > 0 || maxStation > 0) {
			mapList = UnityEngine.Object.Instantiate(mapList);
		}
		
		for(int i = 0; i < mapList.Keys.Count; i++){
			Map map = mapList.Maps[i];
			// A limit of zero or less means no cap.
			if (maxTile > 0 && maxTile < map.TileCount)
				map.TileCount = maxTile;
			// Names and positions are cut by the same range so they stay paired; with 10 stations
			// and maxStation 6, entries 6 to 9 are removed.
			if (maxStation > 0 && maxStation < map.StationNames.Count) {
				int stationDeleteCount = map.StationNames.Count - maxStation;
				map.StationNames.RemoveRange (maxStation, stationDeleteCount);
				map.StationPositions.RemoveRange (maxStation, stationDeleteCount);
			}
			Dict.Add(mapList.Keys[i], map);
		}
	}
}
