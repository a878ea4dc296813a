
/// <summary>
/// Base type for skill actions used without a target; it only forwards its constructor arguments.
/// </summary>
public class NoTargetSkillAction : BaseAttackAction
{
    public NoTargetSkillAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }
}
