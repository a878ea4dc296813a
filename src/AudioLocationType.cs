/// <summary>
/// Audio contexts by location, plus Combat, with implicit values from None = 0 to Combat = 8.
/// </summary>
public enum AudioLocationType
{
	None,
	MainMenu,
	WorldMap,
	Dungeon,
	Snow,
	Desert,
	Lava,
	Nether,
	Combat
}
