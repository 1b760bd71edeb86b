using System.Collections.Generic;

/// <summary>
/// Static stage table: each stage's fields by name, and the stage names in play order.
/// </summary>
public class Stages
{
	public static Dictionary<string, Dictionary<string, string>> Dict;
	public static List<string> List;

	/// <summary>
	/// A maxStage of zero or less means no limit.
	/// </summary>
	public static void Read(SerializableStageList stageList, int maxStage)
	{
		Dict = new Dictionary<string, Dictionary<string, string>>();
		List = new List<string>();

		for (int i = 0; i < stageList.Keys.Count && (maxStage <= 0 || i < maxStage); i++)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			for (int j = 0; j < stageList.Fields.Count; j++)
				fields[stageList.Fields[j]] = stageList.ValueList[i].Values[j];
			Dict[stageList.Keys[i]] = fields;
			List.Add(stageList.Keys[i]);
		}
	}

	/// <summary>
	/// The stage after this one in play order, or "" after the last.
	/// </summary>
	public static string GetNextStage(string stage)
	{
		int index = List.IndexOf(stage);
		if (index < 0 || index + 1 >= List.Count)
			return string.Empty;
		return List[index + 1];
	}
}
