using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board layouts, each named by the stages' "board" field.
/// </summary>
public class SerializableBoardList : ScriptableObject
{
	public List<Board> List = new List<Board>();
}
