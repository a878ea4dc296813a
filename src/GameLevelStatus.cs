/// <summary>
/// Level progress states, in order Standart, InProgress, Boss, Completed.
/// </summary>
public enum GameLevelStatus
{
    Standart,
    InProgress,
    Boss,
    Completed
}
