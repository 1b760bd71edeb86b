/// <summary>
/// The in-level tools. The names are also the save keys of their stock.
/// </summary>
public enum GameToolType
{
	None,
	Shuffle,
	Hammer,
	ShuffleBoost
}
