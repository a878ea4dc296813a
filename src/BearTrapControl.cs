/// <summary>
/// Bear trap lying on a tile. The first hostile character to step on it is caught: the trap snaps
/// shut on it with the skill's damage and effects, the rest of its path is dropped so it stays on
/// the tile, and the trap is used up. An untouched trap falls apart after duration turns.
/// </summary>
public class BearTrapControl : SkillTileControl
{
    protected override void OnEnter(Character character)
    {
        Global.characterSound.PlayBearTrapStepOnSound();
        Hit(character);
        Hold(character);
        Remove();
    }
}
