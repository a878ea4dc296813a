/// <summary>
/// Net trap lying on a tile. The first hostile character to step on it is tangled: it takes the
/// skill's effects, the rest of its path is dropped so it stays on the tile, and the net is used
/// up. An untouched net is gone after duration turns.
/// </summary>
public class NetTrapControl : SkillTileControl
{
    protected override void OnEnter(Character character)
    {
        Global.characterSound.PlayNetTrapSound();
        Hit(character);
        Hold(character);
        Remove();
    }
}
