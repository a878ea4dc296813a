/// <summary>
/// Poison trap lying on a tile. The first hostile character to step on it sets it off and gets the
/// skill's poison; the trap is used up. An untouched trap is gone after duration turns.
/// </summary>
public class Poisontrapcontrol : SkillTileControl
{
    protected override void OnEnter(Character character)
    {
        Global.characterSound.PlayPoisonTrapSound();
        Hit(character);
        Remove();
    }
}
