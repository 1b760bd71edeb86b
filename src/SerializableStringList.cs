using System;
using System.Collections.Generic;

/// <summary>
/// One row of a table asset: one string per column.
/// </summary>
[Serializable]
public class SerializableStringList
{
	public List<string> Values = new List<string>();
}
