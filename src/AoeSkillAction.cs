/// <summary>
/// Base for area skills, collecting the characters they hit in victims. Its status setter first
/// stores the value, then walks victims. For each non-null summoned character (SummonBehaviour)
/// that isDying, it creates a DesumonAction, executes it and queues it on that character. Derived
/// actions must therefore fill victims before they set status. Two constructors accept either a
/// Character or a QuestInteractableEntity as source.
/// </summary>
public class AoeSkillAction : BaseAttackAction
{

    protected System.Collections.Generic.List<Character> victims = new System.Collections.Generic.List<Character>();

	public AoeSkillAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
		
	}

    public AoeSkillAction(QuestInteractableEntity source = null, BaseEntity target = null, params object[] actionParameters)
       : base(source, target, actionParameters)
    {

    }

    public override ActionStatus status
    {
        get
        {
            return base.status;
        }
        set
        {
            base.status = value;
            if (this.victims != null)
            {
                for (int i = 0; i < this.victims.Count; i++)
                {
                    // All three conditions are needed; living summons and ordinary characters are
                    // left untouched.
                    if (this.victims[i] != null && this.victims[i].behavior is SummonBehaviour &&
                        this.victims[i].isDying)
                    {
                        DesumonAction act = new DesumonAction(this.victims[i]);
                        act.Execute();
                        this.victims[i].AddAction(act);
                    }
                }
            }
        }
    }
}
