/// <summary>
/// A stage's progress, stored as an int in the stage record; higher values win when records merge.
/// </summary>
public enum StageState
{
	Lock,
	Open,
	Clear
}
