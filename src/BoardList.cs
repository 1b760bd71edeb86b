/*
 * Stores named integer grids and keeps them loadable through Unity serialization, which cannot
 * store a two-dimensional array directly. Each Board flattens Layout into serializableLayout
 * before serializing and rebuilds it after deserializing. Boards.Read then indexes the
 * deserialized list by name in a static dictionary, and DebugLog prints from that dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Board : ISerializationCallbackReceiver
{
	public string Name;
	public byte Width;
	public byte Height;
	
	[NonSerialized]
	public int[,] Layout;
	[SerializeField]
	int[] serializableLayout;
	
	public Board(string n, byte width, byte height)
	{
		Width = width;
		Height = height;
		Layout = new int[width, height];
		Name = n;
	}

	/// <summary>
	/// Writes cells column by column, x outer and y inner, so cell (x,y) lands at index x*Height+y;
	/// with Width 3 and Height 2, Layout[1,0] goes to index 2. A board with zero width or height
	/// leaves the array untouched.
	/// </summary>
	public void OnBeforeSerialize()
	{
		if(Width*Height > 0)
		{
			serializableLayout = new int[Width*Height];
			
			int i = 0;
			for(int x=0;x<Width;x++)
				for(int y=0;y<Height;y++)
				{
					serializableLayout[i++] = Layout[x,y];
				}
		}
	}
	
	/// <summary>
	/// Must read in the same x-then-y order as OnBeforeSerialize, or the cells would come back
	/// transposed.
	/// </summary>
	public void OnAfterDeserialize()
	{
		if(Width*Height > 0)
		{
			Layout = new int[Width,Height];
			
			int i = 0;
			for(int x=0;x<Width;x++)
				for(int y=0;y<Height;y++)
				{
					Layout[x,y] = serializableLayout[i++];
				}
		}
		
		// Dropped after rebuilding, since Layout is the working copy and OnBeforeSerialize
		// recreates the array each time.
		serializableLayout = null;
	}
}

public class Boards
{
	public static Dictionary<string, Board> Dict;
	
	/// <summary>
	/// Replaces the dictionary on each call; Dictionary.Add throws on a duplicate board name.
	/// </summary>
	public static void Read(SerializableBoardList boardsList)
	{
		Dict = new Dictionary<string, Board>();
		foreach(Board item in boardsList.List)
			Dict.Add(item.Name, item);
	}
	
	public static void DebugLog(string boardName)
	{
		Board board = Dict[boardName];
		
		Debug.Log(boardName);
		// Rows print from the highest y down, so row y 0 is the last line logged.
		for(int y=board.Height-1;y>=0;y--)
        {
            string line = string.Empty;
			for(int x=0;x<board.Width;x++)
				line += board.Layout[x,y];
            Debug.Log(line);
        }
	}
}
