/// <summary>
/// Two speed settings with explicit values 1 and 2; no member has value 0.
/// </summary>
public enum GameSpeedType
{
	Normal = 1,
	Fast = 2
}
