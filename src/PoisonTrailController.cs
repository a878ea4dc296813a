/// <summary>
/// Slime left on a tile by a poisonous crawler. For duration turns it poisons every hostile
/// character that steps in and, at each turn change, everyone still standing in it.
/// </summary>
public class PoisonTrailController : SkillTileControl
{
    protected override bool HurtsEachTurn
    {
        get { return true; }
    }

    protected override void OnEnter(Character character)
    {
        Global.characterSound.PlayPoisonPuddleStepOnSound();
        Hit(character);
    }
}
