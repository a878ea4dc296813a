
/// <summary>
/// Base type for skill actions that strike several targets; it only forwards its constructor
/// arguments.
/// </summary>
public class MultipleTargetSkillAction : BaseAttackAction
{
    public MultipleTargetSkillAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }
}
