/// <summary>
/// Poison puddle covering one tile for duration turns. It poisons every hostile character that
/// steps in and, at each turn change, everyone still standing in it.
/// </summary>
public class PoisonPudddleControler : SkillTileControl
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
