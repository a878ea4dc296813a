/// <summary>
/// Builds a loot action through the base constructor, and its ActionLog writes nothing.
/// </summary>
public class LootAction : BaseAction
{
    public LootAction(Character source, Character target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
    }

    public override void ActionLog()
    {
    }

}
