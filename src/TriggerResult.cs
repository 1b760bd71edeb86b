/*
 * Carries one trigger's outcome: its kind, the cells hit and the power that caused it.
 * Score.KeepResult writes the score and combo number back into it.
 */
using System.Collections.Generic;

public class TriggerResult
{
	public enum Kinds
	{
		None,
		Group,
		Bomb,
		Cross,
		Nexus
	}

	public Kinds                Kind;
	public List<Cell>           Hits;
	public List<Tuple<int, int>> ResistList;
	public Power				Power;
	public int					Score;
	public int					ComboNo;
	public Tuple<int, int>		Center;

	public TriggerResult()
	{
		Kind = Kinds.None;
		Hits = null;
		Power = null;
		Score = 0;
		ComboNo = 0;
		Center = null;
	}
}
