using System;

/// <summary>
/// Stages played before others: List[i] is played in place of Targets[i] until Targets[i] is cleared.
/// </summary>
[Serializable]
public class Prerequisites
{
	public string[] Targets = new string[0];
	public string[] List = new string[0];
}
