/*
 * Base class for skills with one target. It adds no behaviour and only passes a Character or
 * QuestInteractableEntity source to BaseAttackAction.
 */
using UnityEngine;

public class SingleTargetSkillAction : BaseAttackAction 
{
	public SingleTargetSkillAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {

    }
    public SingleTargetSkillAction(QuestInteractableEntity source, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }
}
