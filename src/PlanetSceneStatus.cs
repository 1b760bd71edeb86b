/// <summary>
/// Where a planet scene of the map is in its loading.
/// </summary>
public enum PlanetSceneStatus
{
	Unloaded,
	Loading,
	Loaded
}
