/// <summary>
/// Two area kinds: Room (0, the default) and Coridor (1).
/// </summary>
public enum RoomType
{
    Room = 0,
    Coridor = 1
}
